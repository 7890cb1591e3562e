/*
 * Topmost, centred dialog holding one docked label. Its countdown begins when Shown fires, not at
 * construction, and the timer is created inside components, so disposing the form also disposes
 * the timer.
 */
namespace ScreenBlocker
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The warning before a break. It has no close box, so it cannot cancel the break: its timer
    /// closes it and then calls the callback once with the flag it was given.
    /// </summary>
    public class BlockNotification : Form
    {
        private IContainer components;
        private Label label1;
        private Timer timer1;
        private BlockCallback blockCallback;
        private bool closeOnEscOverride;

        public BlockNotification(BlockCallback blockCallback, bool closeOnEscOverride)
        {
            this.InitializeComponent();
            this.blockCallback = blockCallback;
            this.closeOnEscOverride = closeOnEscOverride;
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
            this.components = new Container();
            this.label1 = new Label();
            this.timer1 = new Timer(this.components);
            base.SuspendLayout();
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0xee);
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x154, 0x50);
            this.label1.TabIndex = 0;
            this.label1.Text = "Za chwilę komputer zostanie zablokowany.";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.timer1.Interval = 0x2710;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x154, 0x50);
            base.Controls.Add(this.label1);
            base.ControlBox = false;
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "BlockNotification";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ScreenBlocker";
            base.TopMost = true;
            base.Shown += new EventHandler(this.BlockNotification_Shown);
            base.ResumeLayout(false);
        }

        private void BlockNotification_Shown(object sender, EventArgs e)
        {
            this.timer1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopped first so that no later tick can run the callback a second time.
            this.timer1.Stop();
            base.Close();
            // Runs after Close, so the warning has already left Application.OpenForms when the
            // break starts.
            this.blockCallback(this.closeOnEscOverride);
        }
    }
}
