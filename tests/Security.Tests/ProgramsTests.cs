/*
 * Runs the CreateOverridePwd and EventLogHelper programs through Run and checks what they store in
 * the registry and write to the Application event log. CreateOverridePwd takes exactly one
 * argument; EventLogHelper takes a message and an optional numeric severity.
 */
using System.Linq;
using Xunit;

namespace Security.Tests
{
    public class CreateOverridePwdTests
    {
        const string Key = @"SOFTWARE\IxmeRix\AuthAnvilLogon";

        [Fact]
        public void StoresTheHashOfThePassword()
        {
            Run run = new Run().Start("CreateOverridePwd", "Passw0rd");

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("name=\"OverridePwd\"", run.Registry("LocalMachine", Key));
            // The stored value must equal this fixed string, so any change in how it is derived
            // from the password breaks the test.
            Assert.Contains(">34957e9ba3455a4a99d722b48693ac1123ba5dba<", run.Registry("LocalMachine", Key));
        }

        [Fact]
        public void WrongArgumentCountPrintsUsageAndWritesNothing()
        {
            // Zero and two arguments are both rejected; each case gets its own Run, so a key left
            // by one cannot hide a write by the other.
            foreach (string[] args in new[] { new string[0], new[] { "a", "b" } })
            {
                Run run = new Run().Start("CreateOverridePwd", args);

                Assert.Equal(1, run.ExitCode);
                Assert.StartsWith("Invalid args. Usage", run.Output);
                Assert.Null(run.Registry("LocalMachine", Key));
            }
        }
    }

    public class EventLogHelperTests
    {
        /// <summary>
        /// The argument is an index into the entry types, not the EventLogEntryType value itself:
        /// "0" gives Error, whose value is 1.
        /// </summary>
        [Theory]
        [InlineData("0", 1)]     // Error
        [InlineData("1", 16)]    // FailureAudit
        [InlineData("2", 4)]     // Information
        [InlineData("3", 8)]     // SuccessAudit
        [InlineData("4", 2)]     // Warning
        public void WritesTheMessageAtTheGivenSeverity(string severity, int entryType)
        {
            Run run = new Run().Start("EventLogHelper", "Setup done", severity);

            Assert.Equal(0, run.ExitCode);
            // Assert.Single both demands exactly one entry and returns it for the checks that
            // follow.
            string entry = Assert.Single(run.Events("Application"));
            Assert.Contains("InstanceID: 0\n", entry);
            Assert.Contains("EntryType: " + entryType + "\n", entry);
            Assert.Contains("Source: AuthAnvil Install\n", entry);
            Assert.EndsWith("Setup done", entry);
        }

        [Fact]
        public void OtherSeveritiesAreInformation()
        {
            // A missing severity, a number outside 0 to 4, and an extra third argument all fall
            // back to Information, type 4.
            foreach (string[] args in new[] { new[] { "m" }, new[] { "m", "7" }, new[] { "m", "0", "x" } })
            {
                Run run = new Run().Start("EventLogHelper", args);

                Assert.Equal(0, run.ExitCode);
                Assert.Contains("EntryType: 4\n", Assert.Single(run.Events("Application")));
            }
        }

        [Fact]
        public void NoMessageOrTextSeverityWritesNothing()
        {
            Run none = new Run().Start("EventLogHelper");
            Run text = new Run().Start("EventLogHelper", "m", "high");

            Assert.Equal(1, none.ExitCode);
            // A severity that is not a number only needs a nonzero exit, while a missing message
            // must exit exactly 1; neither run may leave an entry.
            Assert.NotEqual(0, text.ExitCode);
            Assert.Empty(none.Events("Application").Concat(text.Events("Application")));
        }
    }
}
