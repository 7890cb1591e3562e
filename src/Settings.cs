namespace ScreenBlocker
{
    using System.Drawing;
    using System.Windows.Forms;
    using RenmeTro;

    /// <summary>
    /// Public fields, read and written directly by Blocker and SettingsWindow.
    /// </summary>
    public class Settings
    {
        private XmlConfig xcfg;
        public bool closeOnEsc;
        public Color backColor;
        public int interval;
        public int blockTime;
        public bool enabled;
        public bool showText;
        public bool showPicture;
        public bool showWarning;

        /// <summary>
        /// Defaults are a block every 60 minutes lasting 5 minutes. closeOnEsc keeps its field
        /// default, false.
        /// </summary>
        public Settings()
        {
            this.interval = 60;
            this.blockTime = 5;
            this.enabled = true;
            this.showText = true;
            this.showPicture = true;
            this.showWarning = true;
            this.backColor = Color.White;
        }

        /// <summary>
        /// Copies every stored value but not xcfg. Color is a struct, so this snapshot does not
        /// follow later edits to the source.
        /// </summary>
        public Settings(Settings settings)
        {
            this.interval = settings.interval;
            this.blockTime = settings.blockTime;
            this.enabled = settings.enabled;
            this.showText = settings.showText;
            this.showPicture = settings.showPicture;
            this.showWarning = settings.showWarning;
            this.closeOnEsc = settings.closeOnEsc;
            this.backColor = settings.backColor;
        }

        public void Load()
        {
            try
            {
                this.xcfg = new XmlConfig(Application.StartupPath + @"\config.xml", false);
                this.interval = this.xcfg.Settings["interval"].intValue;
                this.blockTime = this.xcfg.Settings["blockTime"].intValue;
                this.showText = this.xcfg.Settings["showText"].boolValue;
                this.showPicture = this.xcfg.Settings["showPicture"].boolValue;
                this.showWarning = this.xcfg.Settings["showWarning"].boolValue;
                this.closeOnEsc = this.xcfg.Settings["closeOnEsc"].boolValue;
                // A stored 0 is treated as White and is not passed to FromArgb.
                this.backColor = (this.xcfg.Settings["backColor"].intValue == 0) ? Color.White : Color.FromArgb(this.xcfg.Settings["backColor"].intValue);
                // Read last, so a file saved without it keeps its other values when Save adds it.
                this.enabled = this.xcfg.Settings["enabled"].boolValue;
            }
            catch
            {
                // Any exception above ends up here. Fields read before the failure keep the stored
                // values, the rest keep their defaults, and all of them are written back.
                this.Save();
            }
        }

        public void Save()
        {
            this.xcfg = new XmlConfig(Application.StartupPath + @"\config.xml", true);
            this.xcfg.Settings["interval"].intValue = this.interval;
            this.xcfg.Settings["blockTime"].intValue = this.blockTime;
            this.xcfg.Settings["showText"].boolValue = this.showText;
            this.xcfg.Settings["showPicture"].boolValue = this.showPicture;
            this.xcfg.Settings["showWarning"].boolValue = this.showWarning;
            this.xcfg.Settings["closeOnEsc"].boolValue = this.closeOnEsc;
            // Stored as a signed ARGB int, so White becomes -1, and Load turns it back with
            // FromArgb.
            this.xcfg.Settings["backColor"].intValue = this.backColor.ToArgb();
            this.xcfg.Settings["enabled"].boolValue = this.enabled;
            this.xcfg.Save(Application.StartupPath + @"\config.xml");
        }
    }
}
