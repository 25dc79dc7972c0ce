/*
 * Checks WinSigShared's text helpers one by one with exact expected strings: block markers turned
 * into HTML, ini and csv lines turned into tables, byte counts turned into units, error lines
 * split off, and environment variables expanded.
 */
using System;
using WinSIG.HelperClasses;
using Xunit;

namespace WinSIG.Tests
{
    public class SharedFunctionTests
    {
        /// <summary>
        /// The table opening and closing markup comes from WinSigShared itself, so these
        /// expectations follow any change to it.
        /// </summary>
        private static readonly string Open = WinSigShared.tableOpen, Close = WinSigShared.tableClose;

        [Fact]
        public void ConvStringToHtmlRendersEachBlockKindAndCopiesOtherLines()
        {
            string html = WinSigShared.convStringToHTML(new[] {
                "plain", "<parsepre>", "a", "b<c", "</parsepre>",
                "<parseini>", "k=v", "</parseini>",
                "<parsecsv>", "H1,H2", "</parsecsv>" });

            // Output lines are joined with "\n". Text inside <parsepre> is HTML-escaped, so b<c
            // becomes b&lt;c. An ini row gives its key cell a width of 45%.
            Assert.Equal("plain\n<pre>\na\nb&lt;c\n</pre>\n" +
                Open + "<tr><td width = 45%><b>k</b></td><td>v</td></tr>" + Close + "\n" +
                Open + "<tr><td><b>H1</b></td><td><b>H2</b></td></tr>", html);
        }

        [Fact]
        public void IniToHtmlTableSplitsPairsAndStartsTablesAtHeadings()
        {
            string html = WinSigShared.iniToHtmlTable(new[] { "WMI Query: SELECT * FROM X", "a=b=c", "d,e", "Heading" });

            // The first heading closes the initial empty table, which gives the leading
            // Open+Close. "a=b=c" keeps only a and b, and "d,e" splits on the comma like "=". A
            // line with neither separator becomes a bold heading that starts a new table.
            Assert.Equal(Open + Close + "<b>WMI Query: SELECT * FROM X</b>" + Open +
                "<tr><td width = 45%><b>a</b></td><td>b</td></tr>" +
                "<tr><td width = 45%><b>d</b></td><td>e</td></tr>" +
                Close + "<b>Heading</b>" + Open + Close, html);
        }

        [Fact]
        public void CsvToHtmlTableHeadsOnlyTheFirstTableAndRestoresEncodedCommas()
        {
            string html = WinSigShared.csvToHtmlTable(new[] { "Title", "A,B", "1,x%44y", "Between", "2,z" });

            // Only the first table after the title gets a bold header row. %44 in a cell is turned
            // back into a comma. A later comma-free line closes the table and opens a new one
            // without a header.
            Assert.Equal("<b>Title</b><br />" + Open + "<tr><td><b>A</b></td><td><b>B</b></td></tr><tr><td>1</td><td>x,y</td></tr>" +
                Close + "<b>Between</b><br />" + Open + "<tr><td>2</td><td>z</td></tr>", html);
        }

        [Fact]
        public void BytesToSizePicksTheLargestUnitUpToTerabytes()
        {
            Assert.Equal("0 bytes", WinSigShared.bytesToSize(0));
            Assert.Equal("1023 bytes", WinSigShared.bytesToSize(1023));
            // 1536 / 1024 = 1.5. ToString() is used so the expected string follows the current
            // culture's decimal separator.
            Assert.Equal((1.5).ToString() + " kb", WinSigShared.bytesToSize(1536));
            Assert.Equal("5 gb", WinSigShared.bytesToSize(5368709120L));
            // 2251799813685248 is 2048 × 1024⁴. No unit above tb exists, so the count stays at
            // 2048 tb.
            Assert.Equal("2048 tb", WinSigShared.bytesToSize(2251799813685248L));
        }

        [Fact]
        public void ParseForErrorsSeparatesErrorLinesAfterEarlierOnes()
        {
            string[] errors = null;
            // Lines containing "Error:" with that exact case move into errors. The ref array keeps
            // what earlier calls added, and later calls append to it.
            Assert.Equal(new[] { "ok" }, WinSigShared.parseForErrors(new[] { "ok", "x Error: one" }, ref errors));
            Assert.Equal(new[] { "error: not one" }, WinSigShared.parseForErrors(new[] { "error: not one", "Error: two" }, ref errors));
            Assert.Equal(new[] { "x Error: one", "Error: two" }, errors);
        }

        [Fact]
        public void GetEnvironmentVarExpandsOneDefinedVariable()
        {
            Environment.SetEnvironmentVariable("WINSIG_TEST_VAR", "/opt/v");
            Assert.Equal("/opt/v/x", WinSigShared.getEnvironmentVar("%WINSIG_TEST_VAR%/x"));
            Assert.Equal("plain", WinSigShared.getEnvironmentVar("plain"));
            // A lone % with no closing one is left untouched.
            Assert.Equal("100%", WinSigShared.getEnvironmentVar("100%"));
            Assert.Equal("%WINSIG_NOT_SET%/x", WinSigShared.getEnvironmentVar("%WINSIG_NOT_SET%/x"));
            // A string that references a variable twice comes back unchanged, so only a single
            // reference gets expanded.
            Assert.Equal("%WINSIG_TEST_VAR%/%WINSIG_TEST_VAR%", WinSigShared.getEnvironmentVar("%WINSIG_TEST_VAR%/%WINSIG_TEST_VAR%"));
        }
    }
}
