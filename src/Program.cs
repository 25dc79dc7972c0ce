/*
 * Chooses between the window and a command-line run from the argument count. With no arguments,
 * the SysInfoGather form runs. Otherwise the arguments must name a settings file and an output
 * file, or a help message box is shown and nothing is gathered. A valid command line builds
 * SysInfoGatherCLI from the settings path, runs doEvaluation, then calls saveFile with the output
 * path.
 */
using System;
using System.Windows.Forms;
using WinSIG.HelperClasses;

namespace WinSIG
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)   //No arguments: run the GUI
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new SysInfoGather());
            }
            else //Program is running in command line mode
            {
                bool showCmdLineHelp = false;
                bool runProgramFromCmdLine = false;
                string outFile = null;
                string settingsFile = null;

                // Exactly two arguments are accepted, one starting with /S: and one with /O: in any
                // letter case, otherwise the help box is shown and nothing runs.
                if (args.Length == 2)
                {
                    foreach (string arg in args)
                    {
                        if (arg.ToLower().StartsWith("/s:"))
                        {
                            // Takes the text after the first colon, which is the switch's own
                            // colon, so "/S:C:\x.xml" yields "C:\x.xml" with the drive colon kept.
                            settingsFile = arg.Substring(arg.IndexOf(':') + 1);
                        }
                        else if (arg.ToLower().StartsWith("/o:"))
                        {
                            outFile = arg.Substring(arg.IndexOf(':') + 1);
                        }
                        else
                        {
                            showCmdLineHelp = true;
                        }
                    }
                    // A repeated switch keeps its last value and leaves the other path null. For
                    // example, "/S:a /S:b" still shows help.
                    if (!showCmdLineHelp && settingsFile != null && outFile != null)
                    {
                        runProgramFromCmdLine = true;
                    }
                    else
                    {
                        showCmdLineHelp = true;
                    }
                }
                else
                {
                    showCmdLineHelp = true;
                }

                if (showCmdLineHelp)
                {
                    string helpString = "";
                    helpString += "Command line parameters: \n";
                    helpString += "\t/S:\"path/to/settings.xml\"\n";
                    helpString += "\t/O:\"path/to/outputfile.tgz\"\n";
                    helpString += "\n\nExample usage: \n\twinsig.exe /S:\"C:\\sysinfogather\\settings.xml\" /O:\"%userprofile%\\outputfile.tgz\"";
                    // The help appears as a message box even in command-line mode, and it waits
                    // for OK before Main continues.
                    MessageBox.Show(helpString, "WinSig CLI Help", MessageBoxButtons.OK);
                }
                    
                if (runProgramFromCmdLine)
                {
                    // The settings path is given at construction, and doEvaluation runs before
                    // saveFile receives the output path.
                    SysInfoGatherCLI cliApp = new SysInfoGatherCLI(settingsFile);
                    cliApp.doEvaluation();
                    cliApp.saveFile(outFile);
                }
            }
        }    
    }
}
