/*
 * Runs the program's entry point as a command line, with /S naming a settings file and /o an
 * output path. It then unpacks the gzip-compressed result and checks it section by section. The
 * settings disable tab 1 and give the other tabs cases that fail (a missing registry key, a
 * missing log and a refused command), so the errors section can be checked too.
 */
using System.Diagnostics;
using System.IO;
using WinSIG.HelperClasses;
using Xunit;

namespace WinSIG.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void SettingsAndOutputArgumentsWriteTheSectionsAndEveryErrorToTheTgz()
        {
            using (var dir = new TestFolder())
            {
                dir.Write("app.log", "alpha\nbeta\nError: a<b\nx<y\n");
                dir.Write("files/notes.txt", "n");
                dir.Write("files/other.log", "o");
                string settings = dir.Settings("",
                    "<displayTab1 enabled=\"false\"><processor enabled=\"true\"/></displayTab1>" +
                    "<displayTab2 enabled=\"true\"><getprocesslist enabled=\"true\"/></displayTab2>" +
                    "<displayTab3 enabled=\"true\"><key node=\"HKLM\\SOFTWARE\\WinSigNoSuchKey\" value=\"x\"/></displayTab3>" +
                    "<displayTab4 enabled=\"true\"><file filepath=\"" + dir.Path + "/app.log\" maxsize=\"15\"/>" +
                    "<file filepath=\"" + dir.Path + "/missing.log\" maxsize=\"0\"/></displayTab4>" +
                    "<displayTab5 enabled=\"true\"><runcmd bin=\"msiexec\"/><enumfile path=\"" + dir.Path + "/files\" file=\"*.txt\"/></displayTab5>");
                string output = Path.Combine(dir.Path, "out");

                // The string array is the single argument passed to Main, and the program writes
                // the output path with .tgz appended.
                typeof(WinSigShared).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/S:" + settings, "/o:" + output } });

                string saved = TestFolder.Gunzip(output + ".tgz");
                int tab1 = saved.IndexOf("<displayTab1>"), tab2 = saved.IndexOf("<displayTab2>"), tab3 = saved.IndexOf("<displayTab3>");
                int tab5 = saved.IndexOf("<displayTab5>"), tab4 = saved.IndexOf("<displayTab4>"), errors = saved.IndexOf("<errors>");
                // Sections are saved in the order 1, 2, 3, 5, 4, then errors, and tab 1 starts the
                // text. On failure the whole saved text is the message.
                Assert.True(tab1 == 0 && tab1 < tab2 && tab2 < tab3 && tab3 < tab5 && tab5 < tab4 && tab4 < errors, saved);
                // 13 is the length of <displayTab1>, so this is what lies between that tag and the
                // next section, which is nothing because tab 1 is disabled.
                Assert.Equal("", saved.Substring(tab1 + 13, tab2 - tab1 - 13).Trim());
                Assert.Contains("<td>" + Process.GetCurrentProcess().ProcessName + "</td>", saved.Substring(tab2, tab3 - tab2));
                string misc = saved.Substring(tab5, tab4 - tab5);
                Assert.Contains("notes.txt", misc);
                Assert.DoesNotContain("other.log", misc);
                string logs = saved.Substring(tab4, errors - tab4);
                // maxsize 15 keeps the last 15 of the log's 26 bytes, which start exactly at
                // Error: a<b, so no line is cut. That Error line goes to the errors section, and
                // only x<y, HTML-escaped, stays under the file header.
                Assert.Contains("<pre>\nFile: " + dir.Path + "/app.log\nx&lt;y\n", logs);
                Assert.DoesNotContain("beta", logs);
                string errorPart = saved.Substring(errors);
                Assert.Contains("returnRegistryInformation", errorPart);
                Assert.Contains("Filepath given does not exist.", errorPart);
                Assert.Contains("(msiexec) is not permitted for use.", errorPart);
                Assert.Contains("\nError: a&lt;b\n", errorPart);
            }
        }
    }
}
