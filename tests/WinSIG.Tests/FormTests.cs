/*
 * Drives the main window through its private fields, methods and menu handlers by reflection. Each
 * test gets its own temporary folder holding the settings and a log file. Open writes these files,
 * moves the working folder there and builds and shows the window, and Dispose undoes all of it
 * after each test. Pages are read back as each browser's DocumentText. File dialogs are answered
 * by a timer that AcceptNextDialog starts before the handler that opens them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WinSIG.HelperClasses;
using Xunit;

namespace WinSIG.Tests
{
    /// <summary>The main window as Program builds it, over MiscFiles/settings.xml in a working folder of the test's own.</summary>
    public class FormTests : IDisposable
    {
        /// <summary>
        /// Titles for the six tabs, all enabled, and a test disables one by replacing its
        /// enabled="true".
        /// </summary>
        private const string AllTabs = "<tab1 enabled=\"true\" title=\"Sys\"/><tab2 enabled=\"true\" title=\"Proc\"/><tab3 enabled=\"true\" title=\"Reg\"/>" +
            "<tab4 enabled=\"true\" title=\"Logs\"/><tab5 enabled=\"true\" title=\"Misc\"/><errorTab enabled=\"true\" title=\"Errors\"/>";
        private readonly TestFolder dir = new TestFolder();
        /// <summary>
        /// Taken when xUnit builds the test object, before Open moves the working folder, so that
        /// Dispose can put it back.
        /// </summary>
        private readonly string startFolder = Environment.CurrentDirectory;
        private Form form;

        private Form Open(string appSettings, string sysinfo = null)
        {
            // Error: x<y is the line the tests expect to find, HTML-escaped, on the error page.
            dir.Write("app.log", "first line\nsecond line\nError: x<y\n");
            dir.Settings(appSettings, sysinfo ??
                "<displayTab1 enabled=\"true\"><runcmd bin=\"echo\" arguments=\"sys-page\"/></displayTab1>" +
                "<displayTab2 enabled=\"true\"><getprocesslist enabled=\"true\"/></displayTab2>" +
                "<displayTab3 enabled=\"true\"><key node=\"HKLM\\SOFTWARE\\WinSigNoSuchKey\" value=\"x\"/></displayTab3>" +
                "<displayTab4 enabled=\"true\"><file filepath=\"" + dir.Path + "/app.log\" maxsize=\"0\"/><file filepath=\"" + dir.Path + "/gone.log\" maxsize=\"0\"/></displayTab4>" +
                "<displayTab5 enabled=\"true\"><enumfile path=\"" + dir.Path + "\" file=\"app.log\"/></displayTab5>",
                "MiscFiles/settings.xml");
            // Set after the files are written and before the window is built, so that
            // MiscFiles/settings.xml resolves inside the test's folder.
            Environment.CurrentDirectory = dir.Path;
            // The window's type is looked up by name in the assembly that holds WinSigShared and
            // built with its parameterless constructor.
            form = (Form)Activator.CreateInstance(typeof(WinSigShared).Assembly.GetType("WinSIG.SysInfoGather"));
            form.Show();
            return form;
        }

        public void Dispose()
        {
            if (form != null) form.Dispose();
            // The working folder belongs to the whole process, so it is restored before the folder
            // is deleted and before the next test runs.
            Environment.CurrentDirectory = startFolder;
            dir.Dispose();
        }

        private T Field<T>(string name)
        {
            // A name that matches no private instance field makes GetField return null, and the
            // test then fails with a NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private object Call(string method, params object[] args)
        {
            return form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private void Click(string menuHandler)
        {
            // Menu handlers take a sender and EventArgs, and the sender is passed as null.
            Call(menuHandler, null, EventArgs.Empty);
        }

        private string Page(string browser)
        {
            return Field<WebBrowser>(browser).DocumentText;
        }

        private static readonly string[] Pages = { "systemInformationBrowser", "procInformationBrowser", "regInfoBrowser", "cmdInfoBrowser", "logFileBrowser", "errorInfoBrowser" };

        /// <summary>Answers the next file dialog with OK, as a person who picks the file named in it would.</summary>
        private static void AcceptNextDialog()
        {
            // The timer ticks on the UI thread, and a modal dialog's own message loop keeps it
            // ticking while the handler waits. It must therefore be started before the click that
            // opens the dialog.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The newest open form with an accept button is taken as the dialog, and the timer
                // stops first so that one call answers only one dialog.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.AcceptButton != null);
                if (dialog != null)
                {
                    timer.Stop();
                    dialog.AcceptButton.PerformClick();
                }
            };
            timer.Start();
        }

        [Fact]
        public void EvaluateAllFillsEachPageAndCollectsEveryError()
        {
            Open(AllTabs);
            Click("evaluateAllToolStripMenuItem_Click");

            Assert.Contains("sys-page", Page("systemInformationBrowser"));
            Assert.Contains("<td><b>Process Name</b></td>", Page("procInformationBrowser"));
            Assert.Contains("<b>Node Requested: HKLM\\SOFTWARE\\WinSigNoSuchKey Values: x</b>", Page("regInfoBrowser"));
            Assert.Contains("File: " + Path.Combine(dir.Path, "app.log"), Page("cmdInfoBrowser"));
            Assert.Contains("first line\nsecond line", Page("logFileBrowser"));
            Assert.Contains("returnRegistryInformation", Page("errorInfoBrowser"));
            Assert.Contains("Filepath given does not exist.", Page("errorInfoBrowser"));
            Assert.Contains("Error: x&lt;y", Page("errorInfoBrowser"));
        }

        [Fact]
        public void OneEvaluateItemFillsOnlyItsPage()
        {
            Open(AllTabs);
            Click("evaluateLogFilesToolStripMenuItem_Click");

            Assert.Contains("second line", Page("logFileBrowser"));
            // The process page was never evaluated, so its browser still has no text.
            Assert.Equal("", Page("procInformationBrowser"));
            Assert.Equal("Evaluation of Logs complete.", Field<TextBox>("statusBar").Text);
        }

        [Fact]
        public void AppSettingsTitleTheTabsAndRemoveDisabledOnes()
        {
            Open(AllTabs.Replace("<tab2 enabled=\"true\"", "<tab2 enabled=\"false\""));
            var tabs = Field<TabControl>("appCenterAreaTabSheet");

            Assert.Equal(new[] { "Sys", "Reg", "Logs", "Misc", "Errors" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
            // Disabling tab2 also hides its Evaluate menu item, and evaluating all then leaves
            // that page empty.
            Assert.False(Field<ToolStripMenuItem>("evaluateProcessesToolStripMenuItem").Available);
            // Menu texts are built from each tab's title.
            Assert.Equal("Evaluate Reg...", Field<ToolStripMenuItem>("evaluateRegistryInfoToolStripMenuItem").Text);
            Click("evaluateAllToolStripMenuItem_Click");
            Assert.Equal("", Page("procInformationBrowser"));
        }

        [Fact]
        public void SettingsThatFailToLoadShowTheirErrorAndHideEvaluate()
        {
            Open(AllTabs, "<displayTab1 enabled=\"true\"><bogus/></displayTab1>");

            // An element the settings reader does not know stops loading: its name is reported on
            // the error page and the Evaluate menu is hidden.
            Assert.Contains("Setting found is not being parsed by this application. (bogus)", Page("errorInfoBrowser"));
            Assert.False(Field<ToolStripMenuItem>("evaluateToolStripMenuItem").Available);
            Assert.Equal("Error occurred while reading settings file!", Field<TextBox>("statusBar").Text);
        }

        [Fact]
        public void LoadSettingsReplacesTheTabsOrShowsWhyNot()
        {
            Open(AllTabs);
            // This file disables tab5, which the next assertion shows to be the cmdOutputTab page.
            string other = dir.Settings(AllTabs.Replace("<tab5 enabled=\"true\"", "<tab5 enabled=\"false\""), "<displayTab1 enabled=\"true\"></displayTab1>", "other.xml");
            Field<OpenFileDialog>("openSettingsFileDialog").FileName = other;
            AcceptNextDialog();
            Click("loadSettingsMenuItem_Click");

            Assert.DoesNotContain(Field<TabPage>("cmdOutputTab"), Field<TabControl>("appCenterAreaTabSheet").TabPages.Cast<TabPage>());
            Assert.Equal("New settings file loaded.", Field<TextBox>("statusBar").Text);

            // <oops> is never closed, so the file is no longer well-formed XML, and the error page
            // must name the element.
            dir.Write("other.xml", "<winsig><appsettings>" + AllTabs + "</appsettings><oops></winsig>");
            AcceptNextDialog();
            Click("loadSettingsMenuItem_Click");

            Assert.StartsWith("Error: ", Field<TextBox>("statusBar").Text);
            Assert.Contains("oops", Page("errorInfoBrowser"));
            Assert.False(Field<ToolStripMenuItem>("evaluateToolStripMenuItem").Available);
        }

        [Fact]
        public void SavedPagesOpenAgainAndClearScreensEmptiesThem()
        {
            Open(AllTabs);
            Click("evaluateAllToolStripMenuItem_Click");
            string[] before = Pages.Select(Page).ToArray();
            Assert.All(before, p => Assert.NotEqual("", p));
            string saved = Path.Combine(dir.Path, "saved.tgz");
            // Saves the way the program does, by compressing the string that getContentsForSaving
            // returns.
            WinSigShared.compressStringToFile(saved, (string)Call("getContentsForSaving"));

            Click("clearScreensToolStripMenuItem_Click");
            Assert.All(Pages, p => Assert.Equal("", Page(p)));

            Field<OpenFileDialog>("openFileDialog1").FileName = saved;
            AcceptNextDialog();
            Click("openToolStripMenuItem_Click");

            Assert.Equal("File " + saved + " opened successfully.", Field<TextBox>("statusBar").Text);
            for (int i = 0; i < Pages.Length; i++)
            {
                // Each reopened page must hold at least the text it had before the screens were
                // cleared.
                Assert.Contains(before[i], Page(Pages[i]));
            }

            // A .tgz name over text that is not gzip data makes opening fail, with an error in the
            // status bar.
            Field<OpenFileDialog>("openFileDialog1").FileName = dir.Write("plain.tgz", "not compressed");
            AcceptNextDialog();
            Click("openToolStripMenuItem_Click");

            Assert.StartsWith("Error while opening file: ", Field<TextBox>("statusBar").Text);
        }

        [Fact]
        public void HelpOpensTheHelpWindow()
        {
            Open(AllTabs);
            Click("helpToolStripMenuItem_Click");

            Form help = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Help File");
            Assert.Equal("https://help.example/wiki/HelpFile/", help.Controls.OfType<WebBrowser>().Single().Url.ToString());
            help.Dispose();
        }
    }
}
