/*
 * Runs from the tray and, once a minute, advances a counter that decides when to cover the screen
 * with a topmost form and when to hide it again. mainTimer_Tick switches the shared mode between
 * WAITING and BLOCKED, calling ShowBlocker directly or through a BlockNotification. The tray menu
 * opens SettingsWindow, toggles the enabled flag or shows the About box, and each change is saved
 * through Settings.Save. The Settings object is passed to SettingsWindow and replaced by whatever
 * its ShowDialog returns, so updateSettings runs afterwards to restyle the labels.
 */
namespace ScreenBlocker
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class Blocker : Form
    {
        private IContainer components;
        private Label label1;
        private NotifyIcon trayIcon;
        private Timer mainTimer;
        private ContextMenuStrip trayMenu;
        private ToolStripMenuItem ustawieniaToolStripMenuItem;
        private ToolStripMenuItem aktywneToolStripMenuItem;
        private Label label2;
        private Label label3;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Whole minutes passed since the last reset; it is reset when a block is due, when the
        /// interval changes and when the enabled flag is toggled.
        /// </summary>
        private int counter;
        private Modes mode;
        private Settings settings;

        public Blocker()
        {
            this.InitializeComponent();
            this.settings = new Settings();
            this.settings.Load();
            this.updateSettings();
            this.aktywneToolStripMenuItem.Checked = this.settings.enabled;
            this.trayIcon.Icon = this.settings.enabled ? Properties.Resources.icon : Properties.Resources.icon_inactive;
            this.mainTimer.Start();
            this.Show();
            base.Hide();
            this.trayIcon.Visible = true;
            this.updateTrayText();
            this.trayIcon.ContextMenuStrip = this.trayMenu;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The timer interval 0xea60 is 60000 ms, so each tick, and each step of
        /// counter, is one minute. Double-clicking the tray icon runs the same handler as the
        /// Ustawienia item.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Blocker));
            this.components = new Container();
            this.label1 = new Label();
            this.trayIcon = new NotifyIcon(this.components);
            this.mainTimer = new Timer(this.components);
            this.trayMenu = new ContextMenuStrip(this.components);
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.ustawieniaToolStripMenuItem = new ToolStripMenuItem();
            this.aktywneToolStripMenuItem = new ToolStripMenuItem();
            this.label2 = new Label();
            this.label3 = new Label();
            this.trayMenu.SuspendLayout();
            base.SuspendLayout();
            this.label1.BackColor = Color.White;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("Microsoft Sans Serif", 26.25f, FontStyle.Regular, GraphicsUnit.Point, 0xee);
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x278, 0x1be);
            this.label1.TabIndex = 0;
            this.label1.Text = "Komputer zablokowany";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.trayIcon.Icon = (Icon)resources.GetObject("trayIcon.Icon");
            this.trayIcon.Text = "Screen blocker";
            this.trayIcon.Visible = true;
            this.trayIcon.DoubleClick += new EventHandler(this.ustawieniaToolStripMenuItem_Click);
            this.mainTimer.Interval = 0xea60;
            this.mainTimer.Tick += new EventHandler(this.mainTimer_Tick);
            this.trayMenu.Items.AddRange(new ToolStripItem[] { this.aboutToolStripMenuItem, this.toolStripSeparator1, this.ustawieniaToolStripMenuItem, this.aktywneToolStripMenuItem });
            this.trayMenu.Name = "trayMenu";
            this.trayMenu.Size = new Size(0x8a, 0x4c);
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(0x98, 0x16);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(0x95, 6);
            this.ustawieniaToolStripMenuItem.Name = "ustawieniaToolStripMenuItem";
            this.ustawieniaToolStripMenuItem.Size = new Size(0x98, 0x16);
            this.ustawieniaToolStripMenuItem.Text = "Ustawienia";
            this.ustawieniaToolStripMenuItem.Click += new EventHandler(this.ustawieniaToolStripMenuItem_Click);
            this.aktywneToolStripMenuItem.Checked = true;
            this.aktywneToolStripMenuItem.CheckState = CheckState.Checked;
            this.aktywneToolStripMenuItem.Name = "aktywneToolStripMenuItem";
            this.aktywneToolStripMenuItem.Size = new Size(0x98, 0x16);
            this.aktywneToolStripMenuItem.Text = "Aktywne";
            this.aktywneToolStripMenuItem.Click += new EventHandler(this.aktywneToolStripMenuItem_Click);
            this.label2.BackColor = Color.White;
            this.label2.Dock = DockStyle.Bottom;
            this.label2.Image = (Image)resources.GetObject("label2.Image");
            this.label2.Location = new Point(0, 0x115);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x278, 0xa9);
            this.label2.TabIndex = 1;
            this.label3.AutoSize = true;
            this.label3.BackColor = Color.White;
            this.label3.Dock = DockStyle.Top;
            this.label3.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0xee);
            this.label3.ForeColor = Color.DarkGray;
            this.label3.Location = new Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0xa3, 0x10);
            this.label3.TabIndex = 2;
            this.label3.Text = "Wciśnij Esc aby zamknąć.";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x278, 0x1be);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "Blocker";
            this.Text = "Blocker";
            base.TopMost = true;
            base.KeyPress += new KeyPressEventHandler(this.Blocker_KeyPress);
            this.trayMenu.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Passing true forces closeOnEsc on the shared settings. The Test button uses this because
        /// the timer is stopped while the settings dialog is open, so Esc is what closes the test
        /// screen.
        /// </summary>
        public void ShowBlocker(bool closeOnEscOverride = false)
        {
            if (closeOnEscOverride)
            {
                this.settings.closeOnEsc = true;
                this.updateSettings();
            }
            this.mode = Modes.BLOCKED;
            Maxmize.MakeFullScreen(this);
        }

        /// <summary>
        /// With interval 60 and blockTime 5, tick 60 starts a block and resets counter to 0, and
        /// tick 5 hides the form. counter keeps running, so the next block starts 60 ticks after
        /// the previous one started, which is 55 after it ended.
        /// </summary>
        private void mainTimer_Tick(object sender, EventArgs e)
        {
            if (this.settings.enabled)
            {
                this.counter++;
                if ((this.mode == Modes.WAITING) && (this.counter >= this.settings.interval))
                {
                    if (this.settings.showWarning)
                    {
                        new BlockNotification(new BlockCallback(this.ShowBlocker), false).Show();
                    }
                    else
                    {
                        this.ShowBlocker(false);
                    }
                    this.counter = 0;
                }
                // Esc only hides the form and leaves mode BLOCKED until this check, so closing
                // early does not move the next block.
                if ((this.mode == Modes.BLOCKED) && (this.counter >= this.settings.blockTime))
                {
                    base.Hide();
                    this.mode = Modes.WAITING;
                }
                this.updateTrayText();
            }
        }

        private void updateTrayText()
        {
            if (this.settings.enabled)
            {
                // counter holds ticks already passed, so the shown figure is interval - counter -
                // 1. With interval 60 and counter 0 it reads 59, and when only one minute remains
                // the under-a-minute text is used.
                if ((this.settings.interval - this.counter) == 1)
                {
                    this.trayIcon.Text = "ScreenBlocker, pozostało mniej niż minuta.";
                }
                else
                {
                    this.trayIcon.Text = "ScreenBlocker, pozostało " + (this.settings.interval - this.counter - 1) + "min.";
                }
            }
            else
            {
                this.trayIcon.Text = "ScreenBlocker, nieaktywne";
            }
        }

        /// <summary>
        /// The timer is stopped while the modal dialog is open. The result is either the same
        /// object edited in place or the snapshot taken before editing.
        /// </summary>
        private void ustawieniaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int interval = this.settings.interval;
            SettingsWindow window = new SettingsWindow(this.settings, new BlockCallback(this.ShowBlocker));
            this.mainTimer.Stop();
            this.settings = window.ShowDialog();
            this.mainTimer.Start();
            if (interval != this.settings.interval)
            {
                this.counter = 0;
            }
            this.updateTrayText();
            this.updateSettings();
            this.settings.Save();
        }

        private void updateSettings()
        {
            this.BackColor = this.settings.backColor;
            this.label1.BackColor = this.label2.BackColor = this.label3.BackColor = this.settings.backColor;
            // GetBrightness runs from 0 to 1, so White (1.0) gets black text and darker colours
            // get white.
            if (this.settings.backColor.GetBrightness() >= 0.5f)
            {
                this.label1.ForeColor = Color.Black;
            }
            else
            {
                this.label1.ForeColor = Color.White;
            }
            this.label1.Visible = this.settings.showText;
            this.label2.Visible = this.settings.showPicture;
            this.label3.Visible = this.settings.closeOnEsc;
        }

        private void aktywneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.aktywneToolStripMenuItem.Checked = !this.aktywneToolStripMenuItem.Checked;
            this.settings.enabled = this.aktywneToolStripMenuItem.Checked;
            if (this.aktywneToolStripMenuItem.Checked)
            {
                this.mainTimer.Start();
                this.trayIcon.Icon = Properties.Resources.icon;
            }
            else
            {
                this.mainTimer.Stop();
                this.trayIcon.Icon = Properties.Resources.icon_inactive;
            }
            this.counter = 0;
            this.updateTrayText();
            this.settings.Save();
        }

        private void Blocker_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.settings.closeOnEsc && (e.KeyChar == '\x001b'))
            {
                base.Hide();
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new AboutBox().ShowDialog();
        }
    }
}
