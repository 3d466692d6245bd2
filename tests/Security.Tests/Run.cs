using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Security.Tests
{
    /// <summary>
    /// Starts a built program under mono as a user does, with Mono's registry and event log kept in
    /// a temporary folder of its own.
    /// </summary>
    class Run
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public int ExitCode;
        public string Output;

        public Run Start(string exe, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + ".exe\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "registry");
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Dir, "events");
            using (Process process = Process.Start(info))
            {
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                ExitCode = process.ExitCode;
            }
            return this;
        }

        /// <summary>The values.xml of a key under the registry folder, or null when the key is missing.</summary>
        public string Registry(string hive, string key)
        {
            string file = Path.Combine(Dir, "registry", hive, key.Replace('\\', '/').ToLower(), "values.xml");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        /// <summary>The entries written to an event log, one text each.</summary>
        public string[] Events(string log)
        {
            string folder = Path.Combine(Dir, "events", log);
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(File.ReadAllText).ToArray() : new string[0];
        }
    }
}
