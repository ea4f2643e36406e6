/*
 * Runs a batch pipeline from one window. Each pass runs on a worker thread: it finds trigger files
 * in up to three input folders, encodes the matching .mpg recordings by running a script under
 * cscript, and logs each finished name so it is skipped later. It then moves the finished outputs
 * into per-show or per-date folders under the output folder and gives each one a small HTML page
 * made from a template. GenIndex and genShowsIndex then rebuild the folder index pages and the
 * top-level index page from what is on disk. Options and paths come from the current user's
 * SageEncode registry key. Every change to the window or the tray icon goes through
 * OnWindowThread.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Xml;
using System.Threading;

namespace WME
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Its caption doubles as the loop flag: in interval mode "Stop" means a pass loop is
		/// running and should go on, and RunProgram reads it after each pass.
		/// </summary>
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.TextBox editFiles;
		/// <summary>
		/// When ticked, .mpg.xml job files in the job folder drive a pass instead of .Vprj project
		/// files in the input folders; it also decides whether useWeb can be ticked.
		/// </summary>
		private System.Windows.Forms.CheckBox compressionTrigger;
		private System.Windows.Forms.CheckBox sortShow;
		/// <summary>
		/// When ticked, processFiles runs the trimming script on each recording before encoding and
		/// encodes the trimmed copy if one appears.
		/// </summary>
		private System.Windows.Forms.CheckBox videoReDo;
		private System.Windows.Forms.CheckBox autoRun;
		private System.Windows.Forms.Button btnSaveSettings;
		/// <summary>
		/// Ticks every 10 seconds once enabled, and each tick starts a pass; RunProgram switches it
		/// off at the start of every interval pass.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.CheckBox useTimer;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem btn_About;
		private System.Windows.Forms.MenuItem btn_QuickHelp;
		private System.Windows.Forms.Button btn_Exit;
		/// <summary>
		/// Its text shows the current step of a pass; double-clicking it restores the window that
		/// minimizing hides.
		/// </summary>
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.MenuItem btn_Setup;
		/// <summary>
		/// When ticked and the second output folder exists, GenHtml also copies each output there
		/// before moving it.
		/// </summary>
		private System.Windows.Forms.CheckBox use2ndOut;
		/// <summary>
		/// The three radios choose the priority class of this process at startup and of every
		/// encoder or trimming process started later.
		/// </summary>
		private System.Windows.Forms.RadioButton rbtn_LowPriority;
		private System.Windows.Forms.RadioButton rbtn_NormPriority;
		private System.Windows.Forms.RadioButton rbtn_HighPriority;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox useWeb;
		/// <summary>
		/// Closes the window after a single pass; useTimer_CheckedChanged disables it while
		/// interval mode is ticked.
		/// </summary>
		private System.Windows.Forms.CheckBox endClose;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem btn_addWmv;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		/// <summary>
		/// A pass unticks this box or use3rdInDir when its folder does not exist, including when no
		/// path is set.
		/// </summary>
		private System.Windows.Forms.CheckBox use2ndInDir;
		private System.Windows.Forms.CheckBox use3rdInDir;
		// The thread of the pass that Start or Auto Run started last. It is a background thread,
		// so closing the window ends the program even while a pass runs or waits.
		private Thread passThread;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			bool firstRun = true;
			InitializeComponent();
			// Settings must be loaded before setPriority, because the priority is read from the
			// radio buttons that GetSettings sets.
			GetSettings(ref firstRun);
			setPriority();
			if( Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = "MainThread";
			// firstRun stays true until the registry holds "False" for it, so Start and Auto Run
			// stay disabled until btn_Setup_Click sees setup completed.
			if(firstRun)
			{
				autoRun.Enabled = false;
				this.btnStart.Enabled = false;
				AppendTextBox("Please setup your directories in the Setup menu");
			}
			InitializeTimer();
			// On a first run autoRun was just disabled, so no automatic pass starts even if its
			// box was saved as ticked.
			if(autoRun.Checked && autoRun.Enabled)
			{
				AppendTextBox("Running in Auto Run mode...");
				// In interval mode the pass loops until Stop, as when Start is pressed.
				if(useTimer.Checked)
					btnStart.Text = "Stop";
				Thread r = passThread = new Thread(new ThreadStart(this.RunProgram)) { IsBackground = true };
				// The pass starts once the window is shown, so that its writes to the text box do
				// not race the making of the window.
				this.Shown += delegate { r.Start(); };
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				} // end if
			} // end if
			// Lets the base form release the window and its controls after the designer components
			// are gone.
			base.Dispose( disposing );
		} // end Dispose
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.btnStart = new System.Windows.Forms.Button();
			this.editFiles = new System.Windows.Forms.TextBox();
			this.compressionTrigger = new System.Windows.Forms.CheckBox();
			this.sortShow = new System.Windows.Forms.CheckBox();
			this.videoReDo = new System.Windows.Forms.CheckBox();
			this.autoRun = new System.Windows.Forms.CheckBox();
			this.btnSaveSettings = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.useTimer = new System.Windows.Forms.CheckBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.btn_Setup = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.btn_addWmv = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.btn_QuickHelp = new System.Windows.Forms.MenuItem();
			this.btn_About = new System.Windows.Forms.MenuItem();
			this.btn_Exit = new System.Windows.Forms.Button();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.use2ndOut = new System.Windows.Forms.CheckBox();
			this.rbtn_LowPriority = new System.Windows.Forms.RadioButton();
			this.rbtn_NormPriority = new System.Windows.Forms.RadioButton();
			this.rbtn_HighPriority = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.endClose = new System.Windows.Forms.CheckBox();
			this.useWeb = new System.Windows.Forms.CheckBox();
			this.use2ndInDir = new System.Windows.Forms.CheckBox();
			this.use3rdInDir = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(440, 144);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(88, 23);
			this.btnStart.TabIndex = 0;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// editFiles
			// 
			this.editFiles.AcceptsReturn = true;
			this.editFiles.Location = new System.Drawing.Point(8, 8);
			this.editFiles.Multiline = true;
			this.editFiles.Name = "editFiles";
			this.editFiles.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.editFiles.Size = new System.Drawing.Size(520, 112);
			this.editFiles.TabIndex = 1;
			this.editFiles.Text = "";
			// 
			// compressionTrigger
			// 
			this.compressionTrigger.Location = new System.Drawing.Point(136, 16);
			this.compressionTrigger.Name = "compressionTrigger";
			this.compressionTrigger.Size = new System.Drawing.Size(128, 24);
			this.compressionTrigger.TabIndex = 2;
			this.compressionTrigger.Text = "Use Job File Trigger";
			this.compressionTrigger.CheckedChanged += new System.EventHandler(this.compressionTrigger_CheckedChanged);
			// 
			// sortShow
			// 
			this.sortShow.Checked = true;
			this.sortShow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.sortShow.Location = new System.Drawing.Point(136, 64);
			this.sortShow.Name = "sortShow";
			this.sortShow.TabIndex = 3;
			this.sortShow.Text = "Sort by Show";
			// 
			// videoReDo
			// 
			this.videoReDo.Location = new System.Drawing.Point(8, 88);
			this.videoReDo.Name = "videoReDo";
			this.videoReDo.Size = new System.Drawing.Size(112, 24);
			this.videoReDo.TabIndex = 6;
			this.videoReDo.Text = "Run VideoReDo";
			// 
			// autoRun
			// 
			this.autoRun.Location = new System.Drawing.Point(8, 16);
			this.autoRun.Name = "autoRun";
			this.autoRun.Size = new System.Drawing.Size(120, 24);
			this.autoRun.TabIndex = 7;
			this.autoRun.Text = "Auto Run on Start";
			// 
			// btnSaveSettings
			// 
			this.btnSaveSettings.Location = new System.Drawing.Point(440, 176);
			this.btnSaveSettings.Name = "btnSaveSettings";
			this.btnSaveSettings.Size = new System.Drawing.Size(88, 23);
			this.btnSaveSettings.TabIndex = 8;
			this.btnSaveSettings.Text = "Save Settings";
			this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick_1);
			// 
			// useTimer
			// 
			this.useTimer.Location = new System.Drawing.Point(8, 40);
			this.useTimer.Name = "useTimer";
			this.useTimer.TabIndex = 9;
			this.useTimer.Text = "Run at Intervals";
			this.useTimer.CheckedChanged += new System.EventHandler(this.useTimer_CheckedChanged);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.btn_Setup,
																					   this.menuItem2,
																					   this.menuItem1});
			// 
			// btn_Setup
			// 
			this.btn_Setup.Index = 0;
			this.btn_Setup.Text = "Setup";
			this.btn_Setup.Click += new System.EventHandler(this.btn_Setup_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.btn_addWmv});
			this.menuItem2.Text = "Tools";
			// 
			// btn_addWmv
			// 
			this.btn_addWmv.Index = 0;
			this.btn_addWmv.Text = "Add WMV(s) to Webpage";
			this.btn_addWmv.Click += new System.EventHandler(this.btn_addWmv_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.btn_QuickHelp,
																					  this.btn_About});
			this.menuItem1.Text = "Help";
			// 
			// btn_QuickHelp
			// 
			this.btn_QuickHelp.Index = 0;
			this.btn_QuickHelp.Text = "Quick Help";
			this.btn_QuickHelp.Click += new System.EventHandler(this.btn_QuickHelp_Click);
			// 
			// btn_About
			// 
			this.btn_About.Index = 1;
			this.btn_About.Text = "About";
			this.btn_About.Click += new System.EventHandler(this.btn_About_Click);
			// 
			// btn_Exit
			// 
			this.btn_Exit.Location = new System.Drawing.Point(440, 208);
			this.btn_Exit.Name = "btn_Exit";
			this.btn_Exit.Size = new System.Drawing.Size(88, 23);
			this.btn_Exit.TabIndex = 10;
			this.btn_Exit.Text = "Exit";
			this.btn_Exit.Click += new System.EventHandler(this.btn_Exit_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Sage Encoder";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// use2ndOut
			// 
			this.use2ndOut.Location = new System.Drawing.Point(8, 112);
			this.use2ndOut.Name = "use2ndOut";
			this.use2ndOut.Size = new System.Drawing.Size(120, 24);
			this.use2ndOut.TabIndex = 11;
			this.use2ndOut.Text = "Use 2nd Output Dir";
			// 
			// rbtn_LowPriority
			// 
			this.rbtn_LowPriority.Location = new System.Drawing.Point(304, 152);
			this.rbtn_LowPriority.Name = "rbtn_LowPriority";
			this.rbtn_LowPriority.Size = new System.Drawing.Size(104, 16);
			this.rbtn_LowPriority.TabIndex = 12;
			this.rbtn_LowPriority.Text = "Low Priority";
			this.rbtn_LowPriority.CheckedChanged += new System.EventHandler(this.rbtn_LowPriority_CheckedChanged);
			// 
			// rbtn_NormPriority
			// 
			this.rbtn_NormPriority.Checked = true;
			this.rbtn_NormPriority.Location = new System.Drawing.Point(304, 168);
			this.rbtn_NormPriority.Name = "rbtn_NormPriority";
			this.rbtn_NormPriority.Size = new System.Drawing.Size(104, 16);
			this.rbtn_NormPriority.TabIndex = 12;
			this.rbtn_NormPriority.TabStop = true;
			this.rbtn_NormPriority.Text = "Normal Priority";
			this.rbtn_NormPriority.CheckedChanged += new System.EventHandler(this.rbtn_NormPriority_CheckedChanged);
			// 
			// rbtn_HighPriority
			// 
			this.rbtn_HighPriority.Location = new System.Drawing.Point(304, 184);
			this.rbtn_HighPriority.Name = "rbtn_HighPriority";
			this.rbtn_HighPriority.Size = new System.Drawing.Size(104, 16);
			this.rbtn_HighPriority.TabIndex = 12;
			this.rbtn_HighPriority.Text = "High Priority";
			this.rbtn_HighPriority.CheckedChanged += new System.EventHandler(this.rbtn_HighPriority_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.autoRun);
			this.groupBox1.Controls.Add(this.videoReDo);
			this.groupBox1.Controls.Add(this.useTimer);
			this.groupBox1.Controls.Add(this.endClose);
			this.groupBox1.Controls.Add(this.sortShow);
			this.groupBox1.Controls.Add(this.compressionTrigger);
			this.groupBox1.Controls.Add(this.use2ndOut);
			this.groupBox1.Controls.Add(this.useWeb);
			this.groupBox1.Controls.Add(this.use2ndInDir);
			this.groupBox1.Controls.Add(this.use3rdInDir);
			this.groupBox1.Location = new System.Drawing.Point(8, 136);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(272, 144);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// endClose
			// 
			this.endClose.Location = new System.Drawing.Point(8, 64);
			this.endClose.Name = "endClose";
			this.endClose.TabIndex = 13;
			this.endClose.Text = "Close on Finish";
			// 
			// useWeb
			// 
			this.useWeb.Location = new System.Drawing.Point(136, 40);
			this.useWeb.Name = "useWeb";
			this.useWeb.Size = new System.Drawing.Size(128, 24);
			this.useWeb.TabIndex = 12;
			this.useWeb.Text = "Allow Web Triggers";
			// 
			// use2ndInDir
			// 
			this.use2ndInDir.Location = new System.Drawing.Point(136, 88);
			this.use2ndInDir.Name = "use2ndInDir";
			this.use2ndInDir.Size = new System.Drawing.Size(112, 24);
			this.use2ndInDir.TabIndex = 16;
			this.use2ndInDir.Text = "Use 2nd Input Dir";
			// 
			// use3rdInDir
			// 
			this.use3rdInDir.Location = new System.Drawing.Point(136, 112);
			this.use3rdInDir.Name = "use3rdInDir";
			this.use3rdInDir.Size = new System.Drawing.Size(120, 24);
			this.use3rdInDir.TabIndex = 17;
			this.use3rdInDir.Text = "Use 3rd Input Dir";
			// 
			// groupBox2
			// 
			this.groupBox2.Location = new System.Drawing.Point(288, 136);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(136, 72);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Process Priority";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(538, 291);
			this.Controls.Add(this.rbtn_LowPriority);
			this.Controls.Add(this.btn_Exit);
			this.Controls.Add(this.btnSaveSettings);
			this.Controls.Add(this.editFiles);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.rbtn_NormPriority);
			this.Controls.Add(this.rbtn_HighPriority);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "Sage Encoder v0.2.3 debug v2";
			this.Resize += new System.EventHandler(this.wme_Resize);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		} // end InitializeComponent
		#endregion //Windows Form Designer generated code
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the form's message loop on this STA thread until the window closes.
			Application.Run(new MainForm());
		} // end Main
		/// <summary>
		/// Outside interval mode each click starts a single pass. In interval mode the button
		/// toggles, and the changed caption is what RunProgram reads to decide whether to keep
		/// looping.
		/// </summary>
		private void btnStart_Click(object sender, System.EventArgs e)
		{
			if(useTimer.Checked)
			{
				if(btnStart.Text == "Stop")
				{
					// Setting the caption back to "Start" ends the loop: after its current pass or
					// five-minute wait, RunProgram finds the caption is no longer "Stop" and
					// leaves.
					btnStart.Text = "Start";
					timer1.Enabled = false;
					AppendTextBox(DateTime.Now + ": Done!");
					notifyIcon1.Text = "SageEncoder - Idle";
					return;
				} // end if
				else
				{
					btnStart.Text = "Stop";
					// A loop still running, or waiting out its five minutes, sees "Stop" again
					// and goes on, so no second loop is started beside it.
					if(passThread != null && passThread.IsAlive)
						return;
					passThread = new Thread(new ThreadStart(this.RunProgram)) { IsBackground = true };
					passThread.Start();
					return;
				} // end else
			} // end if useTimer
			// One pass at a time: Start does nothing while a pass is still running.
			if(passThread != null && passThread.IsAlive)
				return;
			passThread = new Thread(new ThreadStart(this.RunProgram)) { IsBackground = true };
			passThread.Start();
		} // end btnStart_Click
		/// <summary>
		/// Runs one pass, or in interval mode repeated passes. Each pass encodes new recordings
		/// from each input folder, places the outputs and their pages in the output tree, and, if
		/// the latest encode succeeded, rebuilds the indexes and deletes trigger and leftover
		/// files.
		/// </summary>
		public void RunProgram()
		{
			DateTime timeBegin = DateTime.Now;
			string monthBegin = System.DateTime.Now.ToString("MM");
			string dayBegin = System.DateTime.Now.ToString("dd");
			string yearBegin = System.DateTime.Now.ToString("yyyy");
			// todayDate is month, day and four-digit year with no separators (MMddyyyy). GenHtml
			// names the per-date folder with it when sorting by show is off.
			string todayDate = monthBegin+dayBegin+yearBegin;
			string inDir = null;
			string outDir = null;
			string jobDir = null;
			string logDir = null;
			string outputExtension = null;
			string outDir2 = null;
			string inDir2 = null;
			string inDir3 = null;
			// Folder paths are read once per call, so path changes made during an interval loop
			// take effect only at the next Start.
			GetFileDirs(ref inDir, ref outDir, ref jobDir, ref logDir, ref outputExtension, ref outDir2, ref inDir2, ref inDir3);
			do
			{
				if(useTimer.Checked)
				{
					// The timer is kept off while this loop runs, so its ticks do not start
					// further passes beside it.
					timerStopStart(false);
				}
				ArrayList FileNames = new ArrayList();
				string encoderPath = null;
				string videoredoPath = null;
				string[] htmlDirs = null;
				// alreadyProcessed and filesProcessed are passed by reference to every
				// processFiles call in this pass. filesProcessed holds the result of the latest
				// encode and decides whether indexes are rebuilt and files cleaned up.
				bool alreadyProcessed = false;
				bool filesProcessed = false;
				string existingExtension;
				string searchExtension;
				GetProgramDirs(ref encoderPath, ref videoredoPath);
				//encoderPath string used here and in GenIndex
				if(compressionTrigger.Checked)
				{
					searchExtension = ".mpg.xml";
					existingExtension = ".mpg";
				}
				else
				{
					searchExtension = ".Vprj";
					existingExtension = ".mpg";
				}
				string inDirTmp;
				if(compressionTrigger.Checked)
				{
					inDirTmp = jobDir;
				}
				else
				{
					inDirTmp = inDir;
				}
				// processFiles takes the recordings folder and the folder to scan as separate
				// arguments, because in trigger mode the triggers live in jobDir while recordings
				// and outputs live in inDir.
				processFiles(searchExtension, logDir, ref alreadyProcessed, inDir, existingExtension, ref filesProcessed, inDirTmp);
				// Web triggers are .mpg.wse files in the input folder itself;
				// compressionTrigger_CheckedChanged keeps useWeb usable only in trigger mode.
				if(useWeb.Checked && useWeb.Enabled)
				{
					searchExtension = ".mpg.wse";
					inDirTmp = inDir;
					processFiles(searchExtension, logDir, ref alreadyProcessed, inDir, existingExtension, ref filesProcessed, inDirTmp);
				}
				if(use2ndInDir.Checked)
				{
					// Directory.Exists is false for an empty or null path, so an unset second
					// folder is reported and unticked here.
					if(Directory.Exists(inDir2))
					{
						if(compressionTrigger.Checked)
						{
							searchExtension = ".mpg.xml";
							inDirTmp = jobDir;
						}
						else
						{
							inDirTmp = inDir2;
							searchExtension = ".Vprj";
						}
						processFiles(searchExtension, logDir, ref alreadyProcessed, inDir2, existingExtension, ref filesProcessed, inDirTmp);
						if(useWeb.Checked && useWeb.Enabled)
						{
							searchExtension = ".mpg.wse";
							inDirTmp = inDir2;
							processFiles(searchExtension, logDir, ref alreadyProcessed, inDir2, existingExtension, ref filesProcessed, inDirTmp);
						}
					}
					else
					{
						AppendTextBox(DateTime.Now +": Invalid input directory - input dir 2");
						// Invoke waits for the change, so the GenHtml step below already sees the
						// box unticked and skips this folder.
						OnWindowThread(delegate { use2ndInDir.Checked = false; });
					}
				}
				if(use3rdInDir.Checked)
				{
					if(Directory.Exists(inDir3))
					{
						if(compressionTrigger.Checked)
						{
							searchExtension = ".mpg.xml";
							inDirTmp = jobDir;
						}
						else
						{
							inDirTmp = inDir3;
							searchExtension = ".Vprj";
						}
						processFiles(searchExtension, logDir, ref alreadyProcessed, inDir3, existingExtension, ref filesProcessed, inDirTmp);
						if(useWeb.Checked && useWeb.Enabled)
						{
							searchExtension = ".mpg.wse";
							inDirTmp = inDir3;
							processFiles(searchExtension, logDir, ref alreadyProcessed, inDir3, existingExtension, ref filesProcessed, inDirTmp);
						}
					}
					else
					{
						AppendTextBox(DateTime.Now + ": Invalid input directory - input dir 3");
						OnWindowThread(delegate { use3rdInDir.Checked = false; });
					}
				}
				// Outputs are matched as a dash plus one character before the extension; for
				// example "Show-Ep-1.wmv" matches "*-?.wmv" when the extension is wmv.
				searchExtension = "-?."+outputExtension;
				existingExtension = "."+outputExtension;
				//inDir is outputDir of wmv files
				// The XML copies are kept under the output folder so later index builds can read
				// metadata after the recordings have moved.
				string xmlOutputDir = outDir + "\\xmlfiles";
				if(!Directory.Exists(xmlOutputDir))
				{
					Directory.CreateDirectory(xmlOutputDir);
				}
				// FileNames is the shared list GenHtml fills; GenHtml clears it at the end, so
				// each input folder starts from an empty list.
				GenHtml(ref FileNames, inDir, searchExtension, existingExtension, inDir, outDir, xmlOutputDir, todayDate, outDir2, encoderPath);
				if(use2ndInDir.Checked)
				{
					GenHtml(ref FileNames, inDir2, searchExtension, existingExtension, inDir2, outDir, xmlOutputDir, todayDate, outDir2, encoderPath);
				}
				if(use3rdInDir.Checked)
				{
					GenHtml(ref FileNames, inDir3, searchExtension, existingExtension, inDir3, outDir, xmlOutputDir, todayDate, outDir2, encoderPath);
				}
				searchExtension = "-?.html";
				existingExtension = ".html";
				string outDirTmp = outDir + Path.DirectorySeparatorChar;
				// The index pages are rebuilt and trigger files deleted only when the latest
				// encode of this pass produced its output file.
				if(filesProcessed)
				{
					GenIndex(ref htmlDirs, ref FileNames, outDirTmp, searchExtension, encoderPath, inDir, existingExtension, outDir, xmlOutputDir);
					genShowsIndex(ref htmlDirs, ref FileNames, outDir, encoderPath, xmlOutputDir);
					if(compressionTrigger.Checked)
					{
						searchExtension = ".mpg.xml";
						// Deletes job files whose base name matches an output found anywhere under
						// the output folder.
						fileCleanup(searchExtension, jobDir, outDir, outputExtension);
					}
					if(videoReDo.Checked)
					{
						// Removes the trimmed recording and its "-Trimmed.txt" marker once the
						// matching output exists in the output tree.
						searchExtension = "-Trimmed.mpg";
						fileCleanup(searchExtension, inDir, outDir, outputExtension);
						searchExtension = "-Trimmed.txt";
						fileCleanup(searchExtension, inDir, outDir, outputExtension);
					}
					if(useWeb.Checked)
					{
						//delete all the .wse files that we have .wmv files for.
						searchExtension = ".mpg.wse";
						fileCleanup(searchExtension, inDir, outDir, outputExtension);
					}
				}	
				if(useTimer.Checked)
				{
					if(!filesProcessed)
						AppendTextBox(DateTime.Now +": No files to process.");
					// "Stop" means keep looping: the thread sleeps 300 seconds and the while
					// condition below then checks the caption again.
					if(btnStart.Text == "Stop")
					{
						AppendTextBox(DateTime.Now +": Loop completed...waiting 5 minutes");
						SetTrayText("SE - waiting 5 minutes");
						Thread.Sleep(300*1000);
					}
					else
					{
						AppendTextBox(DateTime.Now +": Done!");
						// Otherwise this pass thread stops itself through ThreadAbortException.
						Thread.CurrentThread.Abort();
					}
				}
				else
				{
					if(! filesProcessed)
						AppendTextBox(DateTime.Now +": No files processed.");
					AppendTextBox(DateTime.Now +": Done!");
					SetTrayText("SageEncoder - Idle");
					// endClose is disabled in interval mode, so only a single pass can close the
					// window, and Close runs on the window's thread.
					if(endClose.Enabled && endClose.Checked)
					{
						OnWindowThread(this.Close);
					}
				}
			}
			while(useTimer.Checked && btnStart.Text == "Stop");
		}
		/// <summary>
		/// Appends to files every file under sourceDir that matches searchPattern, depth first: a
		/// folder's own files come before those of its subfolders. Nothing is cleared, so callers
		/// reset the list themselves.
		/// </summary>
		private void GetFiles(ref ArrayList files, string sourceDir, string searchPattern, int recursionLevel)
		{
			string[] getDirs;
			// Descends at most 30 folder levels below the start folder.
			if(recursionLevel > 30)
				return;
			getDirs = Directory.GetFiles(sourceDir, searchPattern);
			foreach(string dir in getDirs)
			{
				files.Add(dir);
			}
			getDirs = Directory.GetDirectories(sourceDir);
			foreach(string dir in getDirs)
			{
				// Folders that are reparse points, such as junctions or symbolic links, are not
				// entered, so a link back up the tree cannot cause an endless walk.
				if((FileAttributes.ReparsePoint & File.GetAttributes(dir)) != FileAttributes.ReparsePoint)
				{
					GetFiles(ref files, dir, searchPattern, recursionLevel+1);
				}
			}
		} // end GetFiles
		/// <summary>
		/// Writes the option boxes and priority to HKCU\Software\SageEncode. Folder paths, firstRun
		/// and the second and third input and output boxes are not written here.
		/// </summary>
		private void btnSaveSettings_Click(object sender, System.EventArgs e)
		{
			using(RegistryKey hkeyHKCU = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regkey = hkeyHKCU.CreateSubKey("SageEncode"))
			{
				String priority;
				if(rbtn_LowPriority.Checked)
				{
					priority = "Low";
				}
				else
				{
					if(rbtn_NormPriority.Checked)
					{
						priority = "Normal";
					}
					else
					{
						priority = "High";
					}
				}
				// SetValue stores a bool as the string "True" or "False", which is the form
				// GetSettings casts to string and parses back.
				regkey.SetValue("useTrigger", compressionTrigger.Checked);
				regkey.SetValue("sortShow", sortShow.Checked);
				regkey.SetValue("videoRedo", videoReDo.Checked);
				regkey.SetValue("autoStart", autoRun.Checked);
				regkey.SetValue("useTimer", useTimer.Checked);
				regkey.SetValue("priority", priority);
				regkey.SetValue("endClose", endClose.Checked);
				regkey.SetValue("endCloseEnable", endClose.Enabled);
				regkey.SetValue("useWeb", useWeb.Checked);
			}
			AppendTextBox(DateTime.Now +": Settings Saved.");
		} // end btnSaveSettings_Click
		/// <summary>
		/// Reads one "key = value ; note" line and keeps the value. For example " C:\TV ;x" after
		/// the '=' has ';' at index 7, so 3 characters are removed from index 6, leaving " C:\TV",
		/// which is trimmed to "C:\TV".
		/// </summary>
		private void ReadCustomLine(StreamReader sr, ref string iniData)
		{
			iniData = sr.ReadLine();
			iniData = iniData.Remove(0,iniData.IndexOf("=")+1);
			iniData = iniData.Remove(iniData.IndexOf(";") -1, iniData.Length-iniData.IndexOf(";")+1);
			iniData = iniData.Trim();
		}
		/// <summary>
		/// Loads the saved options into the controls. CreateSubKey creates the key if it is
		/// missing, and every missing value falls back to the default given here.
		/// </summary>
		private void GetSettings(ref bool firstRun)
		{
			string priority;
			using(RegistryKey hkeyHKCU = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regkey = hkeyHKCU.CreateSubKey("SageEncode"))
			{
				compressionTrigger.Checked = Convert.ToBoolean((string)regkey.GetValue("useTrigger", "False"));
				sortShow.Checked = Convert.ToBoolean((string)regkey.GetValue("sortShow", "True"));
				videoReDo.Checked = Convert.ToBoolean((string)regkey.GetValue("videoRedo", "False"));
				autoRun.Checked = Convert.ToBoolean((string)regkey.GetValue("autoStart", "False"));
				useTimer.Checked = Convert.ToBoolean((string)regkey.GetValue("useTimer", "False"));
				// firstRun defaults to "True", so the program counts as unconfigured until "False"
				// is stored for it.
				firstRun = Convert.ToBoolean((string)regkey.GetValue("firstRun", "True"));
				priority = (string)regkey.GetValue("priority", "Normal");
				endClose.Checked = Convert.ToBoolean((string)regkey.GetValue("endClose", "False"));
				endClose.Enabled = Convert.ToBoolean((string)regkey.GetValue("endCloseEnable", "False"));
				useWeb.Checked = Convert.ToBoolean((string)regkey.GetValue("useWeb", "False"));
			}
			// Any other stored priority leaves the radios as they are, which after
			// InitializeComponent is Normal.
			switch(priority)
			{
				case "Low":
					rbtn_LowPriority.Checked = true;
					break;
				case "Normal":
					rbtn_NormPriority.Checked = true;
					break;
				case "High":
					rbtn_HighPriority.Checked = true;
					break;
			} // end switch
		} // end GetSettings
		/// <summary>
		/// Reads the folder paths and output extension, then strips one trailing backslash from
		/// each, so callers can append "\" and a name. For example "D:\Out\" becomes "D:\Out".
		/// </summary>
		private void GetFileDirs(ref string idir, ref string odir, ref string cdir, ref string log, ref string outputExtension, ref string odir2, ref string idir2, ref string idir3)
		{
			using(RegistryKey hkeyHKCU = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regkey = hkeyHKCU.CreateSubKey("SageEncode"))
			{
				idir = (string) regkey.GetValue("inDir", @"R:\TV");
				idir2 = (string) regkey.GetValue("inDir2", "");
				idir3 = (string) regkey.GetValue("inDir3", "");
				odir = (string) regkey.GetValue("outDir", "L:");
				odir2 = (string) regkey.GetValue("outDir2", "");
				log = (string) regkey.GetValue("logDir", "L:");
				cdir = (string) regkey.GetValue("jobDir", @"R:\TV\jobs");
				outputExtension = (string) regkey.GetValue("outExt", "wmv");
			}
			if(idir.EndsWith(@"\"))
				idir = idir.Remove((idir.Length-1),1);
			if(idir2.EndsWith(@"\"))
				idir2 = idir2.Remove((idir2.Length-1),1);
			if(idir3.EndsWith(@"\"))
				idir3 = idir3.Remove((idir3.Length-1),1);
			if(odir.EndsWith(@"\"))
				odir = odir.Remove(odir.Length-1,1);
			if(odir2.EndsWith(@"\"))
				odir2 = odir2.Remove((odir2.Length-1),1);
			if(log.EndsWith(@"\"))
				log = log.Remove(log.Length-1,1);
			if(cdir.EndsWith(@"\"))
				cdir = cdir.Remove(cdir.Length-1,1);
			if(outputExtension.EndsWith(@"\"))
				outputExtension = outputExtension.Remove(outputExtension.Length-1,1);
		} // end GetFileDirs
		private void GetProgramDirs(ref string encoderPath, ref string videoredoPath)
		{
			using(RegistryKey hkeyHKCU = Registry.CurrentUser.CreateSubKey("Software"))
			using(RegistryKey regkey = hkeyHKCU.CreateSubKey("SageEncode"))
			{
				encoderPath = (string) regkey.GetValue("EncoderDir", @"C:\Program Files\Windows Media Components\Encoder\WMCmd.vbs");
				// The trimming script path is kept whole, because processFiles passes it to
				// cscript as the script to run.
				videoredoPath = (string) regkey.GetValue("VideoReDoDir", @"C:\Program Files\VideoReDo\vp.vbs");
			}
			// Only the folder of the configured script path is kept, with its trailing separator.
			// "C:\Enc\WMCmd.vbs" becomes "C:\Enc\", and callers append file names such as
			// "tvshows.prx" and the page templates to it.
			encoderPath = encoderPath.Remove(encoderPath.LastIndexOf(Path.DirectorySeparatorChar)+1, encoderPath.Length - (encoderPath.LastIndexOf(Path.DirectorySeparatorChar)+1));
		}
		/// <summary>
		/// Reads the show title and episode from directory + filename + ".mpg.xml". Callers pass
		/// filename with its leading separator, such as "\Show-Ep-1". The root must be Airing, with
		/// Title and then Episode as its first children.
		/// </summary>
		private void GetXmlData(ref string showTitle, ref string Episode, string directory, string filename)
		{
			using(XmlTextReader xmlrdr = new XmlTextReader(directory+filename+".mpg.xml"))
			{
				// With no resolver, external DTDs and entities named in the file are not fetched.
				xmlrdr.XmlResolver = null;
				// ReadStartElement first moves past the XML declaration and whitespace, so reading
				// from the first node is enough.
				xmlrdr.Read();
				xmlrdr.ReadStartElement("Airing");
				xmlrdr.ReadStartElement("Title");
				showTitle = xmlrdr.ReadString();
				xmlrdr.ReadEndElement();
				xmlrdr.ReadStartElement("Episode");
				Episode = xmlrdr.ReadString();
				xmlrdr.ReadEndElement();
				xmlrdr.Close();
			}
		}
		public void AppendTextBox(string text)
		{
			// A pass runs on its own thread: its lines are handed to the window's thread, the only
			// one that may write to the box.
			OnWindowThread(delegate
			{
				// The whole text is rebuilt on each line, and the caret is moved to the end so the
				// newest line stays in view.
				editFiles.Text = editFiles.Text + text + System.Environment.NewLine;
				editFiles.SelectionStart = editFiles.Text.Length;
				editFiles.ScrollToCaret();
			});
		}
		// Runs a change to the window, its controls or the tray icon on the window's thread.
		private void OnWindowThread(MethodInvoker change)
		{
			// Invoke blocks the calling worker until the change has run, so it sees the change in
			// place on return.
			if(InvokeRequired)
				Invoke(change);
			else
				change();
		}
		// The tray icon's text holds at most 63 characters: longer text, such as a long
		// recording name, is cut there.
		private void SetTrayText(string text)
		{
			if(text.Length > 63)
				text = text.Substring(0, 63);
			OnWindowThread(delegate { notifyIcon1.Text = text; });
		}
		private void InitializeTimer()
		{
			// 10000 ms, so once enabled the timer ticks every 10 seconds.
			timer1.Interval = 10000;
		}
		/// <summary>
		/// Each tick starts a separate pass on a new thread.
		/// </summary>
		private void timer1_Tick_1(object sender, System.EventArgs e)
		{
			AppendTextBox(DateTime.Now+": Starting loop...");
			Thread t = new Thread(new ThreadStart(this.RunProgram));
			t.Start();
		}
		private void btn_About_Click(object sender, System.EventArgs e)
		{
			Form About = new About();
			// Shown without a modal loop, so the main window stays usable.
			About.Show();
		}
		private void btn_Exit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		private void wme_Resize(object sender, System.EventArgs e)
		{
			// Minimizing hides the window from the taskbar; notifyIcon1_DoubleClick is the way
			// back.
			if (FormWindowState.Minimized == this.WindowState)
			{
				this.Hide();
			}
		}
		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			this.Show();
			this.WindowState = FormWindowState.Normal;
		}
		private void btn_QuickHelp_Click(object sender, System.EventArgs e)
		{
			Form QHelp = new QuickHelp();
			QHelp.Show();
		}
		/// <summary>
		/// Shows the setup dialog modally, then reloads the settings. Start and Auto Run are
		/// enabled once the stored firstRun has become "False".
		/// </summary>
		private void btn_Setup_Click(object sender, System.EventArgs e)
		{
			bool firstRun = true;
			Form setup = new Setup();
			setup.ShowDialog();
			GetSettings(ref firstRun);
			if(firstRun == false)
			{
				this.btnStart.Enabled = true;
				this.autoRun.Enabled = true;
			}
		}
		/// <summary>
		/// Each radio's handler clears the other two when it is ticked. The choice applies to
		/// encoder and trimming processes started later; this process's own priority is set only by
		/// setPriority, which the constructor calls.
		/// </summary>
		private void rbtn_LowPriority_CheckedChanged(object sender, System.EventArgs e)
		{
			if(rbtn_LowPriority.Checked)
			{
				rbtn_NormPriority.Checked = false;
				rbtn_HighPriority.Checked = false;
			}
		}
		private void rbtn_NormPriority_CheckedChanged(object sender, System.EventArgs e)
		{
			if(rbtn_NormPriority.Checked)
			{
				rbtn_LowPriority.Checked = false;
				rbtn_HighPriority.Checked = false;
			}
		}
		private void rbtn_HighPriority_CheckedChanged(object sender, System.EventArgs e)
		{
			if(rbtn_HighPriority.Checked)
			{
				rbtn_LowPriority.Checked = false;
				rbtn_NormPriority.Checked = false;
			}
		}
		/// <summary>
		/// Encodes inputFile to outputFile by running "&lt;encoder folder&gt;wmcmd.vbs" with
		/// "-loadprofile &lt;encoder folder&gt;tvshows.prx" under cscript in a hidden window. It
		/// returns true only if the output file exists afterwards. Success also appends filename +
		/// ".wmv" to the log that processFiles checks.
		/// </summary>
		private bool EncodeWmv(string inputFile, string outputFile, string encoderPath, string logPath, string filename)
		{
			string args;
			bool GoodEncode = false;
			AppendTextBox(DateTime.Now +": Encoding file...");
			SetTrayText("SE - Encoding " + filename);
			args = "\""+encoderPath+"wmcmd.vbs\""+" -input "+"\""+inputFile+"\"" + " -output "
				+ "\"" + outputFile + "\"" + " -loadprofile " + "\"" + encoderPath +
				"tvshows.prx\"";
			// Both the script and the profile must exist in the encoder folder; otherwise nothing
			// runs and the result is false.
			if(File.Exists(encoderPath + "tvshows.prx") && File.Exists(encoderPath + "wmcmd.vbs"))
			{
				ProcessStartInfo si = new ProcessStartInfo(Environment.SystemDirectory + @"\cscript.exe");
				si.WindowStyle = ProcessWindowStyle.Hidden;
				si.Arguments = args;
				Process p = Process.Start(si);
				// The priority is set only after the process has started; Normal leaves its
				// default class.
				if(rbtn_LowPriority.Checked)
				{
					p.PriorityClass = ProcessPriorityClass.BelowNormal;
				} // end if rbtn_LowPriority
				else
				{
					if(rbtn_HighPriority.Checked)
					{
						p.PriorityClass = ProcessPriorityClass.High;
					} // end if rbtn_HighPriority
				} // end else
				// The pass waits here until the encoder exits.
				p.WaitForExit();
				if(!p.HasExited)
				{
					if(p.Responding)
						p.CloseMainWindow();
					else
						p.Kill();
				} // end if !p.HasExited
				p.Close();
				// Success is judged only by the output file being there. The logged name always
				// ends in ".wmv", which is the form processFiles compares against.
				if(File.Exists(outputFile))
				{
					GoodEncode = true;
					using(StreamWriter logFile = new StreamWriter(@logPath,true))
					{
						logFile.WriteLine(filename+".wmv");
					}
				}
			} // end if File.Exists
			else
			{
				AppendTextBox("\"tvshows.prx\" or \"wmcmd.vbs\" cannot be found, cannot encode!");
			}
			return GoodEncode;
		}
		/// <summary>
		/// Runs the trimming script with the prepared cscript arguments, at the chosen priority,
		/// and waits for it to exit. The caller checks for the trimmed file itself.
		/// </summary>
		private void Trim(string args)
		{
			AppendTextBox(DateTime.Now+": Trimming file...");
			SetTrayText("SE - Trimming file...");
			ProcessStartInfo si = new ProcessStartInfo(Environment.SystemDirectory + @"\cscript.exe");
			si.WindowStyle = ProcessWindowStyle.Hidden;
			si.Arguments = args;
			Process p = Process.Start(si);
			if(rbtn_LowPriority.Checked)
			{
				p.PriorityClass = ProcessPriorityClass.BelowNormal;
			} // end if rbtn_LowPriority
			else
			{
				if(rbtn_HighPriority.Checked)
				{
					p.PriorityClass = ProcessPriorityClass.High;
				} // end if rbtn_HighPriority
			} // end else
			p.WaitForExit();
			if(!p.HasExited)
			{
				if(p.Responding)
					p.CloseMainWindow();
				else
					p.Kill();
			} // end if !p.HasExited
			p.Close();
		}
		/// <summary>
		/// For each output file found under directory, finds its show title, picks a target folder
		/// by show or by date, moves the file there, and writes its HTML page from the embedS.txt
		/// template. A file whose target already exists is left in place.
		/// </summary>
		private void GenHtml(ref ArrayList dirs, string directory, string searchExtension, string existingExtension, string idir, string odir, string xmlDir, string date, string odir2, string encoderPath)
		{
			string pureFileName;
			GetFiles(ref dirs, directory, @"*"+searchExtension, 0);
			string dirName = null;
			string episodeName = null;
			foreach(string dir in dirs)
			{
				// Example: "D:\In\Show-Ep-1.wmv" with directory "D:\In" loses ".wmv" and then
				// "D:\In", leaving "\Show-Ep-1" with its leading separator. Later paths are formed
				// by appending this to a folder.
				pureFileName = dir.Remove((dir.Length-existingExtension.Length), existingExtension.Length);
				pureFileName = pureFileName.Remove(0, directory.Length);
				AppendTextBox(dir);
				if(File.Exists(directory+pureFileName+".mpg.xml"))
				{
					// The XML is copied, overwriting any older copy, before being read, so index
					// builds can still read it after the recording folder changes.
					File.Copy(directory+pureFileName+".mpg.xml", xmlDir+pureFileName+".mpg.xml", true);
					GetXmlData(ref dirName, ref episodeName, xmlDir, pureFileName);
				} // end if File.Exists
				else
				{
					// Without XML the title is the name up to the first dash: "\Show-Ep-1" gives
					// "Show", and the episode is left empty.
					dirName = pureFileName.Remove(0,1);
					dirName = dirName.Remove(dirName.IndexOf(@"-"), dirName.Length-dirName.IndexOf(@"-"));
					episodeName = null;
				} // end else
				string noSpaceShowName;
				string idirtmp;
				string odirtmp;
				if(sortShow.Checked)
				{
					// Spaces, '*' and '\'' are removed for the folder name: a title "The Show's"
					// gives the folder "D:\Out\TheShows" and the target file
					// "D:\Out\TheShows\Show-Ep-1.wmv".
					noSpaceShowName = dirName.Replace(" ","");
					noSpaceShowName = noSpaceShowName.Replace("*", "");
					noSpaceShowName = noSpaceShowName.Replace("'", "");
					odirtmp = odir + "\\" + noSpaceShowName;
					idirtmp = odirtmp + pureFileName + existingExtension;
					// The folder is created only when the output sits directly in directory, not
					// in one of its subfolders.
					if(File.Exists(directory + @"\" + pureFileName + existingExtension))
						Directory.CreateDirectory(odirtmp);
				} // end if sortShow
				else
				{
					odirtmp = odir + "\\" + date;
					idirtmp = odirtmp + pureFileName + existingExtension;
					if(File.Exists(directory + @"\" + pureFileName + existingExtension))
						Directory.CreateDirectory(odirtmp);
				} // end else
				// An output whose target file already exists is not moved and gets no page.
				if(File.Exists(idir+pureFileName+existingExtension) && !File.Exists(idirtmp))
				{
					string htmlFileName = pureFileName + ".html";
					if(use2ndOut.Checked && Directory.Exists(odir2))
						File.Copy(idir+pureFileName+existingExtension, odir2 + "\\" + Path.GetFileName(idir+pureFileName+existingExtension));
					File.Move(idir+pureFileName+existingExtension, idirtmp);
					// The page sits beside the video under the same base name: the template is
					// copied, and the player tags are appended to it.
					File.Copy(encoderPath + "embedS.txt", odirtmp + htmlFileName);
					// noSpaceShowName is reused for the base name without its separator, used as
					// the page's relative link to the video. The page always names a .wmv file.
					noSpaceShowName = pureFileName.Remove(0, 1);
					using(StreamWriter htmlFile = File.AppendText(odirtmp+htmlFileName))
					{
						htmlFile.WriteLine(@"<param name=""FileName"" value="""+noSpaceShowName+".wmv"+@""">");
						htmlFile.WriteLine(@"<embed type=""application/x-mplayer2"" pluginspage=""http://www.microsoft.com/Windows/MediaPlayer/"" src="""+
							noSpaceShowName+".wmv"+@""" name="""+dirName+" - "+episodeName+@""" width=""480"" height=""360"" AutoStart=""true"" ShowDisplay=""true"" showControls=""true""></embed>");
						htmlFile.WriteLine("</object>");
						htmlFile.WriteLine("</body>");
						htmlFile.WriteLine("</html>");
					} // end using StreamWriter
				} // end if File.Exists
			} // end foreach dir in dirs
			// Leaves the shared list empty for the next caller.
			dirs.Clear();
		}
		/// <summary>
		/// Creates show listing index.html files
		/// </summary>
		/// <param name="htmlDirs">string array to pass GetDirectories into</param>
		/// <param name="dirs">arraylist to pass GetFiles into</param>
		/// <param name="directory">outDir directory to get directories from</param>
		/// <param name="searchExtension">search pattern for matching filenames of html files</param>
		/// <param name="encoderPath">path for copying index template downto outDir directories</param>
		/// <param name="idir">Input directory</param>
		/// <param name="existingExtension">html file extension</param>
		/// <param name="odir">Output directory</param>
		/// <param name="xmlDir">xml file directory</param>
		private void GenIndex(ref string[] htmlDirs, ref ArrayList dirs, string directory, string searchExtension, string encoderPath, string idir, string existingExtension, string odir, string xmlDir)
		{
			string pureFileName;
			string fileName;
			string idirtmp;
			htmlDirs = Directory.GetDirectories(directory);
			string dirName = null;
			string episodeName = null;
			AppendTextBox(DateTime.Now+": Building index.html files...");
			foreach(string dir in htmlDirs)
			{
				if(File.Exists(dir+"\\"+"index.html"))
					File.Delete(dir+"\\"+"index.html");
				GetFiles(ref dirs, dir, "*"+searchExtension, 0);
				if(dirs.Count != 0)
				{
					File.Copy(encoderPath+"TVIndexS.txt", dir+"\\"+"index.html");
					foreach(string subdir in dirs)
					{
						pureFileName = subdir.Remove((subdir.Length-existingExtension.Length), existingExtension.Length);
						// fileName keeps the leading separator, so it can be joined directly to
						// xmlDir. "L:\Show\Show-Ep-1.html" gives "\Show-Ep-1".
						fileName = pureFileName.Remove(0,pureFileName.LastIndexOf(Path.DirectorySeparatorChar));
						// idirtmp is the folder that holds the page, so each link goes into that
						// folder's own index.html.
						idirtmp = subdir.Remove(subdir.LastIndexOf(Path.DirectorySeparatorChar),(subdir.Length-subdir.LastIndexOf(Path.DirectorySeparatorChar)));
						if(File.Exists(xmlDir+fileName+".mpg.xml"))
						{
							GetXmlData(ref dirName, ref episodeName, xmlDir, fileName);
						}
						else
						{
							// From "\Show-Ep-1" the title is "Show". The episode is the text
							// between the first and second dash: "Show-Ep-1", cut after the first
							// dash, gives "Ep-1", then "Ep".
							dirName = fileName.Remove(0,1);
							dirName = dirName.Remove(dirName.IndexOf(@"-"), dirName.Length-dirName.IndexOf(@"-"));
							episodeName = fileName.Remove(0, 1);
							episodeName = episodeName.Remove(0, episodeName.IndexOf(@"-")+1);
							episodeName = episodeName.Remove(episodeName.IndexOf(@"-"), episodeName.Length-episodeName.IndexOf(@"-"));
						}
						using(StreamWriter indexfile = File.AppendText(idirtmp+"\\"+"index.html"))
						{
							// The link is relative to the index, for example "Show-Ep-1.html".
							indexfile.WriteLine("<a href=\""+fileName.Remove(0,1)+".html\">"+dirName+" - "+episodeName+"</a><br>");
						} // end using StreamWriter
					} // end foreach subdir in dirs
					using(StreamWriter indexfile = File.AppendText(dir+"\\"+"index.html"))
					{
						indexfile.WriteLine("</body>");
						indexfile.WriteLine("</html>");
					} // end using StreamWriter
				} // end if dirs.Count
				dirs.Clear();
			} // end foreach dir in htmlDirs
		}
		/// <summary>
		/// Creates the high level index html file that contains links
		/// to show/episode index files
		/// </summary>
		/// <param name="htmlDirs">string array to pass GetDirectories into</param>
		/// <param name="dirs">arraylist to pass GetFiles into</param>
		/// <param name="odir">Output directory</param>
		/// <param name="encoderPath">path for copying index template downto outDir directories</param>
		/// <param name="xmlDir">xml file directory</param>
		private void genShowsIndex(ref string[] htmlDirs, ref ArrayList dirs, string odir, string encoderPath, string xmlDir)
		{
			string pureFileName;
			string fileName;
			string searchExtension;
			string existingExtension;
			string dirtmp;
			string episodeName = null;
			string dirName = null;
			// File.Delete does nothing when the file is missing, so a first build works.
			File.Delete(odir + @"\" + "shows_index.html");
			File.Copy(encoderPath+"indexS.txt", odir+"\\shows_index.html");
			searchExtension = "-?.html";
			existingExtension = ".html";
			AppendTextBox(DateTime.Now+": Now creating new shows_index.html file...");
			foreach(string dir in htmlDirs)
			{
				// This gives the folder name relative to the output folder: "D:\Out\TheShows" with
				// odir "D:\Out" gives "TheShows", which is used both as the link path and as the
				// link text.
				dirtmp = dir.Remove(0, odir.Length+1);
				// Folders ending in "_vti_cnf", and folders without an index page, get no entry.
				if(File.Exists(dir + "\\" + "index.html") && !dirtmp.EndsWith("_vti_cnf"))
				{
					using(StreamWriter indexfile = File.AppendText(odir+"\\"+"shows_index.html"))
					{
						indexfile.WriteLine("<a href=\""+dirtmp+"/index.html\">"+dirtmp+" - Show Listings</a><br>");
						GetFiles(ref dirs, dir, "*"+searchExtension, 0);
						foreach(string subdir in dirs)
						{
							pureFileName = subdir.Remove((subdir.Length-existingExtension.Length), existingExtension.Length);
							fileName = pureFileName.Remove(0,pureFileName.LastIndexOf(Path.DirectorySeparatorChar));
							// dirtmp now holds the folder of the episode page, so pages inside a
							// "_vti_cnf" folder are skipped.
							dirtmp = pureFileName.Remove((pureFileName.Length-fileName.Length), fileName.Length);
							if(!dirtmp.EndsWith("_vti_cnf"))
							{
								if(File.Exists(xmlDir+fileName+".mpg.xml"))
								{
									GetXmlData(ref dirName, ref episodeName, xmlDir, fileName);
									indexfile.WriteLine("<i>"+dirName+" - "+episodeName+"</i><br>");
								} // end if File.Exists
								else
								{
									dirName = fileName.Remove(0,1);
									dirName = dirName.Remove(dirName.IndexOf(@"-"), dirName.Length-dirName.IndexOf(@"-"));
									episodeName = fileName.Remove(0, 1);
									episodeName = episodeName.Remove(0, episodeName.IndexOf(@"-")+1);
									episodeName = episodeName.Remove(episodeName.IndexOf(@"-"), episodeName.Length-episodeName.IndexOf(@"-"));
									indexfile.WriteLine("<i>"+dirName+" - "+episodeName+"</i><br>");
								} // end else
							} // end if !dirtmp endsWith
						}
						dirs.Clear();
					} // end using StreamWriter
				} // end if File.Exists
			} // end foreach dir in htmlDirs
			using(StreamWriter indexfile = File.AppendText(odir+"\\"+"shows_index.html"))
			{
				indexfile.WriteLine("</body>");
				indexfile.WriteLine("</html>");
			} // end using StreamWriter
		}
		/// <summary>
		/// Close on Finish applies only to single passes, so it is disabled while interval mode is
		/// ticked; the enabled state is saved as endCloseEnable.
		/// </summary>
		private void useTimer_CheckedChanged(object sender, System.EventArgs e)
		{
			if(useTimer.Checked)
			{
				endClose.Enabled = false;
			} // end if useTimer gets checked, disable endClose checkbox
			else
			{
				endClose.Enabled = true;
			} // end else don't disable endClose
		}
		/// <summary>
		/// Sets this process's priority class from the radios; normally exactly one radio is
		/// ticked, so one branch applies.
		/// </summary>
		private void setPriority()
		{
			Process myProc = Process.GetCurrentProcess();
			if(rbtn_LowPriority.Checked)
			{
				myProc.PriorityClass = ProcessPriorityClass.BelowNormal;
			} // end if rbtn_LowPriority
			if(rbtn_HighPriority.Checked)
			{
				myProc.PriorityClass = ProcessPriorityClass.High;
			} // end if rbtn_HighPriority
			if(rbtn_NormPriority.Checked)
			{
				myProc.PriorityClass = ProcessPriorityClass.Normal;
			} // end if rbtn_NormPriority
		}

		/// <summary>
		/// For each trigger file under directory, the base name is taken and checked against the
		/// log. If it is not logged, the recording is optionally trimmed and then encoded from
		/// idir. In web and trigger modes the trigger of an already logged name is deleted.
		/// </summary>
		public void processFiles(string searchExtension, string log, ref bool alreadyProcessed, string idir, string existingExtension, ref bool filesProcessed, string directory)
		{
			string loggedName;
			ArrayList FileNames = new ArrayList();
			string encoderPath = null, videoredoPath = null;
			GetProgramDirs(ref encoderPath, ref videoredoPath);
			GetFiles(ref FileNames, directory, "*"+searchExtension, 0);
			string PureFileName;
			string strFilePath;
			string strvrp;
			string logtmp;
			foreach(string subdir in FileNames)
			{

				// Example: "D:\Jobs\Show-Ep-1.mpg.xml" with searchExtension ".mpg.xml" and
				// directory "D:\Jobs" gives "Show-Ep-1".
				PureFileName = subdir.Remove((subdir.Length-searchExtension.Length), searchExtension.Length);
				PureFileName = PureFileName.Remove(0, (directory.Length+1));
				AppendTextBox(DateTime.Now+": processing "+subdir);
				SetTrayText("SE - processing " + PureFileName);
				// The log is wmelog.txt in the log folder, one encoded name per line; an empty
				// file is created when it is missing.
				logtmp = log+@"\"+"wmelog.txt";
				if(!File.Exists(logtmp))
				{
					File.Create(logtmp).Close();
				}
				try
				{
					using (StreamReader sr = new StreamReader(logtmp))
					{
						// alreadyProcessed comes in by reference and is shared by every call in a
						// run. Once a match sets it, the scan stops, and it is cleared again only at
						// the "File Doesn't Exist!" branch.
						while((loggedName = sr.ReadLine()) != null && !alreadyProcessed)
						{
							if(loggedName == PureFileName+".wmv")
							{
								alreadyProcessed = true;
								AppendTextBox(DateTime.Now+": file all ready processed.");
								if(useWeb.Checked || compressionTrigger.Checked)
								{
									File.Delete(directory+"\\"+PureFileName+searchExtension);
								}
							} // end if == filename
						} // end while loop
					} // end using StreamReader
				} // end try
				catch (Exception exn)
			    {
					// A failure while reading the log is written to the text box, and the file is
					// then handled as not yet encoded unless an earlier line matched.
					AppendTextBox(Convert.ToString(exn));
				}
				// Trimming runs the VideoReDo script at videoredoPath with the project file and a
				// "-Trimmed.mpg" target. The trimmed file is used only if it exists afterwards;
				// otherwise the untrimmed .mpg is encoded.
				if(videoReDo.Checked && !alreadyProcessed)
				{
					//It's trimmin time!
					strvrp = "//nologo \""+videoredoPath+"\"";
					// The arguments are //nologo, the script path, the project "idir\name.VPrj"
					// and the target "idir\name-Trimmed.mpg", each quoted.
					strvrp = strvrp + " " + "\"" + idir +@"\" + PureFileName +".VPrj" + "\"";
					strvrp = strvrp + " " + "\""+ idir +@"\"+PureFileName+"-Trimmed.mpg" +"\"";
					// An existing trimmed file is reused rather than trimmed again.
					if(!File.Exists(idir+@"\"+PureFileName+"-Trimmed.mpg"))
						Trim(strvrp);
					if(File.Exists(idir+@"\"+PureFileName+"-Trimmed.mpg"))
					{
						strFilePath = idir+@"\"+PureFileName+"-Trimmed.mpg";
						// The empty "-Trimmed.txt" marker is one of the leftovers that fileCleanup
						// deletes once the output exists.
						File.Create(idir+@"\" + PureFileName+"-Trimmed.txt").Close();
					}
					else
					{
						strFilePath = idir+@"\"+PureFileName+".mpg";
						AppendTextBox(DateTime.Now+": Trim failed on "+PureFileName+".mpg");
					}
				}
				else
				{
					strFilePath = idir+@"\"+PureFileName+".mpg";
				}
				// The output is written next to the recording in the input folder; GenHtml later
				// finds it there and moves it.
				string strWMVOFilePath = idir+@"\"+PureFileName+".wmv";
				// Encoding needs idir\name.mpg to exist and the name to be unlogged.
				if(File.Exists(idir+@"\"+PureFileName+existingExtension) && !alreadyProcessed)
				{
					// filesProcessed takes this encode's result, so RunProgram's decision rests on
					// the latest encode.
					filesProcessed = EncodeWmv(strFilePath, strWMVOFilePath, encoderPath,logtmp, PureFileName);
				}
				else
				{
					alreadyProcessed = false;
					AppendTextBox("File Doesn't Exist!");
				}
			} // end foreach filename in FileNames
			FileNames.Clear();
		}
		/// <summary>
		/// Deletes each file under inDir that matches "*" + searchExtension when its base name
		/// matches an output found anywhere under odir. For example "D:\In\Show-Ep-1-Trimmed.txt"
		/// with "-Trimmed.txt" gives "Show-Ep-1".
		/// </summary>
		private void fileCleanup(string searchExtension, string inDir, string odir, string outputExtension)
		{
			ArrayList filesInDir = new ArrayList();
			ArrayList filesInOut = new ArrayList();
			GetFiles(ref filesInDir, inDir, "*"+searchExtension, 0);
			// The output tree is searched only when there is something that could be deleted.
			if(filesInDir.Count != 0)	//we only need to do all this if there were files to delete
				GetFiles(ref filesInOut, odir, @"*."+outputExtension, 0);
			string filePath;
			bool alreadyExists;
			int pos;
			foreach(string filename in filesInDir)
			{
				alreadyExists = false;
				filePath = filename.Remove((filename.Length-searchExtension.Length), searchExtension.Length);
				filePath = filePath.Remove(0, (inDir.Length+1));
				foreach(string file in filesInOut)
				{
					// The output file's name is taken after its last separator, with its extension
					// removed. It is compared case-insensitively over filePath's length, so an
					// output name that starts with filePath counts as a match.
					pos = String.Compare(filePath,0,
						file.Remove(file.Length-(outputExtension.Length+1), outputExtension.Length+1), file.LastIndexOf(Path.DirectorySeparatorChar)+1, filePath.Length, true);
					// A return of zero means the names matched over filePath's length.
					if(pos == 0)
						alreadyExists = true;
				}
				if(alreadyExists)
				{
					File.Delete(filename);
				}
			}
			filesInDir.Clear();
		}
		private void timerStopStart(bool state)
		{
			// false stops the timer's ticks; RunProgram and the Stop button call it with false.
			timer1.Enabled = state;
		}

		/// <summary>
		/// Adds output files from a chosen folder to the web pages. It runs GenHtml on that folder,
		/// then rebuilds both kinds of index. All of this runs on the window's thread, so the
		/// window does not respond until it finishes.
		/// </summary>
		private void btn_addWmv_Click(object sender, System.EventArgs e)
		{
			string monthBegin = System.DateTime.Now.ToString("MM");
			string dayBegin = System.DateTime.Now.ToString("dd");
			string yearBegin = System.DateTime.Now.ToString("yyyy");
			string todayDate = monthBegin+dayBegin+yearBegin;
			ArrayList FileNames = new ArrayList();
			string dir;
			string idir = null;
			string odir = null;
			string jobs = null;
			string log = null;
			string outputExtension = null;
			string odir2 = null;
			string encoderPath = null;
			string trash = null;
			string xmlDir;
			string searchExtension;
			string existingExtension;
			string outDir;
			string[] htmlDirs = null;
			// trash takes values this method does not use; the trimming script path and, below,
			// the input folders all land in it.
			GetProgramDirs(ref encoderPath, ref trash);
			if(this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				dir = folderBrowserDialog1.SelectedPath;
				AppendTextBox("Now adding wmv files to webpage...");
				GetFileDirs(ref idir, ref odir, ref jobs, ref log, ref outputExtension, ref odir2, ref trash, ref trash);
				searchExtension = "-?."+outputExtension;
				existingExtension = "."+outputExtension;
				//inDir is outputDir of wmv files
				xmlDir = odir + "\\xmlfiles";
				if(!Directory.Exists(xmlDir))
				{
					Directory.CreateDirectory(xmlDir);
				}
				// The chosen folder is both the folder searched and the source that outputs are
				// moved from.
				GenHtml(ref FileNames, dir, searchExtension, existingExtension, dir, odir, xmlDir, todayDate, odir2, encoderPath);
				searchExtension = "-?.html";
				existingExtension = ".html";
				outDir = odir + Path.DirectorySeparatorChar;
				GenIndex(ref htmlDirs, ref FileNames, outDir, searchExtension, encoderPath, dir, existingExtension, odir, xmlDir);
				genShowsIndex(ref htmlDirs, ref FileNames, odir, encoderPath, xmlDir);
				AppendTextBox("Done adding wmv files found in " + dir);
			}
		}

		/// <summary>
		/// Web triggers work only with job triggers: unticking job triggers also unticks and
		/// disables Allow Web Triggers.
		/// </summary>
		private void compressionTrigger_CheckedChanged(object sender, System.EventArgs e)
		{
			if(compressionTrigger.Checked)
			{
				useWeb.Enabled = true;
			}
			else
			{
				useWeb.Checked = false;
				useWeb.Enabled = false;
			}
		}
	} // end class MainForm
} // end namespace WME
