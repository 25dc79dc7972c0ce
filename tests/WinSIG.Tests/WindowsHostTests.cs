/*
 * Runs the WMI, service and command gatherers against XML instance files instead of a live host,
 * and checks the lines and HTML rows they produce. Each test writes its own repository file and
 * points WMI_REPOSITORY at it. Dispose clears the variable and deletes the folder. The tests use
 * the same parse, error-split and HTML chain as the pages, so the expectations cover both the
 * values gathered and how they are rendered.
 */
using System;
using System.Linq;
using WinSIG.HelperClasses;
using Xunit;

namespace WinSIG.Tests
{
    /// <summary>WMI, services and commands as the CLI and the GUI gather them, over a repository that each test writes.</summary>
    public class WindowsHostTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own folder,
        /// which Dispose removes.
        /// </summary>
        private readonly TestFolder dir = new TestFolder();

        private void Repository(string instances)
        {
            // The gatherers read instances from the file this variable names. A type attribute
            // gives a property its value type, and <v> children make an array.
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", dir.Write("repository.xml", "<repository>" + instances + "</repository>"));
        }

        public void Dispose()
        {
            // Clearing the variable stops later tests from reading a deleted repository file.
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
            dir.Dispose();
        }

        private static string Row(string name, string value)
        {
            // Builds the ini row markup that iniToHtmlTable emits, the same form checked in
            // SharedFunctionTests.
            return "<tr><td width = 45%><b>" + name + "</b></td><td>" + value + "</td></tr>";
        }

        [Fact]
        public void CoreOptionsPutEachCheckOnThePage()
        {
            Repository(
                "<Win32_OperatingSystem><Version>10.0</Version><TotalVisibleMemorySize type='UInt64'>8589934592</TotalVisibleMemorySize></Win32_OperatingSystem>" +
                "<Win32_Processor><Name>CPU A</Name><MaxClockSpeed type='UInt32'>3000</MaxClockSpeed></Win32_Processor>" +
                "<Win32_LogicalDisk><Name>C:</Name><DriveType type='UInt32'>3</DriveType><MediaType type='UInt32'>12</MediaType><Size type='UInt64'>1073741824</Size></Win32_LogicalDisk>" +
                "<Win32_LogicalDisk><Name>E:</Name><DriveType type='UInt32'>5</DriveType><MediaType type='UInt32'>11</MediaType></Win32_LogicalDisk>" +
                "<Win32_NetworkAdapterConfiguration><Caption>On</Caption><IPEnabled type='Boolean'>true</IPEnabled><IPAddress type='String[]'><v>192.0.2.7</v><v>fe80::1</v></IPAddress></Win32_NetworkAdapterConfiguration>" +
                "<Win32_NetworkAdapterConfiguration><Caption>Off</Caption><IPEnabled type='Boolean'>false</IPEnabled></Win32_NetworkAdapterConfiguration>");
            var options = new[] { "processor", "network", "memory", "fixeddisk", "osinfo" }
                .Select(o => new settingsXMLReader.SettingOptions { coreOption = o, enabled = true }).ToArray();
            string[] errors = null;

            string page = WinSigShared.convStringToHTML(WinSigShared.parseForErrors(WinSigShared.parseCoreOptions(options), ref errors));

            Assert.Contains(Row("MaxClockSpeed", "3000"), page);
            // Array values are numbered from 1 under the property name. The adapter whose
            // IPEnabled is false is left out entirely.
            Assert.Contains(Row("IPAddress1", "192.0.2.7") + Row("IPAddress2", "fe80::1"), page);
            Assert.DoesNotContain("Off", page);
            // 8589934592 = 8 × 1024³, so it shows as 8 gb. The disk Size 1073741824 = 1024³ shows
            // as 1 gb.
            Assert.Contains(Row("TotalVisibleMemorySize", "8 gb"), page);
            Assert.Contains(Row("Size", "1 gb"), page);
            // Drive E: has DriveType 5 and is dropped, while C: with DriveType 3 is kept.
            Assert.DoesNotContain("E:", page);
            Assert.Contains("<b>Operating System Information</b>", page);
            Assert.Contains(Row("Version", "10.0"), page);
            // A property missing from the instance is shown as "Value Not Found" instead of being
            // omitted.
            Assert.Contains(Row("DNSDomain", "Value Not Found"), page);
        }

