namespace ScreenBlocker
{
    using System;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// Runs with no main form: the Blocker shows and hides itself, leaving only the tray icon.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new Blocker();
            Application.Run();
        }
    }
}
