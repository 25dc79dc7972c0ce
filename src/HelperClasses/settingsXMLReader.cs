/*
 * Reads a settings XML file into arrays of plain structs using a forward-only XmlTextReader.
 * getApplicationSettingsFromFile finds the appsettings element and turns the nodes beneath it into
 * AppSettings entries. getSettingsFromFile walks the whole file, requires every tab element to sit
 * inside the sysinfo_settings container, and hands the same reader to readSettings for each
 * enabled tab. readSettings consumes that tab's children up to its closing tag and fills the
 * QuerySettings arrays. Both public methods check that the file exists before reading, and
 * unexpected content raises a plain Exception carrying line and position.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WinSIG.HelperClasses
{
    /// <summary>
    /// Holds only static parsing methods, constants and the structs they fill, so no state carries
    /// over between calls.
    /// </summary>
    public class settingsXMLReader
    {
        /// <summary>
        /// These names are consts because the switch statements below use them as case labels,
        /// which C# requires to be constant.
        /// </summary>
        public const string mainSettingsNodeElement = "sysinfo_settings";
        /// <summary>
        /// The five tab element names here are the only ones getSettingsFromFile turns into
        /// QuerySettings entries. Other elements at that level match no case and are ignored.
        /// </summary>
        public const string processesNodeElement    = "displayTab2";
        public const string systemInfoNodeElement   = "displayTab1";
        public const string registryInfoNodeElement = "displayTab3";
        public const string commandInfoNodeElement  = "displayTab5";
        public const string logfileInfoNodeElement  = "displayTab4";
        /// <summary>
        /// Container read by getApplicationSettingsFromFile. Reading a node with this name, which
        /// is its end tag, is also what ends the inner loop there.
        /// </summary>
        public const string mainAppSettings = "appsettings";

        #region application settings
        // load our tab settings
        /// <summary>
        /// loads information from provided xml file and parses it
        /// </summary>
        /// <param name="filePath">path of settings xml file</param>
        /// <returns>ApplicationSettings</returns>
        public static AppSettings[] getApplicationSettingsFromFile(string filePath)
        {
            // File.Exists also returns false for a path the caller cannot access, so a missing
            // file and an unreadable one both end in this message.
            if (!System.IO.File.Exists(filePath))
            {
                throw new Exception("Provided settings file does not appear to exist or cannot be read.");
            }

            XmlTextReader reader = new XmlTextReader(filePath);
            // With no resolver, the reader does not fetch external resources that the document
            // refers to.
            reader.XmlResolver = null;
            // Dropping whitespace nodes matters because the loops below read node by node.
            // Indentation would otherwise be the next node after a start tag, and in the
            // appsettings loop each such node would add its own entry.
            reader.WhitespaceHandling = WhitespaceHandling.None;

            List<AppSettings> myRetVals = new List<AppSettings>();

            // Parse the file and read each of the nodes. The using closes the file when a read throws.
            using (reader)
            while (reader.Read())
            {
                // If we encounter a querySetting, then continue with this. An empty appsettings
                // element written as a self-closing tag has no tabs to read.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == mainAppSettings && !reader.IsEmptyElement)
                {
                    // Each pass reads one node and adds one entry, and the loop stops once the
                    // node just read is named appsettings. Example: <appsettings><tab1
                    // enabled="true" title="X"/><tab2 enabled="false"/></appsettings> gives three
                    // entries: tab1 enabled with title X, tab2 disabled, then an entry with null
                    // tab for the closing tag.
                    do
                    {
                        AppSettings setting = new AppSettings();
                        // This advances before the name is checked, so the appsettings start tag
                        // itself never becomes an entry.
                        reader.Read();
                        switch (reader.Name)
                        {
                            case "tab1":
                            case "tab2":
                            case "tab3":
                            case "tab4":
                            case "tab5":
                            case "errorTab":
                                setting.tab = reader.Name;
                                // Only the exact lowercase string "true" enables a tab. The title
                                // is read only in that case, so a disabled tab keeps a null title.
                                if (reader.GetAttribute("enabled") == "true")
                                {
                                    setting.enabled = true;
                                    setting.title = reader.GetAttribute("title");
                                }
                                else
                                {
                                    setting.enabled = false;
                                }
                                break;
                        }
                        // The entry is added whether or not the switch matched. A node with
                        // another name keeps the defaults: tab and title null, enabled false.
                        myRetVals.Add(setting);
                    } while (reader.Name != mainAppSettings);
                }
            }

            // Entries come back in document order.
            return myRetVals.ToArray();
        }
        #endregion

        #region Gather System Information settings
        /// <summary>
        /// loads information from provided xml file and parses it for WinSIG sys info settings
        /// </summary>
        /// <param name="filePath">path of settings xml file</param>
        /// <returns>QuerySettings</returns>
        public static QuerySettings[] getSettingsFromFile(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                throw new Exception("Provided settings file does not appear to exist or cannot be read.");
            }

            XmlTextReader reader = new XmlTextReader(filePath);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;

            // The flag is set on the sysinfo_settings start tag and cleared on its end tag. A tab
            // element seen while it is false makes the method throw.
            bool inMainSettings = false;
            List<QuerySettings> myRetVals = new List<QuerySettings>();

            // Parse the file and read each of the nodes. The using closes the file when a read throws.
            using (reader)
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    QuerySettings settings;
                    // Elements not named in these cases have no default and are skipped. This
                    // includes the children of a disabled tab, which stay in the stream for this
                    // loop.
                    switch (reader.Name)
                    {
                        // if main settings container
                        case mainSettingsNodeElement:
                            inMainSettings = true;
                            break;
                        // settings we wish to check
                        case systemInfoNodeElement:
                        case registryInfoNodeElement:
                        case commandInfoNodeElement:
                        case logfileInfoNodeElement:
                        case processesNodeElement:
                            // A new QuerySettings starts with enabled false and every array null.
                            // So a tab whose enabled attribute is missing, or is neither "true"
                            // nor "false", is still added as disabled without an error.
                            settings = new QuerySettings();
                            settings.settingName = reader.Name;
                            // Only enabled tabs have their children parsed. Their arrays are
                            // filled through readSettings, which moves the reader forward.
                            if (inMainSettings && reader.GetAttribute("enabled") == "true")
                            {
                                settings.enabled = true;
                                // readSettings advances the shared reader up to this tab's closing
                                // tag. The outer while then continues from the node after it. An
                                // empty tab element written as a self-closing tag has no closing
                                // tag and no entries, so it is not read further.
                                if (!reader.IsEmptyElement)
                                    readSettings(reader, ref settings, reader.Name);
                            }
                            else if (inMainSettings && reader.GetAttribute("enabled") == "false")
                            {
                                // A disabled tab is not read further. Its child elements are met
                                // by the outer loop, match no case, and are passed over.
                                settings.enabled = false;
                            }
                            else if (!inMainSettings)
                            {
                                // Nothing is returned in this case. The exception gives the
                                // reader's line and position of the offending tab element.
                                throw new Exception("Line: " + reader.LineNumber + "; Position: " + reader.LinePosition + "; Error: Settings found outside of the <sysinfo_settings> container! Verify settings.xml is configured as expected.");
                            }
                            // Every tab element inside the container is added once, enabled or
                            // not, in the order it appears.
                            myRetVals.Add(settings);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Leaving the container means any tab element after it triggers the exception
                    // above.
                    if (reader.Name == mainSettingsNodeElement)
                        inMainSettings = false;
                }
            }

            // An empty array comes back when the file holds no recognised tab elements.
            return myRetVals.ToArray();
        }

        /// <summary>
        /// Sub function; not intended to be called outside of getSettingsFromFile, reads the settings in the parent setting (systemInfo settings for example)
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="settings"></param>
        private static void readSettings(XmlTextReader reader, ref QuerySettings settings, string endElement)
        {
            // One list per kind of child entry. They collect the tab's children and are copied
            // onto settings only after its closing tag has been read.
            List<WmiQueries> wmiQueryList       = new List<WmiQueries>();
            List<CmdQueries> cmdToRun           = new List<CmdQueries>();
            List<LogFiles> logFiles             = new List<LogFiles>();
            List<RegistryQueries> regKeysToGet  = new List<RegistryQueries>();
            List<SettingOptions> settingOptions = new List<SettingOptions>();
            List<FileEnum> fileEnumItems = new List<FileEnum>();

            // The read happens before any check, so the tab's own start tag, current on entry, is
            // never parsed as a child. The loop ends after the node named endElement, the tab's
            // closing tag, leaving the reader there for the caller.
            do
            {
                reader.Read();
                // Text nodes and end tags are skipped. Only elements are turned into entries.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "title":
                            // In a do-while, continue jumps to the loop condition, so the title
                            // element is passed over. Its text and end tag are not elements and
                            // fall through too.
                            continue;
                        // wmi settings
                        case "wmi":
                            // With a single attribute, the query is kept and returnValues becomes
                            // the one word "all".
                            if (reader.AttributeCount == 1)
                            {
                                WmiQueries wmiSetting = new WmiQueries();
                                wmiSetting.queryCommand = reader.GetAttribute("query");
                                wmiSetting.returnValues = new string[] { "all" };
                                wmiQueryList.Add(wmiSetting);
                            }
                            else if (reader.AttributeCount == 2)
                            {
                                WmiQueries wmiSetting = new WmiQueries();
                                wmiSetting.queryCommand = reader.GetAttribute("query");
                                // Only the attribute count is checked, not the names. Example:
                                // values="Name, Caption" splits into "Name" and " Caption", and
                                // the trim below makes the second one "Caption".
                                wmiSetting.returnValues = reader.GetAttribute("values").Split(',');
                                for (int i = 0; i < wmiSetting.returnValues.Length; i++)
                                {
                                    wmiSetting.returnValues[i] = wmiSetting.returnValues[i].Trim();
                                }
                                wmiQueryList.Add(wmiSetting);
                            }
                            else
                            {
                                // Zero or more than two attributes end the whole parse here.
                                throw new Exception("Line: " + reader.LineNumber + "; Position: " + reader.LinePosition + "; Error: WMI Query found with an incorrect attribute count. 2 attributes required. (" + reader.Name + ")");
                            }
                            break;
                        // for command execution ie ipconfig etc
                        case "runcmd":
                            // With only bin given, arguments stays null. With two attributes, both
                            // values are passed through WinSigShared.getEnvironmentVar.
                            if (reader.AttributeCount == 1)
                            {
                                CmdQueries cmdToRunItem = new CmdQueries();
                                cmdToRunItem.cmdToRun = WinSigShared.getEnvironmentVar(reader.GetAttribute("bin"));
                                cmdToRunItem.arguments = null;
                                cmdToRun.Add(cmdToRunItem);
                            }
                            else if (reader.AttributeCount == 2)
                            {
                                CmdQueries cmdToRunItem = new CmdQueries();
                                cmdToRunItem.cmdToRun = WinSigShared.getEnvironmentVar(reader.GetAttribute("bin"));
                                cmdToRunItem.arguments = WinSigShared.getEnvironmentVar(reader.GetAttribute("arguments"));
                                cmdToRun.Add(cmdToRunItem);
                            }
                            else
                            {
                                // Zero or more than two attributes reach this throw.
                                throw new Exception("Line: " + reader.LineNumber + "; Position: " + reader.LinePosition + "; Error: Command query found with an incorrect attribute count. At least one attribute is required. (" + reader.Name + ")");
                            }
                            break;
                        // for log files
                        case "file":
                            // log file requires 2 attributes
                            if (reader.AttributeCount == 2)
                            {
                                LogFiles logSetting = new LogFiles();
                                logSetting.filePath = WinSigShared.getEnvironmentVar(reader.GetAttribute("filepath"));
                                // int.Parse throws a FormatException for a value that is not an
                                // integer, and an OverflowException for one outside the int range.
                                // Either one aborts the parse.
                                logSetting.returnAmt = int.Parse(reader.GetAttribute("maxsize"));
                                logFiles.Add(logSetting);
                            }
                            else
                            {
                                throw new Exception("Line: " + reader.LineNumber + "; Position: " + reader.LinePosition + "; Error: Log File query found with an incorrect attribute count. Two attributes are required. (" + reader.Name + ")");
                            }
                            break;
                        case "enumfile":
                            // enumfile requires 2 attributes
                            if (reader.AttributeCount == 2)
                            {
                                FileEnum fileEnumInfo = new FileEnum();
                                // Both the path and the file are passed through
                                // WinSigShared.getEnvironmentVar, as the file paths above are.
                                fileEnumInfo.path = WinSigShared.getEnvironmentVar(reader.GetAttribute("path"));
                                fileEnumInfo.file = WinSigShared.getEnvironmentVar(reader.GetAttribute("file"));
                                fileEnumItems.Add(fileEnumInfo);
                            }
                            else
                            {
                                throw new Exception("Line: " + reader.LineNumber + "; Position: " + reader.LinePosition + "; Error: File enumeration query found with an incorrect attribute count. Two attributes are required. (" + reader.Name + ")");
                            }
                            break;
                        case "key":
                            // registry key requires 2 attributes
                            if (reader.AttributeCount == 2)
                            {
                                // Unlike the command and file entries, node and value are stored
                                // as written, without going through
                                // WinSigShared.getEnvironmentVar.
                                RegistryQueries regQuerySetting = new RegistryQueries();
                                regQuerySetting.keyNode = reader.GetAttribute("node");
                                regQuerySetting.returnValues = reader.GetAttribute("value");
                                regKeysToGet.Add(regQuerySetting);
                            }
                            else
                            {
                                throw new Exception("Line: " + reader.LineNumber + "; Position: " + reader.LinePosition + "; Error: Registry query found with an incorrect attribute count. Two attributes are required. (" + reader.Name + ")");
                            }
                            break;
                        case "getprocesslist":
                        case "processor":
                        case "network":
                        case "memory":
                        case "fixeddisk":
                        case "osinfo":
                        case "services":
                            SettingOptions mySettingOption = new SettingOptions();
                            mySettingOption.coreOption = reader.Name;
                            // An option is enabled only with exactly one attribute equal to
                            // "true". Extra attributes disable it even when enabled="true" is
                            // present.
                            if (reader.AttributeCount == 1 && reader.GetAttribute("enabled") == "true")
                            {
                                mySettingOption.enabled = true;
                            }
                            else
                            {
                                mySettingOption.enabled = false;
                            }
                            settingOptions.Add(mySettingOption);
                            break;
                        default:
                            // Any other element inside a tab stops the whole parse. So new element
                            // kinds need a case here before they can appear in the settings file.
                            throw new Exception("Line: " + reader.LineNumber + "; Position: " + reader.LinePosition + "; Error: Setting found is not being parsed by this application. (" + reader.Name + ")");
                    }
                }
            } while (reader.Name != endElement);

            // store our settings in our settings object
            if (wmiQueryList.Count > 0)
            {
                // A list with no entries is stored as null, not as an empty array, so readers of
                // QuerySettings must null-check each array.
                settings.wmiQueriesToRun = wmiQueryList.ToArray();
            }
            else
            {
                settings.wmiQueriesToRun = null;
            }
            if (settingOptions.Count > 0)
            {
                settings.coreOptions = settingOptions.ToArray();
            }
            else
            {
                settings.coreOptions = null;
            }
            if (cmdToRun.Count > 0)
            {
                settings.cmdToRun = cmdToRun.ToArray();
            }
            else
            {
                settings.cmdToRun = null;
            }
            if (regKeysToGet.Count > 0)
            {
                settings.registryEntriesToGather = regKeysToGet.ToArray();
            }
            else
            {
                settings.registryEntriesToGather = null;
            }
            if (logFiles.Count > 0)
            {
                settings.logFilesToGather = logFiles.ToArray();
            }
            else
            {
                settings.logFilesToGather = null;
            }
            if (fileEnumItems.Count > 0)
            {
                settings.fileEnumSettings = fileEnumItems.ToArray();
            }
            else
            {
                settings.fileEnumSettings = null;
            }
        }
        #endregion

        #region structs
        /// <summary>
        /// This is a value type, which is why readSettings takes it by ref. Without ref, the arrays
        /// filled there would land on a copy and the caller would not see them.
        /// </summary>
        public struct QuerySettings
        {
            public string settingName;
            public bool enabled;
            public SettingOptions[] coreOptions;
            public WmiQueries[] wmiQueriesToRun;
            public LogFiles[] logFilesToGather;
            public RegistryQueries[] registryEntriesToGather;
            public CmdQueries[] cmdToRun;
            public FileEnum[] fileEnumSettings;
        }

        /// <summary>
        /// returnValues holds the single entry "all" when the wmi element had no values attribute.
        /// </summary>
        public struct WmiQueries
        {
            public string queryCommand;
            public string[] returnValues;
        }

        public struct CmdQueries
        {
            public string cmdToRun;
            public string arguments;
        }

        /// <summary>
        /// returnAmt is parsed from the maxsize attribute of a file element.
        /// </summary>
        public struct LogFiles
        {
            public string filePath;
            public int returnAmt;
        }

        public struct FileEnum
        {
            public string path;
            public string file;
        }

        public struct RegistryQueries
        {
            public string keyNode;
            public string returnValues;
        }

        /// <summary>
        /// coreOption holds the element name, such as "memory" or "services".
        /// </summary>
        public struct SettingOptions
        {
            public string coreOption;
            public bool enabled;
        }
        #endregion

        #region app settings
        /// <summary>
        /// tab is null for entries built from nodes that are not one of the tab names.
        /// </summary>
        public struct AppSettings
        {
            public string tab;
            public bool enabled;
            public string title;
        }
        #endregion
    }
}
