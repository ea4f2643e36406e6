/*
 * Shows read-only Quick Help on setup, triggers, options and use, as one multiline text box joined
 * from fixed lines with the platform's newline, plus a Close button; nothing is read from
 * settings.
 */
namespace WME
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Help > Quick Help: short, read-only help on setting the program up and using it.
    /// </summary>
    public class QuickHelp : Form
    {
        private TextBox txt_Help;
        private Button btn_Close;
        private System.ComponentModel.Container components = null;

        public QuickHelp()
        {
            this.InitializeComponent();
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
            this.txt_Help = new System.Windows.Forms.TextBox();
            this.btn_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.txt_Help.Location = new System.Drawing.Point(8, 8);
            this.txt_Help.Multiline = true;
            this.txt_Help.Name = "txt_Help";
            this.txt_Help.ReadOnly = true;
            this.txt_Help.Size = new System.Drawing.Size(456, 400);
            this.txt_Help.TabIndex = 0;
            this.txt_Help.Text = String.Join(Environment.NewLine, new string[] {
                "Setting up (menu Setup, then Save Settings):",
                "- Input Directory: the recordings (.mpg) and their .Vprj files.",
                "- Input Directory 2 and 3 (optional): more folders of recordings.",
                "- Job Folder (Trigger): the .mpg.xml job files.",
                "- Log File Location: the folder of wmelog.txt, the list of recordings already encoded.",
                "- Output Directory: where the encoded files are filed, with their web pages and indexes.",
                "- Output File Extension: wmv. Optional 2nd Output Folder: gets a copy of each file.",
                "- WME Location: the encoder's wmcmd.vbs. Its folder also holds the profile tvshows.prx",
                "  and the page templates embedS.txt, TVIndexS.txt and indexS.txt.",
                "- VideoReDo Location: vp.vbs, the trimming script.",
                "",
                "Triggers: a recording Name.mpg is encoded once a trigger file names it:",
                "- Name.Vprj in the input folder;",
                "- Name.mpg.xml in the job folder, with \"Use Job File Trigger\" (its Title and Episode name the show);",
                "- Name.mpg.wse in the input folder, with \"Allow Web Triggers\" (needs the job file trigger).",
                "Recordings listed in wmelog.txt are skipped.",
                "",
                "Options (Save Settings keeps them, and the priority, for the next start):",
                "- Auto Run on Start: a pass starts when the window opens.",
                "- Run at Intervals: Start becomes Stop, and a pass runs every 5 minutes until Stop.",
                "- Close on Finish: the program closes after a pass.",
                "- Run VideoReDo: trims each recording with its .VPrj project before encoding.",
                "- Sort by Show: files into a folder per show; else into a folder per date.",
                "- Use 2nd Output Dir, Use 2nd Input Dir, Use 3rd Input Dir: use those Setup folders.",
                "- Process Priority: low, normal or high, for the program and the encoder.",
                "",
                "Using: Start runs a pass. Finished files named Name-N.wmv are filed, get a page, and the",
                "index.html of each show and shows_index.html are written anew.",
                "Tools > Add WMV(s) to Webpage files the finished files of a folder you choose.",
                "Minimizing hides the window; double-click the tray icon to bring it back."});
            this.btn_Close.Location = new System.Drawing.Point(192, 416);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(88, 24);
            this.btn_Close.TabIndex = 1;
            this.btn_Close.Text = "Close";
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(472, 450);
            this.Controls.Add(this.txt_Help);
            this.Controls.Add(this.btn_Close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuickHelp";
            this.ShowInTaskbar = false;
            this.Text = "Quick Help";
            this.ResumeLayout(false);
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
