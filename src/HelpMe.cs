/*
 * Opens the form's browser on a blank document, then navigates it to the online help page.
 */
using System.Windows.Forms;

namespace WinSIG
{
    partial class HelpMe : Form
    {
        public HelpMe()
        {
            InitializeComponent();

            helpBrowser.Navigate("about:blank");
            helpBrowser.Document.OpenNew(true);

            helpBrowser.Navigate("https://help.example/wiki/HelpFile/");
        }
    }
}
