/*
 * Runs the built IxmeRixAuthAnvil program through Run, each test in its own temporary folder, and
 * checks its exit code, its standard output, the values.xml text of the registry keys it writes
 * and the event log entries it leaves. IxmeRixAuthAnvilTests cover registering, unregistering and
 * reading the uninstall password. DirectoryTests query the directory that DomainFixture loads from
 * domain.ldif before the first test of that class runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Security.Tests
{
    public class IxmeRixAuthAnvilTests
    {
        const string Exe = "IxmeRixAuthAnvil";
        const string NameSpace = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\{B3CFE561-D645-43ed-AD60-1BC50C011F4C}";
        const string Clsid = @"CLSID\{B3CFE561-D645-43ed-AD60-1BC50C011F4C}";

        [Fact]
        public void RegisterWritesTheControlPanelKeys()
        {
            Run run = new Run().Start(Exe, "register");

            Assert.Equal(0, run.ExitCode);
            // Run.Registry returns the raw values.xml text, so each check looks for an expected
            // value between the > and < of its element.
            Assert.Contains(">AuthAnvil Logon Config<", run.Registry("LocalMachine", NameSpace));
            Assert.Contains(">AuthAnvil.LogonConfig<", run.Registry("ClassesRoot", Clsid));
            Assert.Contains(@"\LogonConfig.exe<", run.Registry("ClassesRoot", Clsid + @"\DefaultIcon"));
            Assert.Contains(@"\LogonConfig.exe<", run.Registry("ClassesRoot", Clsid + @"\Shell\Open\Command"));
            Assert.Empty(run.Events("AuthAnvil"));
        }

        [Fact]
        public void RegisterLogsEachFailedStep()
        {
            Run run = new Run();
            // Putting a plain file where Run points Mono's registry folder makes every registry
            // write fail, so each register step should leave one Error entry, type 1.
            Directory.CreateDirectory(run.Dir);
            File.WriteAllText(Path.Combine(run.Dir, "registry"), "a file where the registry folder should be");

            run.Start(Exe, "register");

            Assert.Equal(1, run.ExitCode);
            string[] events = run.Events("AuthAnvil");
            Assert.Equal(4, events.Length);
            Assert.All(events, e => Assert.Contains("EntryType: 1\n", e));
        }

        [Fact]
        public void UnregisterDeletesTheNameSpaceKeyOnce()
        {
            // Start returns the same Run, so the calls chain and share one registry folder, while
            // ExitCode and Output hold only the last run's values.
            Run run = new Run().Start(Exe, "register").Start(Exe, "unregister");

            Assert.Equal(0, run.ExitCode);
            Assert.Null(run.Registry("LocalMachine", NameSpace));
            // The key is already gone after the first unregister, so running it again must exit 1.
            Assert.Equal(1, run.Start(Exe, "unregister").ExitCode);
        }

        [Fact]
        public void UninstallPwdPrintsTheValueInAnyCase()
        {
            Run run = new Run();
            // With no key stored, the program prints only a newline.
            Assert.Equal("\n", run.Start(Exe, "uninstallpwd").Output);

            // The folder path is made in lower case, which is how Run.Registry also looks keys up.
            string key = Path.Combine(run.Dir, "registry", "LocalMachine", "software", "ixmerix", "authanvillogon");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"upwd\" type=\"string\">s3cret</value></values>");

            Assert.Equal("s3cret\n", run.Start(Exe, "uninstallpwd").Output);
        }
    }

    /// <summary>Starts the domain controller's replacement with the small directory of domain.ldif.</summary>
    public class DomainFixture
    {
        public DomainFixture()
        {
            ProcessStartInfo info = new ProcessStartInfo("sh", "stubs/directory/start-slapd tests/Security.Tests/domain.ldif");
            info.UseShellExecute = false;
            // Five levels above the test binaries' folder is where both relative paths in the
            // arguments are resolved.
            info.WorkingDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                // A failed start fails the fixture, and with it every DirectoryTests case.
                Assert.Equal(0, process.ExitCode);
            }
        }
    }

    /// <summary>
    /// IClassFixture builds one DomainFixture before the first test here, so the server is started
    /// once for all three tests.
    /// </summary>
    public class DirectoryTests : IClassFixture<DomainFixture>
    {
        const string Exe = "IxmeRixAuthAnvil";

        [Fact]
        public void DomainsPrintsTheDomainName()
        {
            Assert.Equal("security\n", new Run().Start(Exe, "domains").Output);
        }

        [Fact]
        public void GroupsPrintsOnlySecurityGroupsWithAnAccountName()
        {
            Assert.Equal("SecurityAdmins\n", new Run().Start(Exe, "groups").Output);
        }

        [Fact]
        public void LocalGroupsPrintsEachGroupOfThisMachineAndNoUser()
        {
            // The expected output is the first colon-separated field of each /etc/group line, one
            // per line, in file order.
            string groups = string.Concat(File.ReadAllLines("/etc/group").Select(line => line.Split(':')[0] + "\n"));

            Assert.Equal(groups, new Run().Start(Exe, "localgroups").Output);
        }
    }
}
