using System;
using System.IO;

namespace WME.Tests
{
    /// <summary>
    /// Temporary input, output, log and job folders, with the settings that Setup would save for
    /// them: the encoder and trimming scripts are the stand-ins in stubs/.
    /// </summary>
    sealed class Folders : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "wme-" + Guid.NewGuid().ToString("N"));
        public readonly string In, Out, Log, Jobs;

        public Folders()
        {
            In = Make("in");
            Out = Make("out");
            Log = Make("log");
            Jobs = Make("jobs");
            Ui.ResetSettings();
            Ui.Save("inDir", In, "inDir2", "", "inDir3", "", "outDir", Out, "outDir2", "", "logDir", Log, "jobDir", Jobs,
                "outExt", "wmv", "EncoderDir", Path.Combine(Stubs, "encoder", "wmcmd.vbs"),
                "VideoReDoDir", Path.Combine(Stubs, "vp.vbs"), "firstRun", "False");
        }

        public static string Stubs
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "stubs");
            }
        }

        public string Make(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        /// <summary>Lays down a recording and, beside it, each trigger file named.</summary>
        public void Record(string folder, string name, params string[] triggers)
        {
            File.WriteAllText(Path.Combine(folder, name + ".mpg"), "recording " + name);
            foreach (string trigger in triggers)
                File.WriteAllText(Path.Combine(folder, name + trigger), "");
        }

        public string Output(params string[] parts)
        {
            return File.ReadAllText(Path.Combine(Out, Path.Combine(parts)));
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
