/*
 * Shows the About box: a fixed line on what the program does, and a version line copied from the
 * main window's title when the box is built. The box opens without a taskbar entry, and Close
 * shuts it.
 */
namespace WME
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Help > About: one line on what the program does, and its name and version as the main
    /// window's title gives them.
    /// </summary>
    public class About : Form
    {
        private Label lbl_What;
        private Label lbl_Version;
        private Button btn_Close;
        private System.ComponentModel.Container components = null;

        public About()
        {
            this.InitializeComponent();
            // The name and version are read from the main window's title, not restated here.
            foreach (Form form in Application.OpenForms)
            {
                // If no MainForm is open the version label stays empty; if several are open, the
                // last one found sets it.
                if (form is MainForm)
                {
                    lbl_Version.Text = form.Text;
                }
            }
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
            this.lbl_What = new System.Windows.Forms.Label();
            this.lbl_Version = new System.Windows.Forms.Label();
            this.btn_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbl_What.Location = new System.Drawing.Point(16, 16);
            this.lbl_What.Name = "lbl_What";
            this.lbl_What.Size = new System.Drawing.Size(336, 32);
            this.lbl_What.TabIndex = 0;
            this.lbl_What.Text = "Encodes new TV recordings to Windows Media files, files them by show or date, and writes web pages and indexes for them.";
            this.lbl_Version.Location = new System.Drawing.Point(16, 56);
            this.lbl_Version.Name = "lbl_Version";
            this.lbl_Version.Size = new System.Drawing.Size(336, 16);
            this.lbl_Version.TabIndex = 1;
            this.lbl_Version.Text = "";
            this.btn_Close.Location = new System.Drawing.Point(144, 88);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(88, 24);
            this.btn_Close.TabIndex = 2;
            this.btn_Close.Text = "Close";
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(370, 127);
            this.Controls.Add(this.lbl_What);
            this.Controls.Add(this.lbl_Version);
            this.Controls.Add(this.btn_Close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.Text = "About";
            this.ResumeLayout(false);
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
