namespace ScreenBlocker
{
    using System.Windows.Forms;

    public static class Maxmize
    {
        /// <summary>
        /// Covers the whole primary screen, taskbar included, and takes the keyboard so that Esc
        /// reaches the form.
        /// </summary>
        public static void MakeFullScreen(Form form)
        {
            form.FormBorderStyle = FormBorderStyle.None;
            form.WindowState = FormWindowState.Normal;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = Screen.PrimaryScreen.Bounds;
            form.TopMost = true;
            // A modal window such as the settings, open during Test, may have disabled it.
            form.Enabled = true;
            form.Show();
            form.Activate();
        }
    }
}
