/*
 * Edits a Settings object in a modal dialog and sets or removes the ScreenBlocker value under the
 * current user's Run registry key. The constructor snapshots the passed object, fills the controls
 * and opens the Run key for writing. ShowDialog either writes the controls into the passed object
 * or returns the snapshot, and then closes the key.
 */
namespace ScreenBlocker
{
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class SettingsWindow : Form
    {
        private IContainer components;
        private Label label1;
        private NumericUpDown numericUpDownInterval;
        private Label label2;
        private NumericUpDown numericUpDownBlockTime;
        private ColorDialog colorDialog1;
        private CheckBox checkShowText;
        private Panel colorPanel;
        private CheckBox checkShowWarning;
        private Button buttonTest;
        private CheckBox checkCloseOnEsc;
        private CheckBox checkShowPicture;
        private Label label3;
        private Button buttonOk;
        private Button buttonCancel;
        private CheckBox checkAutostart;
        private BlockCallback blockCallback;
        private Settings settings;
        private Settings oldSettings;
        private RegistryKey regKey;

        /// <summary>
        /// interval is set before blockTime, so the ValueChanged clamp compares against the final
        /// interval. A stored pair of 5 and 5 therefore shows as 5 and 4. Stored values outside
        /// 5–120 or 1–30 make NumericUpDown throw.
        /// </summary>
        public SettingsWindow(Settings settings, BlockCallback blockCallback)
        {
            this.InitializeComponent();
            this.settings = settings;
            this.oldSettings = new Settings(settings);
            this.regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            this.checkAutostart.Checked = this.regKey.GetValue("ScreenBlocker") != null;
            this.numericUpDownInterval.Value = settings.interval;
            this.numericUpDownBlockTime.Value = settings.blockTime;
            this.checkShowText.Checked = settings.showText;
            this.checkShowPicture.Checked = settings.showPicture;
            this.checkShowWarning.Checked = settings.showWarning;
            this.checkCloseOnEsc.Checked = settings.closeOnEsc;
            this.colorDialog1.Color = this.colorPanel.BackColor = settings.backColor;
            this.blockCallback = blockCallback;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsWindow));
            this.label1 = new Label();
            this.numericUpDownInterval = new NumericUpDown();
            this.label2 = new Label();
            this.numericUpDownBlockTime = new NumericUpDown();
            this.colorDialog1 = new ColorDialog();
            this.checkShowText = new CheckBox();
            this.colorPanel = new Panel();
            this.checkShowWarning = new CheckBox();
            this.buttonTest = new Button();
            this.checkCloseOnEsc = new CheckBox();
            this.checkShowPicture = new CheckBox();
            this.label3 = new Label();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.checkAutostart = new CheckBox();
            this.numericUpDownInterval.BeginInit();
            this.numericUpDownBlockTime.BeginInit();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 0x26);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x90, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Czas między blokadami (min.)";
            this.numericUpDownInterval.Location = new Point(0xc4, 0x24);
            this.numericUpDownInterval.Maximum = 120M;
            this.numericUpDownInterval.Minimum = 5M;
            this.numericUpDownInterval.Name = "numericUpDownInterval";
            this.numericUpDownInterval.Size = new Size(110, 20);
            this.numericUpDownInterval.TabIndex = 1;
            this.numericUpDownInterval.Value = 5M;
            this.numericUpDownInterval.ValueChanged += new EventHandler(this.numericUpDown_ValueChanged);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 0x42);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x87, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Czas trwania blokady (min.)";
            this.numericUpDownBlockTime.Location = new Point(0xc4, 0x40);
            this.numericUpDownBlockTime.Maximum = 30M;
            this.numericUpDownBlockTime.Minimum = 1M;
            this.numericUpDownBlockTime.Name = "numericUpDownBlockTime";
            this.numericUpDownBlockTime.Size = new Size(110, 20);
            this.numericUpDownBlockTime.TabIndex = 3;
            this.numericUpDownBlockTime.Value = 1M;
            this.numericUpDownBlockTime.ValueChanged += new EventHandler(this.numericUpDown_ValueChanged);
            this.checkShowText.AutoSize = true;
            this.checkShowText.Location = new Point(12, 90);
            this.checkShowText.Name = "checkShowText";
            this.checkShowText.Size = new Size(0x66, 0x11);
            this.checkShowText.TabIndex = 5;
            this.checkShowText.Text = "Wyświetaj napis";
            this.checkShowText.UseVisualStyleBackColor = true;
            this.colorPanel.BorderStyle = BorderStyle.Fixed3D;
            this.colorPanel.Location = new Point(0x44, 0x88);
            this.colorPanel.Name = "colorPanel";
            this.colorPanel.Size = new Size(0x3d, 0x17);
            this.colorPanel.TabIndex = 7;
            this.colorPanel.Click += new EventHandler(this.chooseColorButton_Click);
            this.checkShowWarning.AutoSize = true;
            this.checkShowWarning.Location = new Point(0x9d, 90);
            this.checkShowWarning.Name = "checkShowWarning";
            this.checkShowWarning.Size = new Size(0x84, 0x11);
            this.checkShowWarning.TabIndex = 8;
            this.checkShowWarning.Text = "Wyświetlaj ostrzeżenie";
            this.checkShowWarning.UseVisualStyleBackColor = true;
            this.buttonTest.Location = new Point(0x9d, 0x88);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new Size(0x90, 0x17);
            this.buttonTest.TabIndex = 9;
            this.buttonTest.Text = "Test";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new EventHandler(this.buttonTest_Click);
            this.checkCloseOnEsc.AutoSize = true;
            this.checkCloseOnEsc.Location = new Point(0x9d, 0x71);
            this.checkCloseOnEsc.Name = "checkCloseOnEsc";
            this.checkCloseOnEsc.Size = new Size(0x9a, 0x11);
            this.checkCloseOnEsc.TabIndex = 10;
            this.checkCloseOnEsc.Text = "Zamknij po wciśnięciu Esc.";
            this.checkCloseOnEsc.UseVisualStyleBackColor = true;
            this.checkShowPicture.AutoSize = true;
            this.checkShowPicture.Location = new Point(12, 0x71);
            this.checkShowPicture.Name = "checkShowPicture";
            this.checkShowPicture.Size = new Size(0x75, 0x11);
            this.checkShowPicture.TabIndex = 11;
            this.checkShowPicture.Text = "Wyświetlaj obrazek";
            this.checkShowPicture.UseVisualStyleBackColor = true;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 0x8d);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x36, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Kolor tła:";
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(0x51, 0xab);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(0x4b, 0x17);
            this.buttonOk.TabIndex = 13;
            this.buttonOk.Text = "Ok";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(0xa2, 0xab);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(0x4b, 0x17);
            this.buttonCancel.TabIndex = 14;
            this.buttonCancel.Text = "Anuluj";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.checkAutostart.AutoSize = true;
            this.checkAutostart.Location = new Point(15, 12);
            this.checkAutostart.Name = "checkAutostart";
            this.checkAutostart.Size = new Size(0xf7, 0x11);
            this.checkAutostart.TabIndex = 15;
            this.checkAutostart.Text = "Uruchamiaj automatycznie przy starcie systemu";
            this.checkAutostart.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x13e, 0xce);
            base.Controls.Add(this.checkAutostart);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.checkShowPicture);
            base.Controls.Add(this.checkCloseOnEsc);
            base.Controls.Add(this.buttonTest);
            base.Controls.Add(this.checkShowWarning);
            base.Controls.Add(this.colorPanel);
            base.Controls.Add(this.checkShowText);
            base.Controls.Add(this.numericUpDownBlockTime);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.numericUpDownInterval);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "SettingsWindow";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ScreenBlocker - Ustawienia";
            this.numericUpDownInterval.EndInit();
            this.numericUpDownBlockTime.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Any result other than OK returns the snapshot. That also drops what Test wrote into the
        /// live object, including the closeOnEsc forced by the callback. The key is closed here, so
        /// updateSettings cannot write the registry after this call.
        /// </summary>
        public Settings ShowDialog()
        {
            if (base.ShowDialog() == DialogResult.OK)
            {
                this.updateSettings();
            }
            else
            {
                this.settings = this.oldSettings;
            }
            this.regKey.Close();
            return this.settings;
        }

        private void updateSettings()
        {
            this.settings.interval = (int)this.numericUpDownInterval.Value;
            this.settings.blockTime = (int)this.numericUpDownBlockTime.Value;
            this.settings.showText = this.checkShowText.Checked;
            this.settings.showPicture = this.checkShowPicture.Checked;
            this.settings.showWarning = this.checkShowWarning.Checked;
            this.settings.closeOnEsc = this.checkCloseOnEsc.Checked;
            this.settings.backColor = this.colorPanel.BackColor;
            if (this.checkAutostart.Checked)
            {
                this.regKey.SetValue("ScreenBlocker", Application.ExecutablePath);
            }
            else
            {
                // The false argument makes DeleteValue do nothing when the value is absent.
                this.regKey.DeleteValue("ScreenBlocker", false);
            }
        }

        private void chooseColorButton_Click(object sender, EventArgs e)
        {
            this.colorDialog1.ShowDialog();
            this.colorPanel.BackColor = this.colorDialog1.Color;
        }

        private void buttonTest_Click(object sender, EventArgs e)
        {
            // Writes the on-screen values into the live object and the Run key before testing. The
            // callback's true argument keeps Esc available to close the test screen.
            this.updateSettings();
            if (this.settings.showWarning)
            {
                new BlockNotification(this.blockCallback, true).Show();
            }
            else
            {
                this.blockCallback(true);
            }
        }

        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Keeps blockTime below interval, so 10 and 10 becomes 10 and 9. The result stays
            // within 1–30: this runs only when interval ≤ blockTime ≤ 30, and interval is at least
            // 5.
            if (this.numericUpDownInterval.Value <= this.numericUpDownBlockTime.Value)
            {
                this.numericUpDownBlockTime.Value = this.numericUpDownInterval.Value - 1M;
            }
        }
    }
}
