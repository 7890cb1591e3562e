/*
 * Two states with no explicit values, so WAITING is 0 and BLOCKED is 1.
 */
namespace ScreenBlocker
{
    public enum Modes
    {
        WAITING,
        BLOCKED
    }
}
