using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

// The program keeps its settings in static fields and reads files relative to the
// working folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinSIG.Tests
{
    /// <summary>A fresh temporary folder for one test, with small file helpers.</summary>
    public sealed class TestFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "winsig-" + Guid.NewGuid().ToString("N"));

        public TestFolder() { Directory.CreateDirectory(Path); }

        public string Write(string name, string text)
        {
            string file = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>A settings file with the given contents inside &lt;sysinfo_settings&gt;.</summary>
        public string Settings(string appSettings, string sysinfo, string name = "settings.xml")
        {
            return Write(name, "<winsig><appsettings>" + appSettings + "</appsettings><sysinfo_settings>" + sysinfo + "</sysinfo_settings></winsig>");
        }

        public static string Gunzip(string file)
        {
            using (var gz = new GZipStream(File.OpenRead(file), CompressionMode.Decompress))
            using (var reader = new StreamReader(gz, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}
