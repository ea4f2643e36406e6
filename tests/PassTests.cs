/*
 * Drives MainForm end to end. Each test builds a folder tree with Folders, saves settings through
 * Ui, runs a pass with RunProgram or the Start button, and then checks the files, pages, indexes
 * and log the pass left behind. Recordings are named Show-Episode-N, and the asserts show how such
 * a name is filed: Alpha-Pilot-1 lands in Out\Alpha, its page is Alpha-Pilot-1.html, and its link
 * text is "Alpha - Pilot". RunProgram finishes before the asserts after it, while Start runs the
 * pass on the form's passThread, which tests read to wait on it or end it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WME.Tests
{
    /// <summary>
    /// Jobs 4, 5 and 6: a pass of Start, its run modes, and Tools > Add WMV(s) to Webpage, with the
    /// stand-ins of stubs/ as the script host, the encoder and the trimming tool.
    /// </summary>
    public class PassTests
    {
        static CheckBox Option(Form form, string name)
        {
            return Ui.Get<CheckBox>(form, name);
        }

        /// <summary>
        /// Reads MainForm's private passThread by reflection; if that field is renamed, GetField
        /// returns null and every caller ends in a NullReferenceException rather than a clear
        /// failure.
        /// </summary>
        static Thread Pass(Form form)
        {
            return (Thread)typeof(MainForm).GetField("passThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        [Fact]
        public void APassFilesEachShowWithItsPagesAndIndexes()
        {
            using (Folders folders = new Folders())
            {
                // The second input folder is saved as a setting, but the pass reads it only
                // because use2ndInDir is ticked below.
                string in2 = folders.Make("in2");
                Ui.Save("inDir2", in2);
                folders.Record(folders.In, "Alpha-Pilot-1", ".Vprj");
                folders.Record(in2, "Beta-Finale-2", ".Vprj");
                // A trigger with no recording beside it: the pass reports File Doesn't Exist! for
                // it and neither files nor logs it, so Gamma is absent from the log checked at the
                // end.
                File.WriteAllText(Path.Combine(folders.In, "Gamma-Lost-3.Vprj"), "");
                // Longer than the tray icon's text can hold.
                folders.Record(folders.In, "TheLongestShowNameOnTheAir-AnEpisodeWithAVeryLongTitle-4", ".Vprj");
                using (MainForm form = Ui.Start())
                {
                    Option(form, "use2ndInDir").Checked = true;
                    form.RunProgram();
                    Assert.Contains("File Doesn't Exist!", Ui.Shown(form));
                }
                Assert.Equal("recording Alpha-Pilot-1", folders.Output("Alpha", "Alpha-Pilot-1.wmv"));
                Assert.Equal("recording Beta-Finale-2", folders.Output("Beta", "Beta-Finale-2.wmv"));
                Assert.Contains("value=\"Alpha-Pilot-1.wmv\"", folders.Output("Alpha", "Alpha-Pilot-1.html"));
                Assert.EndsWith("</html>", folders.Output("Beta", "Beta-Finale-2.html").TrimEnd());
                Assert.Contains("<a href=\"Alpha-Pilot-1.html\">Alpha - Pilot</a>", folders.Output("Alpha", "index.html"));
                Assert.Contains("<a href=\"Beta-Finale-2.html\">Beta - Finale</a>", folders.Output("Beta", "index.html"));
                // Each show's index lists only its own episodes.
                Assert.DoesNotContain("Beta", folders.Output("Alpha", "index.html"));
                string shows = folders.Output("shows_index.html");
                Assert.Contains("<a href=\"Alpha/index.html\">Alpha - Show Listings</a>", shows);
                Assert.Contains("<a href=\"Beta/index.html\">Beta - Show Listings</a>", shows);
                // The shows index also lists each episode, in italics, under its show's link.
                Assert.Contains("<i>Beta - Finale</i>", shows);
                // The long name is filed by the same rule: the part before the first hyphen names
                // the folder.
                Assert.True(File.Exists(Path.Combine(folders.Out, "TheLongestShowNameOnTheAir", "TheLongestShowNameOnTheAir-AnEpisodeWithAVeryLongTitle-4.wmv")));
                // wmelog.txt holds one file name per encoded recording; sorting keeps the check
                // independent of the order in which the folders were scanned.
                Assert.Equal(new[] { "Alpha-Pilot-1.wmv", "Beta-Finale-2.wmv", "TheLongestShowNameOnTheAir-AnEpisodeWithAVeryLongTitle-4.wmv" },
                    File.ReadAllLines(Path.Combine(folders.Log, "wmelog.txt")).OrderBy(line => line));
            }
        }

        [Fact]
        public void ALoggedRecordingIsNotEncodedAgain()
        {
            using (Folders folders = new Folders())
            {
                folders.Record(folders.In, "Alpha-Pilot-1", ".Vprj");
                using (MainForm form = Ui.Start())
                {
                    form.RunProgram();
                    // The second pass finds the name in wmelog.txt and skips the recording with
                    // the message checked next.
                    form.RunProgram();
                    Assert.Contains("file all ready processed.", Ui.Shown(form));
                }
                // No encoded file is left in the input folder and the log still holds one line, so
                // the second pass encoded nothing.
                Assert.False(File.Exists(Path.Combine(folders.In, "Alpha-Pilot-1.wmv")));
                Assert.Single(File.ReadAllLines(Path.Combine(folders.Log, "wmelog.txt")));
            }
        }

        [Fact]
        public void JobFilesTriggerWithTheirTitleAndEpisodeAndAreCleanedUp()
        {
            using (Folders folders = new Folders())
            {
                // The recorder writes the metadata beside the recording, and a copy into the job folder.
                string airing = "<?xml version=\"1.0\"?><Airing><Title>Alpha's Show</Title><Episode>The Pilot</Episode></Airing>";
                folders.Record(folders.In, "Alpha-Pilot-1");
                File.WriteAllText(Path.Combine(folders.In, "Alpha-Pilot-1.mpg.xml"), airing);
                File.WriteAllText(Path.Combine(folders.Jobs, "Alpha-Pilot-1.mpg.xml"), airing);
                folders.Record(folders.In, "Beta-Finale-2");
                // An empty job file still triggers; with no Title or Episode the show comes from
                // the file name, so Beta is filed under Beta, as checked below.
                File.WriteAllText(Path.Combine(folders.Jobs, "Beta-Finale-2.mpg.xml"), "");
                using (MainForm form = Ui.Start())
                {
                    Option(form, "compressionTrigger").Checked = true;
                    form.RunProgram();
                }
                // Title and Episode replace the parts of the file name: the folder is AlphasShow,
                // without the apostrophe and space, while the page and links keep "Alpha's Show -
                // The Pilot".
                Assert.Contains("name=\"Alpha's Show - The Pilot\"", folders.Output("AlphasShow", "Alpha-Pilot-1.html"));
                Assert.Contains(">Alpha's Show - The Pilot</a>", folders.Output("AlphasShow", "index.html"));
                Assert.Contains("<i>Alpha's Show - The Pilot</i>", folders.Output("shows_index.html"));
                Assert.True(File.Exists(Path.Combine(folders.Out, "Beta", "Beta-Finale-2.wmv")));
                // Both job files are removed once their recordings are filed.
                Assert.Empty(Directory.GetFiles(folders.Jobs));
            }
        }

        [Fact]
        public void WebTriggersAreEncodedAndCleanedUp()
        {
            using (Folders folders = new Folders())
            {
                folders.Record(folders.In, "Alpha-Pilot-1", ".mpg.wse");
                using (MainForm form = Ui.Start())
                {
                    // Web triggers take effect only with the job file trigger, so both options are
                    // ticked.
                    Option(form, "compressionTrigger").Checked = true;
                    Option(form, "useWeb").Checked = true;
                    form.RunProgram();
                }
                Assert.True(File.Exists(Path.Combine(folders.Out, "Alpha", "Alpha-Pilot-1.wmv")));
                // The .mpg.wse trigger is removed after the recording is filed.
                Assert.False(File.Exists(Path.Combine(folders.In, "Alpha-Pilot-1.mpg.wse")));
            }
        }

        [Fact]
        public void VideoReDoTrimsWhereThereIsAProjectAndCleansUp()
        {
            using (Folders folders = new Folders())
            {
                // Alpha has a .Vprj project and Beta has none; both have job files, so both
                // trigger.
                folders.Record(folders.In, "Alpha-Pilot-1", ".Vprj");
                folders.Record(folders.In, "Beta-Finale-2");
                File.WriteAllText(Path.Combine(folders.Jobs, "Alpha-Pilot-1.mpg.xml"), "");
                File.WriteAllText(Path.Combine(folders.Jobs, "Beta-Finale-2.mpg.xml"), "");
                using (MainForm form = Ui.Start())
                {
                    Option(form, "compressionTrigger").Checked = true;
                    Option(form, "videoReDo").Checked = true;
                    form.RunProgram();
                    // Without a project the trim is reported as failed, yet both recordings are
                    // still filed, as checked below.
                    Assert.Contains("Trim failed on Beta-Finale-2.mpg", Ui.Shown(form));
                    Assert.DoesNotContain("Trim failed on Alpha", Ui.Shown(form));
                }
                Assert.True(File.Exists(Path.Combine(folders.Out, "Alpha", "Alpha-Pilot-1.wmv")));
                Assert.True(File.Exists(Path.Combine(folders.Out, "Beta", "Beta-Finale-2.wmv")));
                // No file named *-Trimmed.* is left in the input folder after the pass.
                Assert.Empty(Directory.GetFiles(folders.In, "*-Trimmed.*"));
            }
        }

        [Fact]
        public void FilingOptionsAndAnInvalidInputFolder()
        {
            using (Folders folders = new Folders())
            {
                string out2 = folders.Make("out2");
                // Ui.Save takes name and value pairs; inDir3 here names a folder that doesn't
                // exist.
                Ui.Save("outDir2", out2, "inDir3", Path.Combine(folders.Root, "missing"));
                folders.Record(folders.In, "Alpha-Pilot-1", ".Vprj");
                using (MainForm form = Ui.Start())
                {
                    // With Sort by Show off, files go into a folder named for the date.
                    Option(form, "sortShow").Checked = false;
                    Option(form, "use2ndOut").Checked = true;
                    Option(form, "use3rdInDir").Checked = true;
                    form.RunProgram();
                    Assert.Contains("Invalid input directory - input dir 3", Ui.Shown(form));
                    // The pass unticks the 3rd input folder option once it finds the folder
                    // invalid.
                    Assert.False(Option(form, "use3rdInDir").Checked);
                }
                // The date folder name is a two-digit month, a two-digit day and a four-digit
                // year, with no separators.
                string date = DateTime.Now.ToString("MMddyyyy");
                Assert.True(File.Exists(Path.Combine(folders.Out, date, "Alpha-Pilot-1.wmv")));
                Assert.Contains("Alpha - Pilot", folders.Output(date, "index.html"));
                // The copy in the 2nd output folder sits at its top level, with no show or date
                // folder.
                Assert.True(File.Exists(Path.Combine(out2, "Alpha-Pilot-1.wmv")));
            }
        }

        [Fact]
        public void AnInvalidInputFolderWithWebTriggersStillFilesThePass()
        {
            using (Folders folders = new Folders())
            {
                // Both extra input folders name a folder that doesn't exist.
                Ui.Save("inDir2", Path.Combine(folders.Root, "missing"), "inDir3", Path.Combine(folders.Root, "missing"));
                folders.Record(folders.In, "Scrubs-Day-1", ".mpg.wse");
                using (MainForm form = Ui.Start())
                {
                    Option(form, "compressionTrigger").Checked = true;
                    Option(form, "useWeb").Checked = true;
                    Option(form, "use2ndInDir").Checked = true;
                    Option(form, "use3rdInDir").Checked = true;
                    form.RunProgram();
                    // The message names input dir 2, yet the 3rd folder's option is unticked too,
                    // and the web-triggered recording is still filed below.
                    Assert.Contains("Invalid input directory - input dir 2", Ui.Shown(form));
                    Assert.False(Option(form, "use3rdInDir").Checked);
                }
                Assert.True(File.Exists(Path.Combine(folders.Out, "Scrubs", "Scrubs-Day-1.wmv")));
                Assert.Contains("Scrubs - Day</a>", folders.Output("Scrubs", "index.html"));
                Assert.Contains("<a href=\"Scrubs/index.html\">", folders.Output("shows_index.html"));
            }
        }

        [Fact]
        public void WithoutAProfileNothingIsEncoded()
        {
            using (Folders folders = new Folders())
            {
                // An encoder folder holding only the copy of wmcmd.vbs from Folders.Stubs, without
                // tvshows.prx, the profile Quick Help places beside it.
                string encoder = folders.Make("encoder");
                File.Copy(Path.Combine(Folders.Stubs, "encoder", "wmcmd.vbs"), Path.Combine(encoder, "wmcmd.vbs"));
                Ui.Save("EncoderDir", Path.Combine(encoder, "wmcmd.vbs"));
                folders.Record(folders.In, "Alpha-Pilot-1", ".Vprj");
                using (MainForm form = Ui.Start())
                {
                    form.RunProgram();
                    Assert.Contains("cannot encode!", Ui.Shown(form));
                    Assert.Contains("No files processed.", Ui.Shown(form));
                }
                // The output folder gets no show folder; xmlfiles is its only subfolder.
                Assert.Equal(new[] { Path.Combine(folders.Out, "xmlfiles") }, Directory.GetDirectories(folders.Out));
                Assert.Empty(Directory.GetFiles(folders.In, "*.wmv"));
            }
        }

        [Fact]
        public void AddWmvsToWebpageFilesTheChosenFolder()
        {
            using (Folders folders = new Folders())
            {
                string chosen = folders.Make("finished");
                File.WriteAllText(Path.Combine(chosen, "Alpha-Pilot-1.wmv"), "video");
                using (MainForm form = Ui.Start())
                {
                    // The answer to the folder prompt is set before the menu command that opens
                    // the prompt.
                    Ui.AnswerFolder(form, chosen);
                    Ui.Menu(form, "Tools", "Add WMV(s) to Webpage");
                    Assert.Contains("Done adding wmv files found in " + chosen, Ui.Shown(form));
                }
                // The file keeps its content, "video", when it is filed into its show folder.
                Assert.Equal("video", folders.Output("Alpha", "Alpha-Pilot-1.wmv"));
                Assert.Contains("Alpha-Pilot-1.wmv", folders.Output("Alpha", "Alpha-Pilot-1.html"));
                Assert.Contains("Alpha - Pilot</a>", folders.Output("Alpha", "index.html"));
                Assert.Contains("<a href=\"Alpha/index.html\">", folders.Output("shows_index.html"));
            }
        }

        [Fact]
        public void AutoRunStartsAPassWhenTheWindowOpens()
        {
            using (Folders folders = new Folders())
            {
                Ui.Save("autoStart", "True");
                folders.Record(folders.In, "Alpha-Pilot-1", ".Vprj");
                // Built with new and shown with Show, not through Ui.Start, so the Shown handler
                // is attached before the window first appears.
                using (MainForm form = new MainForm())
                {
                    // Start pressed while the pass runs starts no second pass on the same files.
                    form.Shown += (sender, e) => Ui.Get<Button>(form, "btnStart").PerformClick();
                    form.Show();
                    // Auto Run starts its pass when the window opens, and its message opens the
                    // box.
                    Assert.StartsWith("Running in Auto Run mode...", Ui.Shown(form));
                    // Waiting for both Done! and the end of the thread makes sure the count below
                    // sees the whole pass.
                    Ui.WaitFor(() => Ui.Shown(form).Contains("Done!") && !Pass(form).IsAlive);
                    // One "processing" means the recording was handled once, despite the click
                    // during the pass.
                    Assert.Single(Regex.Matches(Ui.Shown(form), "processing"));
                }
                Assert.True(File.Exists(Path.Combine(folders.Out, "Alpha", "Alpha-Pilot-1.wmv")));
            }
        }

        [Fact]
        public void AutoRunAtIntervalsLoopsUntilStop()
        {
            using (Folders folders = new Folders())
            {
                Ui.Save("autoStart", "True", "useTimer", "True");
                using (MainForm form = Ui.Start())
                {
                    Button start = Ui.Get<Button>(form, "btnStart");
                    // With autoStart and useTimer saved, Start reads Stop as soon as the window
                    // opens.
                    Assert.Equal("Stop", start.Text);
                    Ui.WaitFor(() => Ui.Shown(form).Contains("Loop completed...waiting 5 minutes"));
                    // After Stop the thread is aborted, since the loop would otherwise sit out its
                    // five-minute wait, and Join makes sure no pass is running when the form and
                    // folders are disposed.
                    start.PerformClick();
                    Pass(form).Abort();
                    Pass(form).Join();
                }
            }
        }

        [Fact]
        public void CloseOnFinishClosesTheWindowAfterAPass()
        {
            using (Folders folders = new Folders())
            {
                Ui.Save("endClose", "True", "endCloseEnable", "True");
                // Enough lines that the box scrolls while the pass writes to it from its thread.
                foreach (string name in new[] { "Alpha-Pilot-1", "Beta-Finale-2", "Gamma-Return-3", "Delta-Dawn-4", "Eps-Last-5", "Zeta-End-6" })
                    folders.Record(folders.In, name, ".Vprj");
                MainForm form = new MainForm();
                form.Shown += (sender, e) => Ui.Get<Button>(form, "btnStart").PerformClick();
                // A Windows Forms timer ticks on the window's own loop: if the pass has not closed
                // the window within 60000 ms, it disposes the form, which ends Application.Run,
                // and the flag fails the test.
                System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer();
                guard.Interval = 60000;
                bool guarded = false;
                guard.Tick += (sender, e) => { guarded = true; form.Dispose(); };
                guard.Start();
                // As Main runs it: the window's loop ends when the pass closes the window.
                Application.Run(form);
                guard.Dispose();
                Assert.False(guarded);
                // shows_index.html exists, so the pass finished its pages before it closed the
                // window.
                Assert.True(File.Exists(Path.Combine(folders.Out, "shows_index.html")));
            }
        }

        [Fact]
        public void RunAtIntervalsLoopsUntilStop()
        {
            using (Folders folders = new Folders())
            using (MainForm form = Ui.Start())
            {
                folders.Record(folders.In, "Alpha-Pilot-1", ".Vprj");
                // The pass unticks the invalid 3rd input folder from its own thread.
                Ui.Save("inDir3", Path.Combine(folders.Root, "missing"));
                Option(form, "use3rdInDir").Checked = true;
                Button start = Ui.Get<Button>(form, "btnStart");
                Option(form, "useTimer").Checked = true;
                // With Run at Intervals ticked, Start begins the loop and turns into Stop.
                start.PerformClick();
                Assert.Equal("Stop", start.Text);
                Ui.WaitFor(() => Ui.Shown(form).Contains("Loop completed...waiting 5 minutes"));
                Assert.True(File.Exists(Path.Combine(folders.Out, "Alpha", "Alpha-Pilot-1.wmv")));
                // Stop ends the loop during its wait: the button reads Start again and the box
                // ends with the pass's Done! line.
                start.PerformClick();
                Assert.Equal("Start", start.Text);
                Assert.EndsWith(": Done!", Ui.Shown(form).TrimEnd());
                Assert.False(Option(form, "use3rdInDir").Checked);
                // Start again while that loop waits out its five minutes: it goes on, and no second one starts.
                start.PerformClick();
                Assert.Equal("Stop", start.Text);
                // WaitFor gives up after its limit of 3 and throws TimeoutException, which here
                // proves that only one Loop completed line was written.
                Assert.Throws<TimeoutException>(() => Ui.WaitFor(() => Regex.Matches(Ui.Shown(form), "Loop completed").Count > 1, 3));
                start.PerformClick();
                // Aborted and joined as in the Auto Run test, so no pass outlives the form.
                Pass(form).Abort();
                Pass(form).Join();
            }
        }
    }
}
