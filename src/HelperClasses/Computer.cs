/*
 * Gathers facts about the local Windows machine for reporting: registry keys and values, running
 * processes, installed services, WMI query results, the output of a started program, log file
 * lines and file version details. Every public method returns flat strings, usually a header row
 * followed by comma-separated rows, or name=value lines. Failures become "Error: Method (...)"
 * lines instead of exceptions, so callers still get a result when one source fails. Registry reads
 * go from getRegistryValue to the recursive returnRegistryInformation and then to
 * convRegValueToHTMLString. The fixed WMI methods all call getCustomWmiQuery, and getFileInfo
 * passes each matched file to enumFileInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;

namespace WinSIG.HelperClasses
{
    /// <summary>
    /// Stateless apart from the static fields below, which are set once when the class is first
    /// used; every method can be called on its own and in any order.
    /// </summary>
    public static class Computer
    {
        /// <summary>
        /// Captured once at type initialization, so a later change of host name or logged-on user
        /// during the run is not reflected here.
        /// </summary>
        public static string ComputerName = System.Net.Dns.GetHostName();
        public static string CurrentUserName = SystemInformation.UserName;
        public static string CurrentUserDomain = SystemInformation.UserDomainName;
        /// <summary>
        /// Lowercase fragments that getCommandOutput matches as substrings against the lowercased
        /// program path and arguments. A hit anywhere rejects the call, so "cmd" also rejects any
        /// program whose path merely contains those three letters.
        /// </summary>
        private static string[] InvalidProcesses = 
            new string[]{ "del", "cmd", "mmc", "windows\\system32", "%systemroot%\\system32", 
                          "msiexec", "..\\system32", ".\\system32" };

        // Registry Methods
        /// <summary>
        /// Method to return the value of a given registry node+value, that can be displayed to a user. Only allows HKLM, HKU, HKCR, HKCU registry nodes.
        /// </summary>
        /// <param name="node">The registry node to query.</param>
        /// <param name="value">The value in the registry node to query.</param>
        /// <returns></returns>
        public static string[] getRegistryValue(string node, string value)
        {
            // Convert to upper to make these not case sensitive.
            node = node.ToUpper();
            // Uppercasing the value name lets "all" in any case reach the "ALL" branch in
            // returnRegistryInformation. Single-value lookups still find their value because
            // registry names are compared without regard to case.
            value = value.ToUpper();

            // Split it up based on \ delimiters
            string[] nodes = node.Split('\\');
            RegistryKey rk = null;
            List<string> returnList = new List<string>();

            string nodeToParse = "";

            if (nodes.Count() > 1)
            {
                // Everything after the hive becomes the subkey path, with a backslash after each
                // part. For example, "hklm\Software\Foo" gives nodes HKLM, SOFTWARE, FOO and
                // nodeToParse "SOFTWARE\FOO\".
                for (int i = 1; i < nodes.Count(); i++)
                {
                    nodeToParse += nodes[i] + "\\";
                }
            }

            try
            {
                // Both the short and the long hive names are accepted. Anything else throws, and
                // the catch below turns it into an error line while rk stays null.
                switch (nodes[0])
                {
                    case "HKLM":
                    case "HKEY_LOCAL_MACHINE":
                        rk = Registry.LocalMachine.OpenSubKey(nodeToParse);
                        break;
                    case "HKCU":
                    case "HKEY_CURRENT_USER":
                        rk = Registry.CurrentUser.OpenSubKey(nodeToParse);
                        break;
                    case "HKCR":
                    case "HKEY_CLASSES_ROOT":
                        rk = Registry.ClassesRoot.OpenSubKey(nodeToParse);
                        break;
                    case "HKU":
                    case "HKEY_USERS":
                        rk = Registry.Users.OpenSubKey(nodeToParse);
                        break;
                    default:
                        throw new System.Exception("The requested node " + node + " doesn't exist or isn't allowed.");
                }
            }
            catch (System.Exception ex)
            {
                returnList.Add("Error: Method (" + ex.TargetSite + ") caused exception.\n " +
                    "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "");
            }

            try
            {
                // Runs even after the first catch. When rk is null, either because the hive was
                // refused or because OpenSubKey found no such key, the header is still added and
                // the following call fails into the catch below, so the caller sees the header
                // plus error lines.
                returnList.Add("Requested Node, Requested Value Name, Value, Value Type");
                returnList.AddRange(returnRegistryInformation(rk, value));
                rk.Close();
            }
            catch (System.Exception ex)
            {
                returnList.Add("Error: Method (" + ex.TargetSite + ") caused exception.\n " +
                    "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "");
            }

            return returnList.ToArray();
        }

        // Running Process Methods
        public static string[] getRunningProcessInformation()
        {
            // Snapshot taken once. A process that exits while the loop runs can throw on property
            // access and is reported by the catches below, like any other failure.
            Process[] procList = Process.GetProcesses();
            List<string> returnList = new List<string>();
            returnList.Add("Process Name, Start Time, Physical Memory Usage, Base Priority, Priority Class, " +
                "User Processor Time, Total Processor Time, Paged Memory Size, Peak Paged Memory Size, " +
                "Peak Virtual Memory Size, Peak Memory Usage");

            foreach (Process proc in procList)
            {
                try
                {
                    // The whole row is built before Add, so a property that throws leaves no
                    // partial row for that process. Memory sizes go through
                    // WinSigShared.bytesToSize, while times and priorities use their default
                    // ToString.
                    returnList.Add(proc.ProcessName + ", " + proc.StartTime + ", " + WinSigShared.bytesToSize(proc.WorkingSet64) + ", " +
                                   proc.BasePriority + ", " + proc.PriorityClass + ", " + proc.UserProcessorTime + ", " +
                                   proc.TotalProcessorTime + ", " + WinSigShared.bytesToSize(proc.PagedMemorySize64) + ", " + WinSigShared.bytesToSize(proc.PeakPagedMemorySize64) + ", " +
                                   WinSigShared.bytesToSize(proc.PeakVirtualMemorySize64) + ", " + WinSigShared.bytesToSize(proc.PeakWorkingSet64));
                }
                catch (System.ComponentModel.Win32Exception win32ex)
                {
                    // Protected processes throw on properties such as StartTime. They get a
                    // placeholder row with ten "(error)" fields, which keeps the eleven-column
                    // layout of the header. The match is made on the exception's message text.
                    if (win32ex.Message.Contains("Access is denied"))
                    {
                        returnList.Add(proc.ProcessName + " (Access Denied), (error), (error), (error), (error), (error), (error), (error), (error), (error), (error)");
                    }
                    else
                    {
                        returnList.Add("Error: Method (" + win32ex.TargetSite + ") caused exception (type: Win32Exception).\n " +
                        "\t" + win32ex.Message + "\nStack Trace:\n" + win32ex.StackTrace + "");
                    }
                }
                catch (System.Exception ex)
                {
                    returnList.Add("Error: Method (" + ex.TargetSite + ") caused exception (type: " + ex.GetType() + ").\n " +
                        "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "");
                }
                // Reached for every process, because every exception is caught inside the loop, so
                // each Process object is disposed whether or not its row succeeded.
                proc.Dispose();
            }
            return returnList.ToArray();
        }

        // Installed Services Methods
        public static string[] getInstalledServices()
        {
            List<string> returnList = new List<string>();
            // The service list comes from ServiceController, but description and start mode are
            // not on that type, so each service is looked up again in WMI inside the loop.
            ServiceController[] scServices = ServiceController.GetServices();

            // One try covers the whole loop. A failure on any service ends the listing there,
            // keeps the rows already added and appends one error line.
            try
            {
                returnList.Add("Display Name, Service Name, Description, Start Mode, Status");

                // Alright, so I wrote some more code to get some important information about the service.
                // Namely the service description and the start mode. To do this, we need to pull it out via WMI.
                foreach (ServiceController service in scServices)
                {
                    // The WMI object path picks the instance by its Name key, and Get() fetches
                    // its properties so the indexers below can read them.
                    ManagementObject theService = new ManagementObject("Win32_Service.Name='" + service.ServiceName + "'");
                    theService.Get();
                    string description = (string)theService["Description"];

                    // Since we comma delimit this, it causes issues, so we're replacing it with a unicode character representation.
                    // This will convert it back when we save it and reopen or open again. Realistically we should be using proper
                    // delimiters but that's an entirely different project.
                    if (description != null)
                    {
                        // Example: "Provides X, Y" becomes "Provides X%44 Y", so the row keeps
                        // exactly five comma-separated fields.
                        description = description.Replace(",", "%44");
                    }
                    else
                    {
                        // A service without a description gets an empty field instead of the text
                        // of a null.
                        description = string.Empty;
                    }

                    // StartMode is read from WMI by property name; Status is the
                    // ServiceControllerStatus enum name.
                    returnList.Add(service.DisplayName + ", " + service.ServiceName + ", " + description + ", " +
                        theService["StartMode"] + ", " + service.Status);
                }
            }
            catch (System.Exception ex)
            {
                returnList.Add("Error: Method (" + ex.TargetSite + ") caused exception (type: " + ex.GetType() + ").\n " +
                    "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "");
            }

            return returnList.ToArray();
        }

 
        /// <summary>
        /// Method to hardcode a query to WMI for Operating System type stuff.
        /// </summary>
        /// <returns></returns>
        public static string[] getOperatingSystemInformation()
        {
            List<string> returnList = new List<string>();
            // Section title first, then the name=value lines from getCustomWmiQuery. convIntToSize
            // is false, so fields such as ServicePackMajorVersion print as plain numbers.
            returnList.Add("Operating System Information");
            returnList.AddRange(getCustomWmiQuery("SELECT * FROM WIN32_OPERATINGSYSTEM",
                                new string[12] { "Name", "Version", "Primary", "WindowsDirectory", "InstallDate", 
                                                 "ServicePackMajorVersion", "ServicePackMinorVersion", 
                                                 "OSArchitecture", "Description",
                                                 "SystemDevice", "SystemDirectory", "SystemDrive"}, false));

            return returnList.ToArray();
        }

        /// <summary>
        /// Method to hardcode a query to WMI for hard disk type stuff.
        /// </summary>
        /// <returns></returns>
        public static string[] getFixedDiskInformation()
        {
            List<string> returnList = new List<string>();
            returnList.Add("Fixed Disk Information");
            // Conversion is on, so numeric fields such as FreeSpace and Size go through
            // bytesToSize. With no matching disk, the result is the title plus the zero-results
            // message.
            returnList.AddRange(getCustomWmiQuery("SELECT * FROM WIN32_LogicalDisk where DriveType=3 and MediaType=12",
                                new string[8] { "Name", "Caption", "Description", "DeviceID", "FileSystem", "FreeSpace", 
                                                "Size", "VolumeName"}, true));

            return returnList.ToArray();
        }

        /// <summary>
        /// Method to hardcode a query to WMI for memory type stuff.
        /// </summary>
        /// <returns></returns>
        public static string[] getMemoryInformation()
        {
            List<string> returnList = new List<string>();
            returnList.Add("Memory Information");
            // Same WMI class as getOperatingSystemInformation, queried again for the memory fields
            // only, with each numeric value passed to bytesToSize.
            returnList.AddRange(getCustomWmiQuery("SELECT * FROM WIN32_OperatingSystem",
                                    new string[4] { "FreePhysicalMemory", "FreeSpaceInPagingFiles", "FreeVirtualMemory", 
                                                    "TotalVisibleMemorySize" }, true));

            return returnList.ToArray();
        }

        /// <summary>
        /// Method to hardcode a query to WMI for Network Card type stuff.
        /// </summary>
        /// <returns></returns>
        public static string[] getNetworkAdapterInformation()
        {
            List<string> returnList = new List<string>();
            returnList.Add("Network Adapter Information");
            // Lists only adapters with IP enabled. Array properties come back numbered, so an
            // adapter with two addresses gives IPAddress1=... and IPAddress2=...; numbers are left
            // unconverted because the default is used.
            returnList.AddRange(getCustomWmiQuery("SELECT * FROM WIN32_NetworkAdapterConfiguration where IPEnabled = true",
                                new string[14] { "Caption", "IPAddress", "DNSDomain", "MACAddress", "DHCPEnabled", "DHCPServer", 
                                                 "DNSDomainSuffixOrder", "DNSServerSearchOrder", "IPSubnet", 
                                                 "DefaultIPGateway", "Description", "DHCPLeaseExpires", 
                                                 "WINSPrimaryServer", "WINSSecondaryServer"}));

            return returnList.ToArray();
        }

        /// <summary>
        /// Method to hardcode a query to WMI for Processor type stuff.
        /// </summary>
        /// <returns></returns>
        public static string[] getProcessorInformation()
        {
            List<string> returnList = new List<string>();
            returnList.Add("Processor Information");
            // No size conversion here, so MaxClockSpeed and L2CacheSize print as the raw numbers
            // WMI returns.
            returnList.AddRange(getCustomWmiQuery("SELECT * FROM WIN32_Processor",
                                new string[9] { "Name", "Description", "Manufacturer", "Architecture", "MaxClockSpeed", 
                                                "DataWidth", "Family", "L2CacheSize", "L2CacheSpeed"}));

            return returnList.ToArray();
        }

        /// <summary>
        /// Method to run a query against WMI as defined in the XML file(s) and return the information as an array of strings.
        /// </summary>
        /// <param name="query">The WMI class to query.</param>
        /// <param name="retValues">The values to request.</param>
        /// <returns></returns>
        public static string[] getCustomWmiQuery(string query, string[] retValues, bool convIntToSize = false)
        {
            ObjectQuery oQuery = new ObjectQuery(query);
            ManagementObjectSearcher oSearch = new ManagementObjectSearcher(oQuery);
            List<string> returnList = new List<string>();

            // Ok so what we now need to do here is determine if we have a * supplied to retValues. If so then we need to 
            // enumerate the methods.

            bool enumerate = false;
            foreach (string q in retValues)
            {
                // Either "all" in any case or "*" anywhere in retValues switches to listing every
                // property, and the other requested names are then ignored.
                if (q.ToLower() == "all" || q == "*")
                {
                    enumerate = true;
                }
            }


            // And we're going to force an object into the collection so that we can actually do something w/ the searcher's obejcts.
            ManagementObjectCollection moc = oSearch.Get();

            // Enumerate them all, just in case the object can't be set to nothing.
            if (enumerate)
            {
                retValues = null;
                List<string> rv = new List<string>();

                // Property names are gathered across all returned objects in first-seen order,
                // with duplicates skipped, and replace retValues for the loop below.
                foreach (ManagementObject mo in moc)
                {
                    PropertyDataCollection pdc = mo.Properties;
                    foreach (PropertyData p in pdc)
                    {
                        if (!rv.Contains(p.Name))
                        {
                            rv.Add(p.Name);
                        }
                    }
                }

                retValues = rv.ToArray();
            }

            // Second pass over the same collection. It writes one line per requested property per
            // object, with no separator between objects, so two disks give two consecutive runs of
            // Name=..., Caption=... lines.
            foreach (ManagementObject mo in moc)
            {
                // Rather than doing validation, just spew out what we got after type checking it.
                foreach (string value in retValues)
                {
                    try
                    {
                        // A property holding null makes GetType throw a NullReferenceException,
                        // which the SystemException catch below reports as "Property does not
                        // exist".
                        Type retType = mo[value].GetType();
                        if (retType.IsArray)
                        {
                            int intCounter = 0;
                            // Only string arrays are expanded. Each element gets the property name
                            // plus a 1-based index, such as DNSServerSearchOrder1 and
                            // DNSServerSearchOrder2. Any other array type throws and becomes an
                            // error line through the last catch.
                            if (retType.ToString().StartsWith("System.String"))
                            {
                                foreach (string returnValue in (string[])mo[value])
                                {
                                    intCounter++;
                                    returnList.Add(value + intCounter.ToString() + "=" + returnValue);
                                }
                            }
                            else
                            {
                                throw new System.Exception("Value (" + value + ") returned an array of type (" + retType.ToString() + ") that was not parsed properly.");
                            }
                        }
                        else
                        {
                            // Some values are returned as Int64, if the user wants these values, change them into GB/MB/KB onject.
                            if ((retType.ToString().ToLower().Contains("int")
                                 || retType.ToString().ToLower().Contains("double")
                                 || retType.ToString().ToLower().Contains("decimal")
                                 || retType.ToString().ToLower().Contains("long")) && convIntToSize == true)
                            {
                                // The type test is on the type name text, so Int16/32/64, their
                                // UInt forms, Double and Decimal qualify, and strings, dates and
                                // booleans do not. A qualifying value is reparsed as a decimal
                                // before bytesToSize; with convIntToSize false, the raw value
                                // prints.
                                returnList.Add(value + "=" + WinSigShared.bytesToSize(decimal.Parse(mo[value].ToString())));
                            }
                            else
                            {
                                returnList.Add(value + "=" + mo[value]);
                            }
                        }
                    }
                    catch (ManagementException me)
                    {
                        
                        // A property the class doesn't have throws ManagementException with
                        // NotFound, which becomes "Value Not Found". Any other WMI status is
                        // printed as its ManagementStatus name.
                        if (me.ErrorCode == ManagementStatus.NotFound)
                        {
                            returnList.Add(value + "=Value Not Found");
                        }
                        else
                        {
                            returnList.Add(value + "=" + me.ErrorCode);
                        }
                    }
                    catch (SystemException se)
                    {
                        // The null-property case from GetType is recognized by its message text.
                        // Other system exceptions, such as a FormatException from decimal.Parse,
                        // become full error lines.
                        if (se.Message.Contains("Object reference not set to an instance of an object"))
                        {
                            returnList.Add(value + "=Property does not exist");
                        }
                        else
                        {
                            returnList.Add("Error: Method (" + se.TargetSite + ") caused exception.\n " +
                                "\t" + se.Message + "\nStack Trace:\n" + se.StackTrace + "");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        returnList.Add("Error: Method (" + ex.TargetSite + ") caused exception.\n " +
                            "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "");
                    }
                }
            }

            // Count is checked after both loops, so an empty result set still yields one
            // explanatory line instead of an empty array.
            if (moc.Count == 0)
            {
                returnList.Add("The WMI query executed returned 0 results. Please check the query and try again.");
            }

            moc.Dispose();
            oSearch.Dispose();
            return returnList.ToArray();
        }

        /// <summary>
        /// Method to capture the output of the execution of the given program into a string. The program is started directly with the arguments,
        /// not through a command shell, and without a window, so processes that require interaction won't work.
        /// </summary>
        /// <param name="processToStart">The program to run.</param>
        /// <returns></returns>
        public static string getCommandOutput(string processToStart, string processArguments = null)
        {
            string stringOutput;

            // Let a user decide which process they want to run. Won't allow them to run some programs though for security reasons.
            foreach (string invalidProc in InvalidProcesses)
            {
                // Each listed fragment is checked in turn against the lowercased program and
                // arguments. The first hit returns an error string at once and nothing is started.
                // A null processToStart also throws inside this try and returns as an error
                // string.
                try
                {
                    if (processToStart.ToLower().Contains(invalidProc))
                    {
                        throw new System.Exception("The process you wish to launch (" + processToStart + ") is not permitted for use.");
                    }
                    else if (processArguments != null && processArguments.ToLower().Contains(invalidProc))
                    {
                        throw new System.Exception("The process arguments you wish to use (" + processArguments + ") are not permitted.");
                    }
                }
                catch (System.Exception e)
                {
                    return "Error: Method (" + e.TargetSite + ") caused exception.\n " +
                            "\t" + e.Message + "\nStack Trace:\n" + e.StackTrace + "";                    
                }
            }

            try
            {
                // Shell execution must be off for output redirection to work, so processToStart
                // must name an executable that can be found directly. Only standard output is
                // captured; standard error is not redirected.
                ProcessStartInfo procStartInfo = new ProcessStartInfo(processToStart, processArguments);
                procStartInfo.RedirectStandardOutput = true;
                procStartInfo.UseShellExecute = false;
                procStartInfo.CreateNoWindow = true;
                Process process = new Process();

                process.StartInfo = procStartInfo;
                process.Start();

                // Do not wait for the child process to exit before
                // reading to the end of its redirected stream.
                stringOutput = process.StandardOutput.ReadToEnd();
                // Reading to the end before waiting matters: waiting first can deadlock once the
                // child fills the output pipe and blocks on writing.
                process.WaitForExit();
                process.Close();
            }
            catch (System.Exception e)
            {
                // A program that can't be found or started ends up here, and the error text is
                // returned in place of the output.
                stringOutput = "Error: Method (" + e.TargetSite + ") caused exception.\n " +
                                "\t" + e.Message + "\nStack Trace:\n" + e.StackTrace + "";
            }

            return stringOutput;
        }

        /// <summary>
        /// Method to return the lines of a .log or .txt file. If maxSize is given and smaller than the file, only the last maxSize bytes are read.
        /// </summary>
        /// <param name="filePath">The log file to read.</param>
        /// <param name="maxSize">The maximum number of bytes to read from the end of the file, 0 for the whole file.</param>
        /// <returns></returns>
        public static string[] getLogFileContents(string filePath, long maxSize = 0)
        {
            try
            {
                // The extension check is case-sensitive, so "app.LOG" is rejected. Every failure
                // in this method comes back as a one-element array holding the error text.
                if (!filePath.EndsWith(".log") && !filePath.EndsWith(".txt"))
                {
                    throw new System.Exception("Logfile given must end with .txt or .log.");
                }

                // Any ".\" or "\." fragment rejects the path, which also rules out relative paths
                // such as ".\app.log" and folders whose names start with a dot.
                if (filePath.Contains("..\\") || filePath.Contains(".\\") || filePath.Contains("\\..") || filePath.Contains("\\."))
                {
                    throw new System.Exception("Logfile given contains invalid pathing.");
                }

                if (!File.Exists(filePath))
                {
                    throw new System.Exception("Filepath given does not exist.");
                }
            }
            catch (System.Exception e)
            {
                return new string[] { "Error: Method (" + e.TargetSite + ") caused exception.\n " +
                    "\t" + e.Message + "\nStack Trace:\n" + e.StackTrace + "" };
            }

            try
            {
                FileInfo fi = new FileInfo(filePath);
                long fileSize = fi.Length;
                // Tail reading applies only when maxSize is nonzero and smaller than the file. A
                // 10,000-byte file with maxSize 4,096 seeks to byte 5,904, while maxSize 0 or
                // 20,000 reads everything.
                bool readTailOnly = !(maxSize == 0 || maxSize >= fileSize);
                List<string> returnList = new List<string>();

                // Sharing read/write lets the method read a log that another process still has
                // open for writing.
                FileStream fs = fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (readTailOnly)
                {
                    // The seek lands on a byte count, not a line start, so the first returned line
                    // may be the tail end of a longer line.
                    fs.Seek(-maxSize, SeekOrigin.End);
                }

                // Disposing the reader also closes fs, so the later Close has nothing left to
                // release.
                using (StreamReader sr = new StreamReader(fs))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        returnList.Add(line);
                    }
                }

                fs.Close();
                return returnList.ToArray();
            }
            catch (System.Exception ex)
            {
                return new string[] { "Error: Method (" + ex.TargetSite + ") caused exception.\n " +
                    "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "" };
            }
        }

        /// <summary>
        /// Method to get file attributes from a directory with comma & file size conversion.
        /// </summary>
        /// <param name="path">The path to look in.</param>
        /// <param name="file">The file(s) to look at.</param>
        /// <returns></returns>
        public static string[] getFileInfo(string path, string file)
        {
            List<string> returnList = new List<string>();
            IEnumerable<FileInfo> filesToProcess = null; 

            // if you enter an * or a *.* in to the file box, we need to list all files and do a "MakeCustomInfoFileListing", otherwise
            // we've got a specific file to grab information from.
            if (file.Contains('*'))
            {
                // The prefix and suffix wildcard forms are matched by hand and ignore case; other
                // star patterns are left to the framework.
                DirectoryInfo di = new DirectoryInfo(path);

                if (file == "*")
                {
                    filesToProcess = from f in di.EnumerateFiles() select f;
                }
                else if (file.EndsWith("*"))
                {
                    // Trailing-star form: "Setup*" becomes "setup " after the star is replaced,
                    // then "setup" after trimming, and matches names that start with it.
                    file = (file.Replace('*', ' ')).TrimEnd().ToLower();
                    filesToProcess = from f in di.EnumerateFiles() where f.Name.ToLower().StartsWith(file) select f;
                }
                else if (file.StartsWith("*"))
                {
                    // Leading-star form: "*.LOG" becomes ".log" and matches names ending with it
                    // in any case.
                    file = (file.Replace('*', ' ')).TrimStart().ToLower();
                    filesToProcess = from f in di.EnumerateFiles() where f.Name.ToLower().EndsWith(file) select f;
                }
                else
                {
                    // A star in the middle, as in "app*.txt", goes to the framework's own
                    // search-pattern matching.
                    filesToProcess = di.EnumerateFiles(file);
                }

                foreach (FileInfo f in filesToProcess)
                {
                    // Each file has its own try, so one unreadable or vanished file adds an error
                    // line and the rest are still listed.
                    try
                    {
                        // Seems the file info doesn't provide file version number or comments, we will need to get that from another method, Path.GetFullPath() this gives us the full path that we need for the shell object to run. Except it dosen't in this case...why is the file version so different?

                        returnList.AddRange(enumFileInformation(Path.Combine(path, f.Name)));
                    }
                    catch (System.Exception ex)
                    {
                        returnList.Add("Error: Method (" + ex.TargetSite + ") caused exception.\n " +
                            "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "");
                    }
                }
            }
            else
            {
                try
                {
                    // A name without a star is treated as one file. If it doesn't exist,
                    // enumFileInformation throws and the result is a single error line.
                    returnList.AddRange(enumFileInformation(Path.Combine(path, file)));
                }
                catch (System.Exception ex)
                {
                    returnList.Add("Error: Method (" + ex.TargetSite + ") caused exception.\n " +
                        "\t" + ex.Message + "\nStack Trace:\n" + ex.StackTrace + "");
                }
            }

            return returnList.ToArray();
         }

        /// <summary>
        /// Method to enumerate the information about a given file on the system.
        /// </summary>
        /// <param name="fileToOpen">Filepath that we wish to enumerate information on.</param>
        /// <returns></returns>
        private static string[] enumFileInformation(string fileToOpen)
        {
            FileInfo fi = new FileInfo(fileToOpen);

            if (!fi.Exists)
            {
                throw new System.Exception("File (" + fileToOpen + ") does not exist.");
            }

            // Opening and immediately closing the file acts as a readability probe. A file locked
            // against reading throws here, before any detail line is built, and the caller turns
            // that into an error line.
            FileStream fs = fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            if (fs != null)
                fs.Close();

            // Version fields come from the file's version resource. A file without one, such as a
            // text file, gives empty Company, Comments, Version and Description values.
            FileVersionInfo fviTemp = FileVersionInfo.GetVersionInfo(fileToOpen);
            List<string> fileDetails = new List<string>();
            fileDetails.Add("File: " + fileToOpen);
            fileDetails.Add("Created Time=" + fi.CreationTimeUtc);
            fileDetails.Add("Last Modified=" + fi.LastWriteTime);
            fileDetails.Add("Company=" + fviTemp.CompanyName);
            fileDetails.Add("Comments=" + fviTemp.Comments);
            fileDetails.Add("Version=" + fviTemp.FileVersion);
            fileDetails.Add("Size=" + WinSigShared.bytesToSize(fi.Length));
            fileDetails.Add("Description=" + fviTemp.FileDescription);

            return fileDetails.ToArray();
        }

        // Here be internal functions used to do shit.
        /// <summary>
        /// Private method to return the actual values from the registry.
        /// </summary>
        /// <param name="node">Node to query.</param>
        /// <param name="value">Value in the node to query. ALL will return every value.</param>
        /// <returns></returns>
        private static string[] returnRegistryInformation(RegistryKey node, string value)
        {

            // A key with neither values nor subkeys yields one message line instead of rows. A
            // null key throws here, and getRegistryValue catches that.
            if (node.ValueCount == 0 && node.SubKeyCount == 0)
            {
                return new string[] { node.Name + " contains no values." };
            }

            List<string> returnString = new List<string>();
            string returnValue;

            // Check for subkeys, and run them through this method. Otherwise we won't get the values in them.
            if (node.SubKeyCount > 0)
            {
                // Recursion is depth-first and lists a key's subkeys before its own values, so
                // rows from deeper keys come first. The whole subtree under the requested key is
                // walked.
                string[] subKeyNames = node.GetSubKeyNames();
                foreach (string nodeName in subKeyNames)
                {
                    // Each subkey is disposed once its subtree has been read, so only one handle
                    // per level stays open at a time.
                    using (RegistryKey subKey = node.OpenSubKey(nodeName))
                    {
                        returnString.AddRange(returnRegistryInformation(subKey, value));
                    }
                }
            }

            if (node.ValueCount > 0)
            {
                // The ALL branch lists every value of every key walked. Otherwise the same value
                // name is looked up in each key, and keys without it add nothing.
                if (value == "ALL")
                {
                    string[] valNames = node.GetValueNames();

                    foreach (string valueName in valNames)
                    {
                        // The kind is compared by its enum name. Binary, String and MultiString
                        // values go through convRegValueToHTMLString; other kinds such as DWord,
                        // QWord and ExpandString use plain ToString.
                        string regValueType = node.GetValueKind(valueName).ToString();
                        if (regValueType == "Binary")
                        {
                            returnValue = convRegValueToHTMLString((byte[])node.GetValue(valueName));
                        }
                        else if (regValueType == "String")
                        {
                            returnValue = convRegValueToHTMLString((string)node.GetValue(valueName));
                        }
                        else if (regValueType == "MultiString")
                        {
                            // Multi-string parts are joined before conversion, so {"a","b"}
                            // becomes "a; b".
                            returnValue = convRegValueToHTMLString(String.Join("; ", (string[])node.GetValue(valueName)));
                        }
                        else
                        {
                            returnValue = node.GetValue(valueName).ToString();
                        }

                        // Since we delimit things with comma's to display it in a list, this will destory registry values that have comma's in them.
                        // To negate this, we just replace the comma with the unicode character representation, which is %44.
                        returnValue = returnValue.Replace(",", "%44");

                        // Row order matches the header added by getRegistryValue: key, value name,
                        // data, kind. Concatenating node writes the key's full name.
                        returnString.Add(node + "," + valueName + "," + returnValue + "," + regValueType);
                    }
                }
                else
                {
                    // Since we delimit things with comma's to display it in a list, this will destory registry values that have comma's in them.
                    // To negate this, we just replace the comma with the unicode character representation, which is %44.
                    object valueData = node.GetValue(value);
                    // A missing value returns null and adds no row. Found data skips the HTML
                    // conversion and only has its commas replaced.
                    if (valueData != null)
                    {
                        returnString.Add(node + "," + value + "," + valueData.ToString().Replace(",", "%44") + "," + node.GetValueKind(value));
                    }
                }
            }

            // Reached only for a key without subkeys whose values don't include the requested
            // name, because each subkey call always returns at least one line.
            if (returnString.Count == 0)
            {
                returnString.Add(node.Name + " contains no values or values can not be returned.");
            }

            return returnString.ToArray();
        }

        /// <summary>
        /// Internal method to return a Registry string converted to an HTML type string.
        /// </summary>
        /// <param name="regValue">Registry value as a string.</param>
        /// <returns></returns>
        private static string convRegValueToHTMLString(string regValue)
        {
            // Turns the text into UTF-16 bytes and decodes them again with the same encoding, so
            // strings and binary values share the byte-array path and the characters come back
            // unchanged.
            return convRegValueToHTMLString(Encoding.Unicode.GetBytes(regValue), Encoding.Unicode);
        }

        /// <summary>
        /// Internal method to return a Registry string converted to an HTML type string.
        /// </summary>
        /// <param name="regValue">Registry value as a byte array.</param>
        /// <param name="encoding">How the bytes make characters; each byte is one character when none is given.</param>
        /// <returns></returns>
        private static string convRegValueToHTMLString(byte[] regValue, Encoding encoding = null)
        {
            // Binary data from returnRegistryInformation arrives without an encoding and is
            // decoded with the fixed fallback code page.
            char[] chars = (encoding ?? Encoding.GetEncoding(28591)).GetChars(regValue);
            string[] charArr = new string[chars.Length];

            // Convert the ascii characters to unicode strings.
            // This code actually doubles the size of the file...
            for (var i = 0; i < chars.Length; i++)
            {
                int c = Convert.ToInt32(chars[i]);
                // Characters above 127 become decimal character references and NUL becomes a
                // space. For example, "café" gives "caf&#233;", and a trailing NUL in a registry
                // string gives a trailing space. All other ASCII characters, commas included, pass
                // through unchanged.
                if (c > 127)
                {
                    charArr[i] = "&#" + c + ";";
                }
                else
                {
                    if (c <= 0)
                    {
                        charArr[i] = " ";
                    }
                    else
                    {
                        charArr[i] = chars[i].ToString();
                    }
                }
            }

            return String.Join("", charArr);
        }
    }
}
