/*
 * Shows a fixed-size dialog naming the product and its version. Its Ok button is the accept button
 * and returns DialogResult.OK, so Enter or a click closes it when it is shown with ShowDialog.
 */
namespace ScreenBlocker
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class AboutBox : Form
    {
        private IContainer components;
        private Label label1;
        private Button buttonOk;

        public AboutBox()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, which leaves the label text unset.
            this.label1.Text = Application.ProductName + " " + Application.ProductVersion;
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
            this.label1 = new Label();
            this.buttonOk = new Button();
            base.SuspendLayout();
            this.label1.Location = new Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0xd0, 0x2a);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(0x4b, 0x42);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(0x4b, 0x17);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "Ok";
            this.buttonOk.UseVisualStyleBackColor = true;
            base.AcceptButton = this.buttonOk;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0xe8, 0x65);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "AboutBox";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About";
            base.ResumeLayout(false);
        }
    }
}
