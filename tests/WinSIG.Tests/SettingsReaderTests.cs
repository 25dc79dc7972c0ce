/*
 * Feeds small settings documents to settingsXMLReader and pins down how it parses them. Malformed
 * children and misplaced tabs must throw, and the message must carry the line and position. For
 * valid tabs the tests check entry order, how "enabled" is read, the defaults, and
 * environment-variable expansion for each query kind. Self-closing tabs and app-settings blocks
 * must end their block without hanging the reader. Every file is written into a TestFolder that is
 * disposed when the test ends.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WinSIG.HelperClasses;
using Xunit;

namespace WinSIG.Tests
{
    public class SettingsReaderTests
    {
        /// <summary>
        /// The parse must finish inside the using block because the folder, and the file in it, is
        /// disposed on return. Only the array of parsed results leaves this method.
        /// </summary>
        private static settingsXMLReader.QuerySettings[] Read(string sysinfo)
        {
            using (var dir = new TestFolder())
            {
                return settingsXMLReader.getSettingsFromFile(dir.Settings("", sysinfo));
            }
        }

        [Theory]
        [InlineData("<wmi query=\"a\" values=\"b\" extra=\"c\"/>", "WMI Query found with an incorrect attribute count")]
        [InlineData("<runcmd/>", "Command query found with an incorrect attribute count")]
        [InlineData("<file filepath=\"a.log\"/>", "Log File query found with an incorrect attribute count")]
        [InlineData("<enumfile path=\"a\"/>", "File enumeration query found with an incorrect attribute count")]
        [InlineData("<key node=\"HKLM\"/>", "Registry query found with an incorrect attribute count")]
        [InlineData("<bogus/>", "Setting found is not being parsed by this application. (bogus)")]
        public void AWrongChildElementStopsTheLoadWithItsLine(string child, string message)
        {
            var e = Assert.Throws<Exception>(() => Read("<displayTab1 enabled=\"true\">\n" + child + "</displayTab1>"));
            Assert.StartsWith("Line: 2; Position: 2; Error: ", e.Message);
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void TabsOutsideTheContainerAndMissingFilesAreRejected()
        {
            using (var dir = new TestFolder())
            {
                // The second tab comes after </sysinfo_settings> has closed, so it lies outside
                // the container and must be rejected.
                string file = dir.Write("outside.xml", "<winsig><sysinfo_settings></sysinfo_settings><displayTab1 enabled=\"true\"></displayTab1></winsig>");
                Assert.Contains("Settings found outside of the <sysinfo_settings> container!", Assert.Throws<Exception>(() => settingsXMLReader.getSettingsFromFile(file)).Message);
                // A missing file must surface as a plain Exception from both readers, not as a
                // more specific I/O exception type.
                Assert.Throws<Exception>(() => settingsXMLReader.getSettingsFromFile(dir.Path + "/none.xml"));
                Assert.Throws<Exception>(() => settingsXMLReader.getApplicationSettingsFromFile(dir.Path + "/none.xml"));
            }
        }

        [Fact]
        public void EnabledTabsReadTheirEntriesAndDisabledTabsReadNone()
        {
            // The variable is set for the whole process, so it stays set after this test ends.
            Environment.SetEnvironmentVariable("WINSIG_TEST_DIR", "/var/tmp");
            var settings = Read(
                "<displayTab1 enabled=\"true\"><title>t</title><processor enabled=\"true\"/><memory enabled=\"true\" extra=\"x\"/>" +
                "<wmi query=\"SELECT * FROM A\"/><wmi query=\"SELECT * FROM B\" values=\"Name , Size\"/></displayTab1>" +
                "<displayTab5 enabled=\"true\"><runcmd bin=\"%WINSIG_TEST_DIR%/x\"/><runcmd bin=\"echo\" arguments=\"%WINSIG_TEST_DIR%\"/>" +
                "<file filepath=\"%WINSIG_TEST_DIR%/a.log\" maxsize=\"10\"/><enumfile path=\"%WINSIG_TEST_DIR%\" file=\"*\"/>" +
                "<key node=\"HKLM\\%WINSIG_TEST_DIR%\" value=\"v\"/></displayTab5>" +
                "<displayTab2 enabled=\"false\"><getprocesslist enabled=\"true\"/></displayTab2>" +
                "<displayTab3 enabled=\"yes\"></displayTab3>");

            // Results follow the order of the tabs in the document, not their numbers. Disabled
            // tabs still get an entry.
            Assert.Equal(new[] { "displayTab1", "displayTab5", "displayTab2", "displayTab3" }, settings.Select(s => s.settingName));
            var tab1 = settings[0];
            // The memory element carries an extra attribute. Instead of failing the load, it comes
            // back as not enabled.
            Assert.Equal(new[] { "processor:True", "memory:False" }, tab1.coreOptions.Select(o => o.coreOption + ":" + o.enabled));
            // A wmi element with no values attribute defaults to the single value "all". Listed
            // values are split on commas and trimmed, so "Name , Size" becomes Name and Size.
            Assert.Equal(new[] { "all" }, tab1.wmiQueriesToRun[0].returnValues);
            Assert.Equal(new[] { "Name", "Size" }, tab1.wmiQueriesToRun[1].returnValues);
            // A tab with no runcmd children leaves the array null, not empty.
            Assert.Null(tab1.cmdToRun);
            var tab5 = settings[1];
            // %WINSIG_TEST_DIR% is expanded in the command binary and arguments, the log file path
            // and the enumeration path. A missing arguments attribute stays null, and maxsize is
            // read as the integer 10.
            Assert.Equal("/var/tmp/x", tab5.cmdToRun[0].cmdToRun);
            Assert.Null(tab5.cmdToRun[0].arguments);
            Assert.Equal("/var/tmp", tab5.cmdToRun[1].arguments);
            Assert.Equal("/var/tmp/a.log", tab5.logFilesToGather[0].filePath);
            Assert.Equal(10, tab5.logFilesToGather[0].returnAmt);
            Assert.Equal("/var/tmp", tab5.fileEnumSettings[0].path);
            // The registry node is kept exactly as written, with no variable expansion.
            Assert.Equal("HKLM\\%WINSIG_TEST_DIR%", tab5.registryEntriesToGather[0].keyNode);
            // Both enabled="false" and enabled="yes" come out disabled, and neither tab reads its
            // children.
            foreach (var disabled in settings.Skip(2))
            {
                Assert.False(disabled.enabled);
                Assert.Null(disabled.coreOptions);
            }
        }

        [Fact]
        public async Task SelfClosingTabsAndAppSettingsEndTheirBlock()
        {
            using (var dir = new TestFolder())
            {
                string file = dir.Write("settings.xml", "<winsig><appsettings/><sysinfo_settings><displayTab1 enabled=\"true\"/>" +
                    "<displayTab2 enabled=\"true\"><memory enabled=\"true\"/></displayTab2><displayTab3 enabled=\"true\"/></sysinfo_settings></winsig>");
                // Both loads run on a worker task limited to ten seconds, so a reader that loops
                // on self-closing elements fails the test instead of hanging the run.
                var load = Task.Run(() => new object[] { settingsXMLReader.getApplicationSettingsFromFile(file), settingsXMLReader.getSettingsFromFile(file) });
                Assert.Same(load, await Task.WhenAny(load, Task.Delay(10000)));
                var settings = (settingsXMLReader.QuerySettings[])(await load)[1];
                // A self-closing tab yields no options, whether the array is null or empty. The
                // memory option belongs to displayTab2 alone and does not leak into displayTab3.
                Assert.Equal(new[] { "displayTab1:True:0", "displayTab2:True:1", "displayTab3:True:0" },
                    settings.Select(s => s.settingName + ":" + s.enabled + ":" + (s.coreOptions == null ? 0 : s.coreOptions.Length)));
                // A self-closing <appsettings/> yields an empty array.
                Assert.Empty((settingsXMLReader.AppSettings[])(await load)[0]);
            }
        }

        [Fact]
        public void AppSettingsGiveTitlesOnlyToEnabledTabs()
        {
            using (var dir = new TestFolder())
            {
                string file = dir.Settings("<tab1 enabled=\"true\" title=\"One\"/><tab2 enabled=\"True\" title=\"Two\"/><errorTab enabled=\"true\" title=\"Oops\"/><other/>", "");
                var tabs = settingsXMLReader.getApplicationSettingsFromFile(file).Where(a => a.tab != null).ToArray();
                // enabled="True" with a capital letter reads as false, and the title is left empty
                // for a disabled tab. errorTab is accepted alongside the numbered tabs. Entries
                // without a tab are filtered out at the line above.
                Assert.Equal(new[] { "tab1:True:One", "tab2:False:", "errorTab:True:Oops" }, tabs.Select(a => a.tab + ":" + a.enabled + ":" + a.title));
            }
        }
    }
}
