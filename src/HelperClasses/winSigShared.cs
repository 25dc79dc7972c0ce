/*
 * Gathers system data into flat string lists and turns them into HTML. The parse methods call
 * Computer for each configured query and wrap the returned lines between marker entries such as
 * <parseini>, <parsecsv> and <parsepre>. convStringToHTML later finds those markers and hands each
 * block to iniToHtmlTable, csvToHtmlTable or HTML encoding. Lines holding "Error:" can be split
 * off first with parseForErrors. Settings are loaded into the shared myApplicationSettings array,
 * and settingsIndex holds their names at the same positions so findSettingLocation can look them
 * up.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System;

namespace WinSIG.HelperClasses
{
    public static class WinSigShared
    {
        public const string settingsFile = @"MiscFiles/settings.xml";
        /// <summary>
        /// Parallel to myApplicationSettings: entry i is the settingName of setting i. Both stay
        /// null until getSettingsFromFile runs.
        /// </summary>
        public static string[] settingsIndex;
        public static settingsXMLReader.QuerySettings[] myApplicationSettings;

        /// <summary>
        /// Produces a gzip file of the string's text. The string goes through a temporary file so
        /// that File.WriteAllText does the encoding, which is UTF-8 without a byte order mark. The
        /// bytes are read back and the temp file is deleted. The bytes are then compressed into
        /// fileName, which is created or overwritten.
        /// </summary>
        public static void compressStringToFile(string fileName, string value)
        {
            string temp = Path.GetTempFileName();
            File.WriteAllText(temp, value);
            byte[] b;

            using (System.IO.FileStream infile = new System.IO.FileStream(temp, System.IO.FileMode.Open))
            {
                b = new byte[infile.Length];
                infile.Read(b, 0, (int)infile.Length);
            }
            File.Delete(temp);

            // The gzip stream does not leave fs open, and both usings close their streams, so the
            // gzip footer is flushed when the block ends; the file is complete only after that.
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                using (System.IO.Compression.GZipStream myGzip = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Compress, false))
            {
                myGzip.Write(b, 0, b.Length);
            }
        }

        #region PARSE FUNCTIONS 

        #region Normal COMPUTER Function Parsers

        /// <summary>
        /// The lines that Computer.getFileInfo returns for every file entry go into one shared
        /// &lt;parseini&gt; block. An empty array still yields the two marker lines.
        /// </summary>
        public static string[] parseFileEnum(settingsXMLReader.FileEnum[] fileOpts)
        {
            var myRetVal = new List<string>();
            myRetVal.Add("<parseini>");
            foreach (var fileEnum in fileOpts) 
            {
                myRetVal.AddRange(Computer.getFileInfo(fileEnum.path, fileEnum.file));
            }
            myRetVal.Add("</parseini>");
            return myRetVal.ToArray();
        }

        /// <param name="filePath">PASS A STRING to the name of the settings file</param>
        public static void getSettingsFromFile(string filePath = WinSigShared.settingsFile)
        {
            // Must run before findSettingLocation. It replaces the settings array, and the name
            // index is rebuilt from the new settings on every call.
            myApplicationSettings = settingsXMLReader.getSettingsFromFile(filePath);
            createSettingsIndex(myApplicationSettings);
        }

        private static void createSettingsIndex(settingsXMLReader.QuerySettings[] settingsFromFile)
        {
            // Names are copied in order, so a position in settingsIndex is also a position in
            // myApplicationSettings.
            settingsIndex = new string[settingsFromFile.Length];
            for (int i = 0; i < settingsFromFile.Length; i++)
            {
                settingsIndex[i] = settingsFromFile[i].settingName;
            }
        }

        /// <summary>
        /// Linear search with ordinal, case-sensitive equality. It returns the first matching
        /// position, or -1 if no name matches. It throws NullReferenceException if settings were
        /// never loaded, because settingsIndex is still null.
        /// </summary>
        public static int findSettingLocation(string settingName)
        {
            for (int i = 0; i < settingsIndex.Length; i++)
            {
                if (settingsIndex[i] == settingName)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion 
        /// <summary>
        /// Each log gets a "File:" header line, the lines from Computer.getLogFileContents (which
        /// receives returnAmt), and a blank-line separator. All of them sit inside one
        /// &lt;parsepre&gt; block, so convStringToHTML shows them as HTML-encoded preformatted
        /// text.
        /// </summary>
        public static string[] parseLogFiles(settingsXMLReader.LogFiles[] logOpts)
        {
            var myRetVal = new List<string>();
            myRetVal.Add("<parsepre>");
            foreach (var logOpt in logOpts)
            {
                myRetVal.Add("File: " + logOpt.filePath);
                myRetVal.AddRange(Computer.getLogFileContents(logOpt.filePath, logOpt.returnAmt));
                myRetVal.Add("\n\n");
            }
            myRetVal.Add("</parsepre>");
            return myRetVal.ToArray();
        }

        /// <summary>
        /// Each command line is echoed before its output, so the preformatted block pairs every
        /// command with its result. getCommandOutput's result is added as one entry.
        /// </summary>
        public static string[] parseCmdQueries(settingsXMLReader.CmdQueries[] cmdOpts)
        {
            var myRetVal = new List<string>();
            myRetVal.Add("<parsepre>");
            foreach (var cmdOpt in cmdOpts)
            {
                myRetVal.Add(cmdOpt.cmdToRun + " " + cmdOpt.arguments);
                myRetVal.Add(Computer.getCommandOutput(cmdOpt.cmdToRun, cmdOpt.arguments));
            }
            myRetVal.Add("</parsepre>");
            return myRetVal.ToArray();
        }

        /// <summary>
        /// The "WMI Query:" header carries the query text. For a SELECT ... FROM query,
        /// iniToHtmlTable turns that header into a bold heading between tables rather than a row.
        /// convNumToSize is passed unchanged to every query.
        /// </summary>
        public static string[] parseWmiQueries(settingsXMLReader.WmiQueries[] wmiOpts, bool convNumToSize = false)
        {
            var myRetVal = new List<string>();
            myRetVal.Add("<parseini>");
            foreach (var wmiOpt in wmiOpts)
            {
                myRetVal.Add("WMI Query: " + wmiOpt.queryCommand);
                myRetVal.AddRange(Computer.getCustomWmiQuery(wmiOpt.queryCommand, wmiOpt.returnValues, convNumToSize));
            }
            myRetVal.Add("</parseini>");
            return myRetVal.ToArray();
        }

        /// <summary>
        /// Uses a &lt;parsecsv&gt; block. In csvToHtmlTable, a header line without a comma becomes
        /// a bold heading, and the first line with a comma anywhere in the block becomes the header
        /// row.
        /// </summary>
        public static string[] parseRegistryQueries(settingsXMLReader.RegistryQueries[] regOpts)
        {
            var myRetVal = new List<string>();
            myRetVal.Add("<parsecsv>");
            foreach(var regOpt in regOpts)
            {
                myRetVal.Add("Node Requested: " + regOpt.keyNode + " Values: " + regOpt.returnValues);
                myRetVal.AddRange(Computer.getRegistryValue(regOpt.keyNode, regOpt.returnValues));
            }
            myRetVal.Add("</parsecsv>");
            return myRetVal.ToArray();
        }

        /// <summary>
        /// Disabled options add nothing. Each enabled option gets its own marker block: ini for the
        /// single-record kinds and csv for process and service lists. An unrecognised name adds one
        /// "Error:" line outside any block, which parseForErrors can move into the error list.
        /// </summary>
        public static string[] parseCoreOptions(settingsXMLReader.SettingOptions[] coreOpts)
        {
            var myRetVal = new List<string>();
            foreach (var coreOpt in coreOpts)
            {
                if (coreOpt.enabled)
                {
                    switch (coreOpt.coreOption)
                    {
                        case "processor":
                            myRetVal.Add("<parseini>");
                            myRetVal.AddRange(Computer.getProcessorInformation());
                            myRetVal.Add("</parseini>");
                            break;
                        case "network":
                            myRetVal.Add("<parseini>");
                            myRetVal.AddRange(Computer.getNetworkAdapterInformation());
                            myRetVal.Add("</parseini>");
                            break;
                        case "memory":
                            myRetVal.Add("<parseini>");
                            myRetVal.AddRange(Computer.getMemoryInformation());
                            myRetVal.Add("</parseini>");
                            break;
                        case "fixeddisk":
                            myRetVal.Add("<parseini>");
                            myRetVal.AddRange(Computer.getFixedDiskInformation());
                            myRetVal.Add("</parseini>");
                            break;
                        case "osinfo":
                            myRetVal.Add("<parseini>");
                            myRetVal.AddRange(Computer.getOperatingSystemInformation());
                            myRetVal.Add("</parseini>");
                            break;
                        case "getprocesslist":
                            myRetVal.Add("<parsecsv>");
                            myRetVal.AddRange(Computer.getRunningProcessInformation());
                            myRetVal.Add("</parsecsv>");
                            break;
                        case "services":
                            myRetVal.Add("<parsecsv>");
                            myRetVal.AddRange(Computer.getInstalledServices());
                            myRetVal.Add("</parsecsv>");
                            break;
                        default:
                            myRetVal.Add("Error: Core option (" + coreOpt.coreOption + ") is not parsed by this application or is not a core option.");
                            break;
                    }
                }
            }
            return myRetVal.ToArray();
        }
        #endregion
        #region OUTPUT FUNCTIONS
        /// <summary>
        /// Divides by 1024 until the value is below 1024 or four divisions have been made, then
        /// picks the unit from that count and rounds to two places. For example, 1536 gives 1.5 kb,
        /// and 5,000,000 gives 4882.8125 and then 4.768..., shown as 4.77 mb. Values of 1024 tb and
        /// above stay in tb with a larger number. The text of num must parse as a decimal, or
        /// decimal.Parse throws.
        /// </summary>
        public static string bytesToSize(object num)
        {
            decimal val = decimal.Parse(num.ToString());
            int i = 0;
            do
            {
                if (val >= 1024)
                {
                    val = val / 1024;
                    i++;
                }
            } while (val >= 1024 && i<4);
            switch (i)
            {
                case 0:
                    return Math.Round(val, 2).ToString() + " bytes";
                case 1:
                    return Math.Round(val, 2).ToString() + " kb";
                case 2:
                    return Math.Round(val, 2).ToString() + " mb";
                case 3:
                    return Math.Round(val, 2).ToString() + " gb";
                case 4:
                    return Math.Round(val, 2).ToString() + " tb";
                default:
                    return Math.Round(val, 2).ToString() ;
            }
        }

        /// <summary>
        /// Markers are recognised only as whole entries. Each opening marker collects lines until
        /// its closing marker, and the block is rendered as a unit; the lines of a pre block are
        /// HTML-encoded. Lines outside blocks are copied unchanged. The result is joined with "\n".
        /// </summary>
        public static string convStringToHTML(string[] myInfo)
        {
            List<string> outputString = new List<string>();

            bool isInNonTableSection = false;
            // The inner loops advance the same index i, so after a block the outer loop resumes
            // just past its closing marker, and marker lines are never copied themselves.
            for (int i = 0; i < myInfo.Length; i++)
            {
                switch (myInfo[i])
                {
                    case "<parsepre>":
                        outputString.Add("<pre>");
                        isInNonTableSection = true;
                        do
                        {
                            i++;
                            if (myInfo[i] == "</parsepre>")
                            {
                                isInNonTableSection = false;
                            }
                            else
                            {
                                outputString.Add(System.Net.WebUtility.HtmlEncode(myInfo[i]));
                            }
                        } while (isInNonTableSection);
                        outputString.Add("</pre>");
                        break;
                    case "<parseini>":
                        // An ini block is gathered first and then added as a single rendered
                        // string entry.
                        List<string> tempList = new List<string>();
                        isInNonTableSection = true;
                        do
                        {
                            i++;
                            if (myInfo[i] == "</parseini>")
                            {
                                isInNonTableSection = false;
                            }
                            else
                            {
                                tempList.Add(myInfo[i]);
                            }
                        } while (isInNonTableSection);
                        outputString.Add(iniToHtmlTable(tempList.ToArray()));
                        break;
                    case "<parsecsv>":
                        List<string> tempArray = new List<string>();
                        isInNonTableSection = true;
                        do
                        {
                            i++;
                            if (myInfo[i] == "</parsecsv>")
                            {
                                isInNonTableSection = false;
                            }
                            else
                            {
                                tempArray.Add(myInfo[i]);
                            }

                        } while (isInNonTableSection);
                        outputString.Add(csvToHtmlTable(tempArray.ToArray()));
                        break;
                    default:
                        outputString.Add(myInfo[i]);
                        break;
                }
            }
            return string.Join("\n", outputString.ToArray());
        }

        public static string tableOpen = "<table width=100% border=1 rules=all cellpadding=5px style=\"border-collapse: collapse; border: solid; color: #000\">";
        public static string tableClose = "</table><br />";
        /// <summary>
        /// Builds a run of two-column tables. A line is a heading if it contains both "select" and
        /// "from" in any case, or if it has neither "=" nor ",". A heading closes the current table
        /// and opens a new one, so empty tables can appear. Any other line is split on "=" if it
        /// has one, else on ",". Only the first two parts are shown, so "a=b=c" becomes key a and
        /// value b.
        /// </summary>
        public static string iniToHtmlTable(string[] info)
        {
            string rtnValue = tableOpen;
            foreach (var i in info)
            {
                if (i.ToLower().Contains("select") && i.ToLower().Contains("from"))
                {
                    rtnValue += tableClose + "<b>" + i + "</b>" + tableOpen;
                    continue;
                }

                string[] splitData = new string[2];
                if (i.Contains("="))
                {
                    splitData = i.Split('=');
                }
                else if (i.Contains(","))
                {
                    splitData = i.Split(',');
                }
                else
                {
                    rtnValue += tableClose + "<b>" + i + "</b>" + tableOpen;
                    continue;
                }

                if (splitData[1] != null)
                {
                    rtnValue += "<tr><td width = 45%><b>" + splitData[0] + "</b></td><td>" + splitData[1] + "</td></tr>";
                }
                else
                {
                    rtnValue += tableClose + tableOpen + "<tr><td = 100%><b>" + splitData[0] + "</b></td></tr>";
                }
            }
            rtnValue += tableClose;

            return rtnValue;
        }

        /// <summary>
        /// The first comma-bearing line in csv becomes the bold header row. isFirst is never reset,
        /// so later tables in the same call have no header row. Every other comma line becomes a
        /// row with one cell per field. A line without a comma closes any open table and is shown
        /// as a bold heading; the next comma line then opens a new table.
        /// </summary>
        public static string csvToHtmlTable(string[] csv)
        {
            bool inHtmlTable = false;
            bool isFirst = true;
            string tempOut = "";
            foreach (var i in csv)
            {
                string temp = i;
                if (temp.Contains(","))
                {
                    if (!inHtmlTable)
                    {
                        tempOut += tableOpen;
                        inHtmlTable = true;
                    }

                    if (isFirst)
                    {
                        temp = temp.Replace(",", "</b></td><td><b>");
                        tempOut += "<tr><td><b>" + temp + "</b></td></tr>";
                        isFirst = false;
                        continue;
                    }

                    temp = temp.Replace(",", "</td><td>");
                    tempOut += "<tr><td>" + temp + "</td></tr>";
                }
                else
                {
                    if (inHtmlTable)
                    {
                        tempOut += tableClose;
                        tempOut += "<b>" + temp + "</b><br />";
                        inHtmlTable = false;
                    }
                    else
                    {
                        tempOut += "<b>" + temp + "</b><br />";
                    }
                }
            }
            // Runs after all splitting, so a field written with "%44" keeps a literal comma
            // instead of starting a new cell.
            tempOut = tempOut.Replace("%44", ",");
            return tempOut;
        }
        #endregion
        #region MISC FUNCTIONS
        /// <summary>
        /// Takes an array of info, checks that contents for "Error:" and then adds them to a list of errors and returns the non-error containing info; 
        /// "I.e." Calling this function will copy any errors and paste them into a separate array while returning the non-error containing contents of the info array.
        /// </summary>
        /// <param name="info">Input array of strings</param>
        /// <param name="errors">Returns array of strings that holds the passed-in errors plus the entries containing "Error:"</param>
        /// <returns>Returns the contents of info that does not contain the string "Error:"</returns>
        public static string[] parseForErrors(string[] info, ref string[] errors)
        {
            List<string> tempErrorsList = new List<string>();
            List<string> tempInfoList = new List<string>();
            // errors may be null on the first call and is then treated as empty. Existing errors
            // stay first and new ones follow in input order. The test is a case-sensitive
            // substring match.
            if (errors != null)
            {
                tempErrorsList.AddRange(errors);
            }
            for (int i = 0; i < info.Length; ++i)
            {
                if (info[i].Contains("Error:"))
                {
                    tempErrorsList.Add(info[i]);
                }
                else
                {
                    tempInfoList.Add(info[i]);
                }
            }

            errors = tempErrorsList.ToArray();
            return tempInfoList.ToArray();
        }

        /// <summary>
        /// Expands one variable written between the first and the last '%' in path. For
        /// "%userprofile%\out.tgz", userprofile is looked up and "%userprofile%" is replaced by its
        /// value. With a single '%', or when the variable is unset, path comes back unchanged. With
        /// "%A%\%B%", the whole text "A%\%B" is taken as one name.
        /// </summary>
        public static string getEnvironmentVar(string path)
        {
            if (!path.Contains("%"))
            {
                return path;
            }
            var findStr = path.IndexOf('%');
            var findSecondStr = path.LastIndexOf('%');

            if (findStr == findSecondStr)
            {
                return path;
            }

            var envVarStr = path.Substring(findStr + 1, findSecondStr - (findStr + 1));
            var envVarValue = Environment.GetEnvironmentVariable(envVarStr);
            if(envVarValue == null)
            {
                return path;
            }
            // Replace substitutes every occurrence of the same %name% text, not only the first.
            return path.Replace("%" + envVarStr + "%", envVarValue);
        }
        #endregion
    }
}
