/*
 * Calls Computer's log-reading and file-listing helpers directly on files in a temporary folder.
 * It checks the lines they return, including the single error line each helper gives for bad
 * input.
 */
using System.IO;
using System.Linq;
using WinSIG.HelperClasses;
using Xunit;

namespace WinSIG.Tests
{
    public class FileGatheringTests
    {
        [Fact]
        public void LogFilesMustBeExistingTxtOrLogFilesWithoutRelativePathing()
        {
            using (var dir = new TestFolder())
            {
                dir.Write("a.dat", "x");
                Assert.Contains("Logfile given must end with .txt or .log.", Computer.getLogFileContents(dir.Path + "/a.dat").Single());
                // A .. step between backslashes is refused even though the name ends in .log.
                Assert.Contains("Logfile given contains invalid pathing.", Computer.getLogFileContents(dir.Path + "\\..\\a.log").Single());
                Assert.Contains("Filepath given does not exist.", Computer.getLogFileContents(dir.Path + "/none.txt").Single());
            }
        }

        [Fact]
        public void LogFilesAreReadWholeOrFromTheirLastBytes()
        {
            using (var dir = new TestFolder())
            {
                string log = dir.Write("a.log", "first\nsecond\nthird\n");
                Assert.Equal(new[] { "first", "second", "third" }, Computer.getLogFileContents(log, 0));
                Assert.Equal(new[] { "first", "second", "third" }, Computer.getLogFileContents(log, 100));
                // The file is 19 bytes long, and its last 10 start inside second at byte 9, so the
                // first line returned is the cut ond. A size of 0, or any size larger than the
                // file, reads the file whole.
                Assert.Equal(new[] { "ond", "third" }, Computer.getLogFileContents(log, 10));
            }
        }

        [Fact]
        public void FileEnumerationMatchesItsPatterns()
        {
            using (var dir = new TestFolder())
            {
                foreach (string name in new[] { "abc1.txt", "ABC2.log", "x.txt", "y.dat" })
                {
                    dir.Write(name, "data");
                }
                // Keeps only the File: lines as names without their folder, sorted ordinally so
                // that upper case comes first.
                System.Func<string, string[]> files = pattern => Computer.getFileInfo(dir.Path, pattern)
                    .Where(l => l.StartsWith("File: ")).Select(l => Path.GetFileName(l.Substring(6))).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();

                Assert.Equal(new[] { "ABC2.log", "abc1.txt", "x.txt", "y.dat" }, files("*"));
                Assert.Equal(new[] { "ABC2.log", "abc1.txt" }, files("abc*"));
                // Patterns ignore letter case, so abc* takes ABC2.log and *.TXT takes both .txt
                // files.
                Assert.Equal(new[] { "abc1.txt", "x.txt" }, files("*.TXT"));
                // The pattern must match the whole name, so y*t takes y.dat but not the names that
                // merely end in t.
                Assert.Equal(new[] { "y.dat" }, files("y*t"));
                // Size is the file's length in bytes, which is 4 for the text data.
                Assert.Equal(new[] { "File: " + Path.Combine(dir.Path, "x.txt"), "Size=4 bytes" },
                    Computer.getFileInfo(dir.Path, "x.txt").Where(l => l.StartsWith("File") || l.StartsWith("Size")));
                Assert.Contains("does not exist.", Computer.getFileInfo(dir.Path, "none.txt").Single());
            }
        }
    }
}
