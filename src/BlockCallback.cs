namespace ScreenBlocker
{
    /// <summary>
    /// Starts the break; the flag lets Esc close it whatever the settings say.
    /// </summary>
    public delegate void BlockCallback(bool closeOnEscOverride);
}