        [Fact]
        public void WmiQueriesGiveTheAskedValuesOrAllOfThem()
        {
            // The query names WIN32_THING in capitals and still matches, so class names are
            // compared without regard to case.
            Repository("<Win32_Thing><Name>one</Name><Codes type='UInt16[]'><v>1</v></Codes><Empty/></Win32_Thing>" +
                "<Win32_Thing><Name>two</Name><Codes type='UInt16[]'><v>2</v></Codes><Empty/></Win32_Thing>");
            string[] errors = null;
            string[] lines = WinSigShared.parseForErrors(WinSigShared.parseWmiQueries(new[] {
                new settingsXMLReader.WmiQueries { queryCommand = "select Name, Empty from WIN32_THING", returnValues = new[] { "Name", "Empty", "Codes" } },
                new settingsXMLReader.WmiQueries { queryCommand = "SELECT * FROM Win32_Thing", returnValues = new[] { "all" } },
                new settingsXMLReader.WmiQueries { queryCommand = "SELECT * FROM Win32_Thing WHERE Name = 'three'", returnValues = new[] { "Name" } } }), ref errors);

            // All queries share one ini block, and each starts with its query line. An element
            // with no content reports "Property does not exist". The UInt16[] array gives "Value
            // Not Found" when asked for by name and is silently skipped under "all". A query with
            // no matches writes a notice line instead.
            Assert.Equal(new[] { "<parseini>",
                "WMI Query: select Name, Empty from WIN32_THING", "Name=one", "Empty=Property does not exist", "Codes=Value Not Found",
                "Name=two", "Empty=Property does not exist", "Codes=Value Not Found",
                "WMI Query: SELECT * FROM Win32_Thing", "Name=one", "Empty=Property does not exist", "Name=two", "Empty=Property does not exist",
                "WMI Query: SELECT * FROM Win32_Thing WHERE Name = 'three'", "The WMI query executed returned 0 results. Please check the query and try again.",
                "</parseini>" }, lines);
            Assert.All(errors, e => Assert.Contains("Value (Codes) returned an array of type (System.UInt16[]) that was not parsed properly.", e));
            // One error is logged per instance for Codes, and only from the first query.
            Assert.Equal(2, errors.Length);
        }

        [Fact]
        public void ServicesAreListedWithCommasKeptInTheirCell()
        {
            Repository("<Win32_Service><Name>Spooler</Name><DisplayName>Print Spooler</DisplayName><Description>Spools jobs, and prints</Description>" +
                "<StartMode>Auto</StartMode><State>Start Pending</State></Win32_Service>");

            string table = WinSigShared.csvToHtmlTable(Computer.getInstalledServices());

            // The comma in the description stays in one cell, and "Start Pending" loses its space.
            // Every cell after the first starts with a space.
            Assert.Contains("<tr><td>Print Spooler</td><td> Spooler</td><td> Spools jobs, and prints</td><td> Auto</td><td> StartPending</td></tr>", table);
        }

        [Fact]
        public void CommandsRunDirectlyWithTheirArgumentsUnlessBlocked()
        {
            string[] errors = null;
            string[] lines = WinSigShared.parseForErrors(WinSigShared.parseCmdQueries(new[] {
                new settingsXMLReader.CmdQueries { cmdToRun = "echo", arguments = "hello;there" },
                new settingsXMLReader.CmdQueries { cmdToRun = "MsiExec", arguments = null },
                new settingsXMLReader.CmdQueries { cmdToRun = "echo", arguments = "x & cmd" } }), ref errors);

            // Each command is echoed as the command, a space and its arguments, followed by its
            // output. The semicolon reaches echo as plain text. Blocked commands are still echoed
            // but never run, and MsiExec with null arguments shows a trailing space.
            Assert.Equal(new[] { "<parsepre>", "echo hello;there", "hello;there\n", "MsiExec ", "echo x & cmd", "</parsepre>" }, lines);
            // Blocking a binary or an argument string records an error line in order, one per
            // blocked command.
            Assert.Contains("The process you wish to launch (MsiExec) is not permitted for use.", errors[0]);
            Assert.Contains("The process arguments you wish to use (x & cmd) are not permitted.", errors[1]);
        }
    }
}
