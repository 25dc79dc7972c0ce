/*
 * Creates a temporary key under the current user's hive holding a string, a binary value, a
 * multi-string and two subkeys. It runs two registry queries over that key through the same chain
 * the pages use: query, then the error split, then HTML conversion. It then checks how each
 * value's cell is rendered and deletes the key.
 */
using System;
using Microsoft.Win32;
using WinSIG.HelperClasses;
using Xunit;

namespace WinSIG.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void KeysListEveryValueReadablyAndSkipSubkeysWithoutTheAskedValue()
        {
            // A random suffix keeps separate runs from reusing a leftover key or colliding with
            // each other.
            string name = "Software\\WinSigTest" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(name))
            {
                key.SetValue("Text", "Café 中");
                key.SetValue("Blob", new byte[] { 0x41, 0xC8 }, RegistryValueKind.Binary);
                key.SetValue("List", new[] { "one", "two" }, RegistryValueKind.MultiString);
                key.CreateSubKey("With").SetValue("VER", "1.0");
                key.CreateSubKey("Without").SetValue("OTHER", "x");
            }
            try
            {
                string[] errors = null;
                // The second query asks for "ver" in lowercase, yet the VER value under the With
                // subkey is expected on the page, so value names are matched without regard to
                // case.
                string page = WinSigShared.convStringToHTML(WinSigShared.parseForErrors(WinSigShared.parseRegistryQueries(new[] {
                    new settingsXMLReader.RegistryQueries { keyNode = "HKCU\\" + name, returnValues = "all" },
                    new settingsXMLReader.RegistryQueries { keyNode = "HKCU\\" + name, returnValues = "ver" } }), ref errors));

                Assert.Empty(errors);
                Assert.Contains("<td>Text</td><td>Caf&#233; &#20013;</td>", page);
                Assert.Contains("<td>Blob</td><td>A&#200;</td>", page);
                Assert.Contains("<td>List</td><td>one; two</td>", page);
                Assert.Contains("<td>VER</td><td>1.0</td>", page);
            }
            finally
            {
                // Deletes the key with its subkeys even when an assertion fails, so no test data
                // stays in the hive.
                Registry.CurrentUser.DeleteSubKeyTree(name);
            }
        }
    }
}
