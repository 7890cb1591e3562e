/*
 * Exercises Blocker, its dialogs and Settings by reaching private fields and handlers through
 * reflection. tick calls the main timer handler directly, so minutes pass without waiting.
 * whenShown hooks Application.Idle to act on a dialog that a menu click opens modally. Results are
 * read back from the tray icon's text and pixels, from config.xml on disk and from the current
 * user's Run registry value.
 */
namespace ScreenBlocker.Tests
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// Drives the program's own classes under Xvfb. Each test starts without config.xml in the
    /// program folder and leaves neither it nor the autostart value behind.
    /// </summary>
    public class ScreenBlockerTests : IDisposable
    {
        /// <summary>
        /// Resolved against Application.StartupPath rather than the current directory; this is the
        /// file the tests expect Settings to write and read.
        /// </summary>
        private static readonly string configPath = Path.Combine(Application.StartupPath, "config.xml");
        /// <summary>
        /// Handed straight to the protected OnKeyPress as the Esc press on the full-screen form.
        /// </summary>
        private static readonly KeyPressEventArgs esc = new KeyPressEventArgs('\x001b');

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test; File.Delete
        /// does not throw when the file is absent.
        /// </summary>
        public ScreenBlockerTests()
        {
            File.Delete(configPath);
        }

        public void Dispose()
        {
            File.Delete(configPath);
            // Passing false keeps DeleteValue quiet when no autostart value was written.
            runKey().DeleteValue("ScreenBlocker", false);
        }

        private static RegistryKey runKey()
        {
            // Opened writable so Dispose can delete the value; each call returns a new handle.
            return Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
        }

        /// <summary>
        /// Looks only at fields declared on the runtime type, because private fields of base
        /// classes are not returned; a wrong name ends in a NullReferenceException.
        /// </summary>
        private static T field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// The params array becomes the argument list, so a handler's null sender has to be passed
        /// as its own element.
        /// </summary>
        private static void call(object target, string name, params object[] args)
        {
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        private static void tick(Blocker blocker, int times)
        {
            for (int i = 0; i < times; i++)
            {
                // Each call counts as one minute of the main timer. With interval 5, three calls
                // leave the tray at 1min, a fourth at less than a minute, and the fifth starts the
                // break.
                call(blocker, "mainTimer_Tick", null, EventArgs.Empty);
            }
        }

        private static string trayText(Blocker blocker)
        {
            return field<NotifyIcon>(blocker, "trayIcon").Text;
        }

        /// <summary>
        /// Samples one pixel at (8,8) of the tray icon as ARGB; the paused icon is expected to be
        /// grey 128,128,128 there.
        /// </summary>
        private static int trayIconPixel(Blocker blocker)
        {
            return field<NotifyIcon>(blocker, "trayIcon").Icon.ToBitmap().GetPixel(8, 8).ToArgb();
        }

        /// <summary>
        /// Reads the file with XDocument rather than through Settings, so assertions check what was
        /// really saved; a missing element throws.
        /// </summary>
        private static string configValue(string key)
        {
            return XDocument.Load(configPath).Root.Element(key).Value;
        }

        /// <summary>
        /// Runs the action once on the first visible form of type T, from inside the modal loop
        /// that the next menu click starts.
        /// </summary>
        private static void whenShown<T>(Action<T> action) where T : Form
        {
            // Declared before it is assigned so the delegate can unsubscribe itself.
            EventHandler handler = null;
            handler = delegate
            {
                // Idle fires many times while the dialog opens, so this checks on each pass and
                // waits until a form of type T is visible.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Removed before the action runs, so idle events from any loop the action
                    // starts cannot run it again.
                    Application.Idle -= handler;
                    action(form);
                }
            };
            // Must be attached before the click, because PerformClick does not return until the
            // dialog has closed.
            Application.Idle += handler;
        }

        [Fact]
        public void StartShowsOnlyTheTrayIcon()
        {
            using (Blocker blocker = new Blocker())
            {
                Assert.False(blocker.Visible);
                Assert.True(field<NotifyIcon>(blocker, "trayIcon").Visible);
                // Default interval 60 with no ticks: the text shows one whole minute less than the
                // 60 left, that is 59.
                Assert.Equal("ScreenBlocker, pozostało 59min.", trayText(blocker));
            }
        }

        [Fact]
        public void BreakCoversTheScreenAtTheIntervalAndEndsAfterBlockTime()
        {
            using (Blocker blocker = new Blocker())
            {
                // This is the same object Blocker holds, so changes take effect on the next tick
                // without saving.
                Settings settings = field<Settings>(blocker, "settings");
                settings.interval = 5;
                settings.blockTime = 2;
                // Without the warning, the break starts on the tick itself rather than through
                // BlockNotification.
                settings.showWarning = false;
                tick(blocker, 3);
                Assert.Equal("ScreenBlocker, pozostało 1min.", trayText(blocker));
                tick(blocker, 1);
                Assert.Equal("ScreenBlocker, pozostało mniej niż minuta.", trayText(blocker));
                Assert.False(blocker.Visible);
                // The fifth tick reaches interval 5, and the blocker now covers the primary screen
                // with no border.
                tick(blocker, 1);
                Assert.True(blocker.Visible);
                Assert.Equal(Screen.PrimaryScreen.Bounds, blocker.Bounds);
                Assert.Equal(FormBorderStyle.None, blocker.FormBorderStyle);
                tick(blocker, 1);
                Assert.True(blocker.Visible);
                // With blockTime 2, the break survives one tick and ends on the second.
                tick(blocker, 1);
                Assert.False(blocker.Visible);
            }
        }

        [Fact]
        public void WarningComesBeforeTheBreakAndCannotCancelIt()
        {
            using (Blocker blocker = new Blocker())
            {
                field<Settings>(blocker, "settings").interval = 5;
                // With the warning left at its default, the fifth tick opens BlockNotification and
                // leaves the blocker hidden.
                tick(blocker, 5);
                Assert.False(blocker.Visible);
                BlockNotification warning = Application.OpenForms.OfType<BlockNotification>().Single();
                // Lets the warning's Shown event run; its timer starts only then, as the next
                // assertion checks.
                Application.DoEvents();
                Assert.False(warning.ControlBox);
                Assert.True(field<Timer>(warning, "timer1").Enabled);
                // Fires the warning's tick at once instead of waiting out its interval.
                call(warning, "timer1_Tick", null, EventArgs.Empty);
                Assert.Empty(Application.OpenForms.OfType<BlockNotification>());
                Assert.True(blocker.Visible);
            }
        }

        [Fact]
        public void EscClosesTheBreakOnlyWhenAllowed()
        {
            using (Blocker blocker = new Blocker())
            {
                blocker.ShowBlocker();
                // closeOnEsc is false by default, so this press must leave the break up.
                call(blocker, "OnKeyPress", esc);
                Assert.True(blocker.Visible);
                field<Settings>(blocker, "settings").closeOnEsc = true;
                call(blocker, "OnKeyPress", esc);
                Assert.False(blocker.Visible);
            }
        }

        [Fact]
        public void SettingsOkAppliesSavesAndSetsAutostartWhileCancelKeepsTheOldValues()
        {
            using (Blocker blocker = new Blocker())
            {
                // Two minutes pass first, so the 9min after Ok shows a restart from 10 rather than
                // a countdown continuing at 10 - 2 - 1 = 7.
                tick(blocker, 2);
                whenShown<SettingsWindow>(window =>
                {
                    field<NumericUpDown>(window, "numericUpDownInterval").Value = 10;
                    field<NumericUpDown>(window, "numericUpDownBlockTime").Value = 10;
                    field<CheckBox>(window, "checkAutostart").Checked = true;
                    field<Button>(window, "buttonOk").PerformClick();
                });
                field<ToolStripMenuItem>(blocker, "ustawieniaToolStripMenuItem").PerformClick();
                Settings settings = field<Settings>(blocker, "settings");
                Assert.Equal(10, settings.interval);
                Assert.Equal(9, settings.blockTime);
                Assert.Equal("10", configValue("interval"));
                Assert.Equal(Application.ExecutablePath, runKey().GetValue("ScreenBlocker"));
                // The interval changed, so the countdown starts again.
                Assert.Equal("ScreenBlocker, pozostało 9min.", trayText(blocker));

                tick(blocker, 1);
                whenShown<SettingsWindow>(window =>
                {
                    field<NumericUpDown>(window, "numericUpDownInterval").Value = 20;
                    field<Button>(window, "buttonCancel").PerformClick();
                });
                field<ToolStripMenuItem>(blocker, "ustawieniaToolStripMenuItem").PerformClick();
                Assert.Equal(10, field<Settings>(blocker, "settings").interval);
                // Cancel leaves the countdown running: one tick after the restart at 10 gives 10 -
                // 1 - 1 = 8.
                Assert.Equal("ScreenBlocker, pozostało 8min.", trayText(blocker));

                // Captured so the window can be examined after its modal loop has ended.
                SettingsWindow closed = null;
                whenShown<SettingsWindow>(window =>
                {
                    closed = window;
                    field<CheckBox>(window, "checkAutostart").Checked = false;
                    field<Button>(window, "buttonOk").PerformClick();
                });
                field<ToolStripMenuItem>(blocker, "ustawieniaToolStripMenuItem").PerformClick();
                // Ok with the box cleared removes the autostart value again.
                Assert.Null(runKey().GetValue("ScreenBlocker"));
                // The window's Run key handle is released once it closes.
                Assert.Throws<ObjectDisposedException>(() => field<RegistryKey>(closed, "regKey").GetValue("ScreenBlocker"));
            }
        }

        [Fact]
        public void TestPreviewsTheBreakClosableWithEsc()
        {
            using (Blocker blocker = new Blocker())
            {
                bool shown = false;
                bool closedByEsc = false;
                // Everything below runs inside the settings dialog's modal loop; results go into
                // locals and are asserted after the click returns.
                whenShown<SettingsWindow>(window =>
                {
                    // With the warning off, Test shows the break at once, so it can be checked
                    // right after the click.
                    field<CheckBox>(window, "checkShowWarning").Checked = false;
                    field<Button>(window, "buttonTest").PerformClick();
                    shown = blocker.Visible && blocker.Enabled;
                    // Esc closes this preview even though closeOnEsc is still false by default.
                    call(blocker, "OnKeyPress", esc);
                    closedByEsc = !blocker.Visible;
                    // Cancel closes the dialog, which lets the menu click below return.
                    field<Button>(window, "buttonCancel").PerformClick();
                });
                field<ToolStripMenuItem>(blocker, "ustawieniaToolStripMenuItem").PerformClick();
                Assert.True(shown);
                Assert.True(closedByEsc);
            }
        }

        [Fact]
        public void AktywnePausesAndRestartsAFullInterval()
        {
            using (Blocker blocker = new Blocker())
            {
                ToolStripMenuItem aktywne = field<ToolStripMenuItem>(blocker, "aktywneToolStripMenuItem");
                // Three minutes pass before pausing, so the 59min after resuming shows a full
                // restart rather than 56.
                tick(blocker, 3);
                aktywne.PerformClick();
                Assert.False(field<Timer>(blocker, "mainTimer").Enabled);
                Assert.Equal("ScreenBlocker, nieaktywne", trayText(blocker));
                Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), trayIconPixel(blocker));
                // The pause is saved, so the next start stays paused.
                using (Blocker restarted = new Blocker())
                {
                    // A second Blocker reads the config.xml written by the pause, so its menu item
                    // starts unchecked.
                    Assert.False(field<ToolStripMenuItem>(restarted, "aktywneToolStripMenuItem").Checked);
                    Assert.Equal("ScreenBlocker, nieaktywne", trayText(restarted));
                    Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), trayIconPixel(restarted));
                }
                aktywne.PerformClick();
                Assert.True(field<Timer>(blocker, "mainTimer").Enabled);
                Assert.Equal("ScreenBlocker, pozostało 59min.", trayText(blocker));
                Assert.NotEqual(Color.FromArgb(128, 128, 128).ToArgb(), trayIconPixel(blocker));
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            using (Blocker blocker = new Blocker())
            {
                string text = null;
                whenShown<AboutBox>(about =>
                {
                    // Joins the form title and the label text so that one assertion covers both.
                    text = about.Text + ": " + field<Label>(about, "label1").Text;
                    field<Button>(about, "buttonOk").PerformClick();
                });
                field<ToolStripMenuItem>(blocker, "aboutToolStripMenuItem").PerformClick();
                // Application.ProductVersion reports this attribute when the assembly has one, so
                // it gives the expected version string.
                string version = typeof(Blocker).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
                Assert.Equal("About: ScreenBlocker " + version, text);
            }
        }

        [Fact]
        public void SavedSettingsLoadBackFromTheProgramFolder()
        {
            string folder = Environment.CurrentDirectory;
            // Changed only for this test and restored in the finally block, so later tests run
            // from the original directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                Settings saved = new Settings();
                saved.interval = 30;
                saved.blockTime = 7;
                saved.showText = false;
                saved.showPicture = false;
                saved.showWarning = false;
                saved.closeOnEsc = true;
                saved.backColor = Color.FromArgb(255, 10, 20, 30);
                saved.Save();
                Settings loaded = new Settings();
                loaded.Load();
                // Both sides are arrays so that one assertion covers every field. Colours are
                // compared by ToArgb, because Color equality also compares names and a loaded
                // colour need not carry one.
                Assert.Equal(new object[] { 30, 7, false, false, false, true, saved.backColor.ToArgb() },
                    new object[] { loaded.interval, loaded.blockTime, loaded.showText, loaded.showPicture, loaded.showWarning, loaded.closeOnEsc, loaded.backColor.ToArgb() });
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
        }

        [Fact]
        public void StoredZeroColourLoadsAsWhite()
        {
            // Saving default settings creates a complete file, so only backColor differs from the
            // defaults.
            new Settings().Save();
            XDocument config = XDocument.Load(configPath);
            config.Root.Element("backColor").Value = "0";
            config.Save(configPath);
            Settings loaded = new Settings();
            loaded.Load();
            // The stored zero is not taken as it is; white is expected instead.
            Assert.Equal(Color.White.ToArgb(), loaded.backColor.ToArgb());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not xml")]
        [InlineData("<config><interval>abc</interval><blockTime>9</blockTime></config>")]
        [InlineData("<config><blockTime>9</blockTime></config>")]
        public void MissingOrBrokenConfigIsRewrittenWithDefaults(string content)
        {
            // Null leaves no file at all, since the constructor has already deleted it. The other
            // cases write non-XML text, an interval that does not parse, and a config with no
            // interval.
            if (content != null)
            {
                File.WriteAllText(configPath, content);
            }
            Settings settings = new Settings();
            settings.Load();
            Assert.Equal(60, settings.interval);
            // Checks the file on disk as well, so broken content must be replaced, not just
            // ignored in memory.
            Assert.Equal("60", configValue("interval"));
            Assert.Equal("5", configValue("blockTime"));
            Assert.Equal("false", configValue("closeOnEsc"));
            Assert.Equal("-1", configValue("backColor"));
        }
    }
}
