/*
 * Shows a fixed-size, always-on-top settings dialog for a set of folders, an output extension and
 * two script file paths, all stored under HKEY_CURRENT_USER\Software\SageEncode. The constructor
 * builds the controls and then fills them from the registry with built-in defaults. The text boxes
 * stay edited in memory until Save Settings writes every one back and marks the first run as done.
 * Each "..." button opens one of two shared dialogs, starting from the current value where
 * possible, and copies the chosen path into its text box only when the user confirms.
 */
namespace WME
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using System.IO;

    public class Setup : Form
    {
        private Button btn_Close;
        private Button btn_SaveSettings;
        private TextBox inDir;
        private TextBox outDir;
        private TextBox jobDir;
        private TextBox logDir;
        private TextBox outExt;
        private Label lbl_InDir;
        private Label lbl_OutDir;
        private Label lbl_JobDir;
        private Label lbl_LogDir;
        private Label lbl_OutExt;
        private TextBox outDir2;
        private Label label1;
        /// <summary>
        /// One folder dialog serves every folder button, so its SelectedPath carries over from the
        /// last browse unless a handler overwrites it.
        /// </summary>
        private FolderBrowserDialog folderBrowserDialog1;
        private Button btn_InDir;
        private Button btn_OutDir;
        private Button btn_JobDir;
        private Button btn_LogDir;
        private Button btn_Out2Dir;
        private System.ComponentModel.Container components = null;
        private TextBox EncoderDir;
        private TextBox VideoReDoDir;
        private Label lbl_WME;
        private Label lbl_VideoReDo;
        private Button btn_WME;
        private Button btn_VideoReDo;
        /// <summary>
        /// Shared by the two script pickers; each handler resets InitialDirectory and Filter before
        /// showing it.
        /// </summary>
        private OpenFileDialog openFileDialog1;
        private Button btn_InDir2;
        private TextBox inDir2;
        private Label lbl_InDir2;
        private TextBox inDir3;
        private Label lbl_InDir3;
        private Button btn_InDir3;

        public Setup()
        {
            // Must run before GetSettings, because GetSettings assigns Text on text boxes that
            // exist only after this call.
            this.InitializeComponent();
            GetSettings();
        }

        /// <summary>
        /// Releases the designer component container, if any, before the base form cleans up its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, sets its position, size and caption, and attaches each button's
        /// Click handler. The form is a fixed dialog with no minimize or maximize box, is kept
        /// above other windows and is left out of the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_Close = new System.Windows.Forms.Button();
            this.btn_SaveSettings = new System.Windows.Forms.Button();
            this.inDir = new System.Windows.Forms.TextBox();
            this.outDir = new System.Windows.Forms.TextBox();
            this.jobDir = new System.Windows.Forms.TextBox();
            this.logDir = new System.Windows.Forms.TextBox();
            this.outExt = new System.Windows.Forms.TextBox();
            this.lbl_InDir = new System.Windows.Forms.Label();
            this.lbl_OutDir = new System.Windows.Forms.Label();
            this.lbl_JobDir = new System.Windows.Forms.Label();
            this.lbl_LogDir = new System.Windows.Forms.Label();
            this.lbl_OutExt = new System.Windows.Forms.Label();
            this.outDir2 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_InDir = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.btn_OutDir = new System.Windows.Forms.Button();
            this.btn_JobDir = new System.Windows.Forms.Button();
            this.btn_LogDir = new System.Windows.Forms.Button();
            this.btn_Out2Dir = new System.Windows.Forms.Button();
            this.EncoderDir = new System.Windows.Forms.TextBox();
            this.VideoReDoDir = new System.Windows.Forms.TextBox();
            this.lbl_WME = new System.Windows.Forms.Label();
            this.lbl_VideoReDo = new System.Windows.Forms.Label();
            this.btn_WME = new System.Windows.Forms.Button();
            this.btn_VideoReDo = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.btn_InDir2 = new System.Windows.Forms.Button();
            this.inDir2 = new System.Windows.Forms.TextBox();
            this.lbl_InDir2 = new System.Windows.Forms.Label();
            this.inDir3 = new System.Windows.Forms.TextBox();
            this.lbl_InDir3 = new System.Windows.Forms.Label();
            this.btn_InDir3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.btn_Close.Location = new System.Drawing.Point(208, 272);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.btn_Close.Size = new System.Drawing.Size(88, 24);
            this.btn_Close.TabIndex = 0;
            this.btn_Close.Text = "Close";
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            this.btn_SaveSettings.Location = new System.Drawing.Point(56, 272);
            this.btn_SaveSettings.Name = "btn_SaveSettings";
            this.btn_SaveSettings.Size = new System.Drawing.Size(88, 23);
            this.btn_SaveSettings.TabIndex = 1;
            this.btn_SaveSettings.Text = "Save Settings";
            this.btn_SaveSettings.Click += new System.EventHandler(this.btn_SaveSettings_Click);
            this.inDir.Location = new System.Drawing.Point(16, 32);
            this.inDir.Name = "inDir";
            this.inDir.Size = new System.Drawing.Size(128, 20);
            this.inDir.TabIndex = 2;
            this.inDir.Text = "";
            this.outDir.Location = new System.Drawing.Point(16, 152);
            this.outDir.Name = "outDir";
            this.outDir.Size = new System.Drawing.Size(128, 20);
            this.outDir.TabIndex = 3;
            this.outDir.Text = "";
            this.jobDir.Location = new System.Drawing.Point(192, 32);
            this.jobDir.Name = "jobDir";
            this.jobDir.Size = new System.Drawing.Size(128, 20);
            this.jobDir.TabIndex = 4;
            this.jobDir.Text = "";
            this.logDir.Location = new System.Drawing.Point(192, 72);
            this.logDir.Name = "logDir";
            this.logDir.Size = new System.Drawing.Size(128, 20);
            this.logDir.TabIndex = 5;
            this.logDir.Text = "";
            this.outExt.Location = new System.Drawing.Point(192, 112);
            this.outExt.Name = "outExt";
            this.outExt.Size = new System.Drawing.Size(128, 20);
            this.outExt.TabIndex = 6;
            this.outExt.Text = "";
            this.lbl_InDir.Location = new System.Drawing.Point(16, 16);
            this.lbl_InDir.Name = "lbl_InDir";
            this.lbl_InDir.Size = new System.Drawing.Size(100, 16);
            this.lbl_InDir.TabIndex = 7;
            this.lbl_InDir.Text = "Input Directory";
            this.lbl_OutDir.Location = new System.Drawing.Point(16, 136);
            this.lbl_OutDir.Name = "lbl_OutDir";
            this.lbl_OutDir.Size = new System.Drawing.Size(100, 16);
            this.lbl_OutDir.TabIndex = 8;
            this.lbl_OutDir.Text = "Output Directory";
            this.lbl_JobDir.Location = new System.Drawing.Point(192, 16);
            this.lbl_JobDir.Name = "lbl_JobDir";
            this.lbl_JobDir.Size = new System.Drawing.Size(104, 16);
            this.lbl_JobDir.TabIndex = 9;
            this.lbl_JobDir.Text = "Job Folder (Trigger)";
            this.lbl_LogDir.Location = new System.Drawing.Point(192, 56);
            this.lbl_LogDir.Name = "lbl_LogDir";
            this.lbl_LogDir.Size = new System.Drawing.Size(100, 16);
            this.lbl_LogDir.TabIndex = 10;
            this.lbl_LogDir.Text = "Log File Location";
            this.lbl_OutExt.Location = new System.Drawing.Point(192, 96);
            this.lbl_OutExt.Name = "lbl_OutExt";
            this.lbl_OutExt.Size = new System.Drawing.Size(112, 16);
            this.lbl_OutExt.TabIndex = 11;
            this.lbl_OutExt.Text = "Output File Extension";
            this.outDir2.Location = new System.Drawing.Point(192, 152);
            this.outDir2.Name = "outDir2";
            this.outDir2.Size = new System.Drawing.Size(128, 20);
            this.outDir2.TabIndex = 12;
            this.outDir2.Text = "";
            this.label1.Location = new System.Drawing.Point(192, 136);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 16);
            this.label1.TabIndex = 13;
            this.label1.Text = "Optional 2nd Output Folder";
            this.btn_InDir.Location = new System.Drawing.Point(152, 32);
            this.btn_InDir.Name = "btn_InDir";
            this.btn_InDir.Size = new System.Drawing.Size(24, 16);
            this.btn_InDir.TabIndex = 14;
            this.btn_InDir.Text = "...";
            this.btn_InDir.Click += new System.EventHandler(this.btn_InDir_Click);
            this.btn_OutDir.Location = new System.Drawing.Point(152, 152);
            this.btn_OutDir.Name = "btn_OutDir";
            this.btn_OutDir.Size = new System.Drawing.Size(24, 16);
            this.btn_OutDir.TabIndex = 14;
            this.btn_OutDir.Text = "...";
            this.btn_OutDir.Click += new System.EventHandler(this.btn_OutDir_Click);
            this.btn_JobDir.Location = new System.Drawing.Point(328, 32);
            this.btn_JobDir.Name = "btn_JobDir";
            this.btn_JobDir.Size = new System.Drawing.Size(24, 16);
            this.btn_JobDir.TabIndex = 14;
            this.btn_JobDir.Text = "...";
            this.btn_JobDir.Click += new System.EventHandler(this.btn_JobDir_Click);
            this.btn_LogDir.Location = new System.Drawing.Point(328, 72);
            this.btn_LogDir.Name = "btn_LogDir";
            this.btn_LogDir.Size = new System.Drawing.Size(24, 16);
            this.btn_LogDir.TabIndex = 14;
            this.btn_LogDir.Text = "...";
            this.btn_LogDir.Click += new System.EventHandler(this.btn_LogDir_Click);
            this.btn_Out2Dir.Location = new System.Drawing.Point(328, 152);
            this.btn_Out2Dir.Name = "btn_Out2Dir";
            this.btn_Out2Dir.Size = new System.Drawing.Size(24, 16);
            this.btn_Out2Dir.TabIndex = 14;
            this.btn_Out2Dir.Text = "...";
            this.btn_Out2Dir.Click += new System.EventHandler(this.btn_Out2Dir_Click);
            this.EncoderDir.Location = new System.Drawing.Point(16, 192);
            this.EncoderDir.Name = "EncoderDir";
            this.EncoderDir.Size = new System.Drawing.Size(304, 20);
            this.EncoderDir.TabIndex = 15;
            this.EncoderDir.Text = "";
            this.VideoReDoDir.Location = new System.Drawing.Point(16, 232);
            this.VideoReDoDir.Name = "VideoReDoDir";
            this.VideoReDoDir.Size = new System.Drawing.Size(304, 20);
            this.VideoReDoDir.TabIndex = 16;
            this.VideoReDoDir.Text = "";
            this.lbl_WME.Location = new System.Drawing.Point(16, 176);
            this.lbl_WME.Name = "lbl_WME";
            this.lbl_WME.Size = new System.Drawing.Size(128, 16);
            this.lbl_WME.TabIndex = 9;
            this.lbl_WME.Text = "WME Location";
            this.lbl_VideoReDo.Location = new System.Drawing.Point(16, 216);
            this.lbl_VideoReDo.Name = "lbl_VideoReDo";
            this.lbl_VideoReDo.Size = new System.Drawing.Size(144, 16);
            this.lbl_VideoReDo.TabIndex = 9;
            this.lbl_VideoReDo.Text = "VideoReDo Location";
            this.btn_WME.Location = new System.Drawing.Point(328, 192);
            this.btn_WME.Name = "btn_WME";
            this.btn_WME.Size = new System.Drawing.Size(24, 16);
            this.btn_WME.TabIndex = 14;
            this.btn_WME.Text = "...";
            this.btn_WME.Click += new System.EventHandler(this.btn_WME_Click);
            this.btn_VideoReDo.Location = new System.Drawing.Point(328, 232);
            this.btn_VideoReDo.Name = "btn_VideoReDo";
            this.btn_VideoReDo.Size = new System.Drawing.Size(24, 16);
            this.btn_VideoReDo.TabIndex = 14;
            this.btn_VideoReDo.Text = "...";
            this.btn_VideoReDo.Click += new System.EventHandler(this.btn_VideoReDo_Click);
            this.btn_InDir2.Location = new System.Drawing.Point(152, 72);
            this.btn_InDir2.Name = "btn_InDir2";
            this.btn_InDir2.Size = new System.Drawing.Size(24, 16);
            this.btn_InDir2.TabIndex = 14;
            this.btn_InDir2.Text = "...";
            this.btn_InDir2.Click += new System.EventHandler(this.btn_InDir2_Click);
            this.inDir2.Location = new System.Drawing.Point(16, 72);
            this.inDir2.Name = "inDir2";
            this.inDir2.Size = new System.Drawing.Size(128, 20);
            this.inDir2.TabIndex = 2;
            this.inDir2.Text = "";
            this.lbl_InDir2.Location = new System.Drawing.Point(16, 56);
            this.lbl_InDir2.Name = "lbl_InDir2";
            this.lbl_InDir2.Size = new System.Drawing.Size(144, 16);
            this.lbl_InDir2.TabIndex = 7;
            this.lbl_InDir2.Text = "Input Directory 2 (optional)";
            this.inDir3.Location = new System.Drawing.Point(16, 112);
            this.inDir3.Name = "inDir3";
            this.inDir3.Size = new System.Drawing.Size(128, 20);
            this.inDir3.TabIndex = 2;
            this.inDir3.Text = "";
            this.lbl_InDir3.Location = new System.Drawing.Point(16, 96);
            this.lbl_InDir3.Name = "lbl_InDir3";
            this.lbl_InDir3.Size = new System.Drawing.Size(144, 16);
            this.lbl_InDir3.TabIndex = 7;
            this.lbl_InDir3.Text = "Input Directory 3 (optional)";
            this.btn_InDir3.Location = new System.Drawing.Point(152, 112);
            this.btn_InDir3.Name = "btn_InDir3";
            this.btn_InDir3.Size = new System.Drawing.Size(24, 16);
            this.btn_InDir3.TabIndex = 14;
            this.btn_InDir3.Text = "...";
            this.btn_InDir3.Click += new System.EventHandler(this.btn_InDir3_Click);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(370, 311);
            this.Controls.Add(this.VideoReDoDir);
            this.Controls.Add(this.EncoderDir);
            this.Controls.Add(this.btn_InDir);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.outDir2);
            this.Controls.Add(this.lbl_OutExt);
            this.Controls.Add(this.lbl_LogDir);
            this.Controls.Add(this.lbl_JobDir);
            this.Controls.Add(this.lbl_OutDir);
            this.Controls.Add(this.lbl_InDir);
            this.Controls.Add(this.outExt);
            this.Controls.Add(this.logDir);
            this.Controls.Add(this.jobDir);
            this.Controls.Add(this.outDir);
            this.Controls.Add(this.inDir);
            this.Controls.Add(this.btn_SaveSettings);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.btn_OutDir);
            this.Controls.Add(this.btn_JobDir);
            this.Controls.Add(this.btn_LogDir);
            this.Controls.Add(this.btn_Out2Dir);
            this.Controls.Add(this.lbl_WME);
            this.Controls.Add(this.lbl_VideoReDo);
            this.Controls.Add(this.btn_WME);
            this.Controls.Add(this.btn_VideoReDo);
            this.Controls.Add(this.btn_InDir2);
            this.Controls.Add(this.inDir2);
            this.Controls.Add(this.lbl_InDir2);
            this.Controls.Add(this.inDir3);
            this.Controls.Add(this.lbl_InDir3);
            this.Controls.Add(this.btn_InDir3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Setup";
            this.ShowInTaskbar = false;
            this.Text = "Setup";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private void GetSettings()
        {
            // CreateSubKey opens the key or creates it if absent, so a first run with no stored
            // settings still succeeds and falls back to the defaults below; both keys are closed
            // when the block ends.
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software"))
            using (RegistryKey sk = rk.CreateSubKey("SageEncode"))
            {
                // The second argument is returned when the value name is missing. The cast expects
                // each stored value to be a string.
                inDir.Text = (string)sk.GetValue("inDir", @"R:\TV");
                inDir2.Text = (string)sk.GetValue("inDir2", "");
                inDir3.Text = (string)sk.GetValue("inDir3", "");
                outDir.Text = (string)sk.GetValue("outDir", @"L:");
                logDir.Text = (string)sk.GetValue("logDir", "L:");
                jobDir.Text = (string)sk.GetValue("jobDir", @"R:\TV\jobs");
                outExt.Text = (string)sk.GetValue("outExt", "wmv");
                outDir2.Text = (string)sk.GetValue("outDir2", "");
                EncoderDir.Text = (string)sk.GetValue("EncoderDir", @"C:\Program Files\Windows Media Components\Encoder\WMCmd.vbs");
                VideoReDoDir.Text = (string)sk.GetValue("VideoReDoDir", @"C:\Program Files\VideoReDo\vp.vbs");
            }
        }

        private void btn_SaveSettings_Click(object sender, EventArgs e)
        {
            // Opens or creates the same key that GetSettings reads, so saved values are the ones
            // loaded the next time the dialog opens.
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software"))
            using (RegistryKey sk = rk.CreateSubKey("SageEncode"))
            {
                // Text is written as-is without checks, so empty optional fields are stored as
                // empty strings.
                sk.SetValue("inDir", inDir.Text);
                sk.SetValue("inDir2", inDir2.Text);
                sk.SetValue("inDir3", inDir3.Text);
                sk.SetValue("outDir", outDir.Text);
                sk.SetValue("outDir2", outDir2.Text);
                sk.SetValue("logDir", logDir.Text);
                sk.SetValue("jobDir", jobDir.Text);
                sk.SetValue("outExt", outExt.Text);
                sk.SetValue("EncoderDir", EncoderDir.Text);
                sk.SetValue("VideoReDoDir", VideoReDoDir.Text);
                // Always written as the string "False", whatever the other values are.
                sk.SetValue("firstRun", "False");
            }
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btn_InDir_Click(object sender, EventArgs e)
        {

            // Only an existing folder is passed to the shared dialog. Otherwise it opens at
            // whatever path another button last left in it.
            if (Directory.Exists(inDir.Text))
            {
                folderBrowserDialog1.SelectedPath = inDir.Text;
            }
            // On cancel the text box keeps its old value.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                inDir.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_OutDir_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(outDir.Text))
            {
                folderBrowserDialog1.SelectedPath = outDir.Text;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                outDir.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_JobDir_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(jobDir.Text))
            {
                folderBrowserDialog1.SelectedPath = jobDir.Text;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                jobDir.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_LogDir_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(logDir.Text))
            {
                folderBrowserDialog1.SelectedPath = logDir.Text;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                logDir.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_Out2Dir_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(outDir2.Text))
            {
                folderBrowserDialog1.SelectedPath = outDir2.Text;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                outDir2.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_WME_Click(object sender, EventArgs e)
        {
            // Keeps everything up to and including the last separator, so C:\Program Files\Windows
            // Media Components\Encoder\WMCmd.vbs becomes C:\Program Files\Windows Media
            // Components\Encoder\. With no separator, LastIndexOf gives -1, so Remove(0) leaves an
            // empty initial directory.
            openFileDialog1.InitialDirectory = EncoderDir.Text.Remove(EncoderDir.Text.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            // A single filter entry, so the dialog lists only files named wmcmd.vbs.
            openFileDialog1.Filter = "WMCmd.vbs|wmcmd.vbs";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                EncoderDir.Text = openFileDialog1.FileName;
            }
        }

        private void btn_VideoReDo_Click(object sender, EventArgs e)
        {
            // Same trimming as the encoder picker: for C:\Program Files\VideoReDo\vp.vbs the
            // dialog starts in C:\Program Files\VideoReDo\.
            openFileDialog1.InitialDirectory = VideoReDoDir.Text.Remove(VideoReDoDir.Text.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            // Replaces the encoder filter left by the other picker, so only files named vp.vbs are
            // listed.
            openFileDialog1.Filter = "Vp.vbs|vp.vbs";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                VideoReDoDir.Text = openFileDialog1.FileName;
            }
        }

        private void btn_InDir2_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(inDir2.Text))
            {
                folderBrowserDialog1.SelectedPath = inDir2.Text;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                inDir2.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_InDir3_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(inDir3.Text))
            {
                folderBrowserDialog1.SelectedPath = inDir3.Text;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                inDir3.Text = folderBrowserDialog1.SelectedPath;
            }
        }
    }
}
