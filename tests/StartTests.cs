/*
 * Checks MainForm's start-up rules, its Setup, Help and Exit commands, and the ties between its
 * options. Each test first resets or seeds the settings through Ui, opens the window with
 * Ui.Start, and finds controls by their control names to click or tick them. A modal dialog is
 * handled by registering a handler with Ui.WhenShown before the menu command that opens it. Saved
 * values are checked by reading them back through Ui.Setting or by opening a new window.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WME.Tests
{
    /// <summary>
    /// Jobs 1, 2, 3, 7, 8, 9 and 10: the main window, Setup, Save Settings, the Help menu, Exit
    /// and the option rules.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartIsBlockedUntilSetupHasBeenSaved()
        {
            // With the settings reset, Start and Auto Run stay disabled and the box asks for setup
            // until Setup is saved.
            Ui.ResetSettings();
            using (MainForm form = Ui.Start())
            {
                Assert.False(Ui.Get<Button>(form, "btnStart").Enabled);
                Assert.False(Ui.Get<CheckBox>(form, "autoRun").Enabled);
                Assert.Contains("Please setup your directories in the Setup menu", Ui.Shown(form));
                // Registered before the menu click that opens Setup; saving and then closing it
                // enables Start and Auto Run.
                Ui.WhenShown(f => f is Setup, setup =>
                {
                    Ui.Get<Button>(setup, "btn_SaveSettings").PerformClick();
                    Ui.Get<Button>(setup, "btn_Close").PerformClick();
                });
                Ui.Menu(form, "Setup");
                Assert.True(Ui.Get<Button>(form, "btnStart").Enabled);
                Assert.True(Ui.Get<CheckBox>(form, "autoRun").Enabled);
            }
        }

        [Fact]
        public void SetupLoadsDefaultsBrowsesAndSavesEveryField()
        {
            Ui.ResetSettings();
            string chosen = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wme-setup")).FullName;
            string defaults = null;
            using (MainForm form = Ui.Start())
            {
                Ui.WhenShown(f => f is Setup, setup =>
                {
                    // Reads eight fields in this order, joined by "|", so an empty field shows as
                    // "||", as inDir2 does in the expected defaults.
                    defaults = string.Join("|", new[] { "inDir", "inDir2", "outDir", "logDir", "jobDir", "outExt", "EncoderDir", "VideoReDoDir" }
                        .Select(name => Ui.Get<TextBox>(setup, name).Text));
                    Ui.AnswerFolder(setup, chosen);
                    // The browse button puts the chosen folder into outDir.
                    Ui.Get<Button>(setup, "btn_OutDir").PerformClick();
                    Ui.Get<TextBox>(setup, "outExt").Text = "asf";
                    Ui.Get<Button>(setup, "btn_SaveSettings").PerformClick();
                    Ui.Get<Button>(setup, "btn_Close").PerformClick();
                });
                Ui.Menu(form, "Setup");
                // After Close, no Setup window is left open.
                Assert.Empty(Application.OpenForms.OfType<Setup>());
            }
            Assert.Equal(@"R:\TV||L:|L:|R:\TV\jobs|wmv|C:\Program Files\Windows Media Components\Encoder\WMCmd.vbs|C:\Program Files\VideoReDo\vp.vbs", defaults);
            // Saving sets firstRun to False, and the saved outDir is the browsed folder.
            Assert.Equal("False", Ui.Setting("firstRun"));
            Assert.Equal(chosen, Ui.Setting("outDir"));
            // jobDir, never edited, is saved with its default.
            Assert.Equal(@"R:\TV\jobs", Ui.Setting("jobDir"));
            // A new Setup reads the saved values back; inDir3, never set, stays empty.
            using (Setup again = new Setup())
            {
                Assert.Equal(chosen, Ui.Get<TextBox>(again, "outDir").Text);
                Assert.Equal("asf", Ui.Get<TextBox>(again, "outExt").Text);
                Assert.Equal("", Ui.Get<TextBox>(again, "inDir3").Text);
            }
        }

        [Fact]
        public void SavedOptionsAndPriorityComeBackAtTheNextStart()
        {
            Ui.ResetSettings();
            // firstRun is seeded as False so that the window opens with Start enabled, without
            // going through Setup.
            Ui.Save("firstRun", "False");
            try
            {
                using (MainForm form = Ui.Start())
                {
                    Ui.Get<CheckBox>(form, "compressionTrigger").Checked = true;
                    Ui.Get<CheckBox>(form, "useWeb").Checked = true;
                    Ui.Get<CheckBox>(form, "sortShow").Checked = false;
                    Ui.Get<CheckBox>(form, "videoReDo").Checked = true;
                    Ui.Get<RadioButton>(form, "rbtn_LowPriority").Checked = true;
                    Ui.Get<Button>(form, "btnSaveSettings").PerformClick();
                    Assert.Contains("Settings Saved.", Ui.Shown(form));
                }
                using (MainForm form = Ui.Start())
                {
                    Assert.True(Ui.Get<CheckBox>(form, "compressionTrigger").Checked);
                    Assert.True(Ui.Get<CheckBox>(form, "useWeb").Checked);
                    Assert.False(Ui.Get<CheckBox>(form, "sortShow").Checked);
                    Assert.True(Ui.Get<CheckBox>(form, "videoReDo").Checked);
                    // useTimer, never ticked, comes back unticked.
                    Assert.False(Ui.Get<CheckBox>(form, "useTimer").Checked);
                    Assert.True(Ui.Get<RadioButton>(form, "rbtn_LowPriority").Checked);
                    Assert.False(Ui.Get<RadioButton>(form, "rbtn_NormPriority").Checked);
                    // The low priority setting applies to this very process, as BelowNormal.
                    Assert.Equal(ProcessPriorityClass.BelowNormal, Process.GetCurrentProcess().PriorityClass);
                }
            }
            finally
            {
                // Resets the priority so that the lowered class does not carry over into later
                // tests in the same process.
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;
            }
        }

        [Fact]
        public void HelpMenuOpensQuickHelpAndAbout()
        {
            Ui.ResetSettings();
            using (MainForm form = Ui.Start())
            {
                Ui.Menu(form, "Help", "Quick Help");
                // Ui.Open returns the open QuickHelp window.
                QuickHelp help = Ui.Open<QuickHelp>();
                string text = Ui.Get<TextBox>(help, "txt_Help").Text;
                Assert.True(Ui.Get<TextBox>(help, "txt_Help").ReadOnly);
                foreach (string topic in new[] { "Job Folder", ".Vprj", ".mpg.xml", ".mpg.wse", "Run at Intervals", "Sort by Show" })
                    Assert.Contains(topic, text);
                Ui.Get<Button>(help, "btn_Close").PerformClick();
                // Close disposes a form shown with Show, not with ShowDialog, so the window is
                // gone afterwards.
                Assert.True(help.IsDisposed);

                Ui.Menu(form, "Help", "About");
                About about = Ui.Open<About>();
                // About's version line matches the main window's title.
                Assert.Equal(form.Text, Ui.Get<Label>(about, "lbl_Version").Text);
                Assert.Contains("Windows Media", Ui.Get<Label>(about, "lbl_What").Text);
                Ui.Get<Button>(about, "btn_Close").PerformClick();
                Assert.True(about.IsDisposed);
            }
        }

        [Fact]
        public void MinimizingHidesTheWindowAndExitClosesIt()
        {
            Ui.ResetSettings();
            using (MainForm form = Ui.Start())
            {
                // Needs a window manager on the display: without one nothing is minimized.
                form.WindowState = FormWindowState.Minimized;
                Ui.WaitFor(() => !form.Visible);
            }
            // Left outside a using block, since Exit closes and disposes the window itself.
            MainForm other = Ui.Start();
            Ui.Get<Button>(other, "btn_Exit").PerformClick();
            Ui.WaitFor(() => other.IsDisposed);
        }

        [Fact]
        public void OptionRulesHold()
        {
            Ui.ResetSettings();
            using (MainForm form = Ui.Start())
            {
                CheckBox trigger = Ui.Get<CheckBox>(form, "compressionTrigger");
                CheckBox web = Ui.Get<CheckBox>(form, "useWeb");
                trigger.Checked = true;
                web.Checked = true;
                // Unticking the job file trigger also unticks and disables web triggers; ticking
                // it again enables them.
                trigger.Checked = false;
                Assert.False(web.Checked);
                Assert.False(web.Enabled);
                trigger.Checked = true;
                Assert.True(web.Enabled);

                CheckBox endClose = Ui.Get<CheckBox>(form, "endClose");
                // Run at Intervals disables Close on Finish until it is unticked.
                Ui.Get<CheckBox>(form, "useTimer").Checked = true;
                Assert.False(endClose.Enabled);
                Ui.Get<CheckBox>(form, "useTimer").Checked = false;
                Assert.True(endClose.Enabled);

                RadioButton low = Ui.Get<RadioButton>(form, "rbtn_LowPriority");
                RadioButton normal = Ui.Get<RadioButton>(form, "rbtn_NormPriority");
                RadioButton high = Ui.Get<RadioButton>(form, "rbtn_HighPriority");
                // The three priority buttons are exclusive: ticking one unticks the other two.
                high.Checked = true;
                Assert.False(low.Checked || normal.Checked);
                low.Checked = true;
                Assert.False(high.Checked || normal.Checked);
            }
        }
    }
}
