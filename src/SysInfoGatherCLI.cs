/*
 * Runs the settings-driven collection without a user interface and writes the result to a
 * compressed file. The constructor loads the settings file into WinSigShared's shared settings
 * list, which evaluate then reads, so construction must come before doEvaluation, and doEvaluation
 * before saveFile if the file is to contain anything. Each section's results are converted to HTML
 * and appended to one of the string fields, error lines go to errorInfo, and getContentsForSaving
 * joins them all under section markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WinSIG.HelperClasses;

namespace WinSIG
{
	public class SysInfoGatherCLI
	{
		private string systemInfo = "";
		private string processInfo = "";
		private string registryInfo = "";
		private string commandInfo = "";
		private string logFileInfo = "";
		private string errorInfo = "";

		public SysInfoGatherCLI(string settingsFilePath)
		{
			settingsFilePath = WinSigShared.getEnvironmentVar(settingsFilePath);
			WinSigShared.getSettingsFromFile(settingsFilePath);
		}

		public void doEvaluation()
		{
			// Sections are collected in the order they are written out, tab 5 before tab 4.
			// Calling doEvaluation twice appends a second copy to each field, since the fields are
			// only ever added to.
			evaluate("displayTab1");
			evaluate("displayTab2");
			evaluate("displayTab3");
			evaluate("displayTab5");
			evaluate("displayTab4");
		}

		private void evaluate(string section)
		{
			// Find the setting based on section given.
			int i = WinSigShared.findSettingLocation(section);
			// findSettingLocation's result is used directly as an index into
			// WinSigShared.myApplicationSettings.
			settingsXMLReader.QuerySettings s = WinSigShared.myApplicationSettings[i];

			List<string> returnList = new List<string>();
			string[] parseErrors = null;

			// A lot of commands will return errors, so we seperate them and record them in errorInfo.
			if (s.enabled)
			{
				if (s.coreOptions != null)
				{
					// parseErrors is passed by ref through every call, and whatever it holds
					// afterwards is written to errorInfo below. A disabled section still calls
					// convStringToHTML, with an empty list.
					returnList.AddRange(WinSigShared.parseForErrors(WinSigShared.parseCoreOptions(s.coreOptions), ref parseErrors));
				}

				if (s.wmiQueriesToRun != null)
				{
					returnList.AddRange(WinSigShared.parseForErrors(WinSigShared.parseWmiQueries(s.wmiQueriesToRun), ref parseErrors));
				}

				if (s.registryEntriesToGather != null)
				{
					returnList.AddRange(WinSigShared.parseForErrors(WinSigShared.parseRegistryQueries(s.registryEntriesToGather), ref parseErrors));
				}

				if (s.cmdToRun != null)
				{
					returnList.AddRange(WinSigShared.parseForErrors(WinSigShared.parseCmdQueries(s.cmdToRun), ref parseErrors));
				}

				if (s.logFilesToGather != null)
				{
					returnList.AddRange(WinSigShared.parseForErrors(WinSigShared.parseLogFiles(s.logFilesToGather), ref parseErrors));
				}

				if (s.fileEnumSettings != null)
				{
					returnList.AddRange(WinSigShared.parseForErrors(WinSigShared.parseFileEnum(s.fileEnumSettings), ref parseErrors));
				}
			}

			// A section name other than these five still gathers its data, but only its errors are
			// kept.
			switch (section)
			{
				case "displayTab1":
					systemInfo += WinSigShared.convStringToHTML(returnList.ToArray());
					break;
				case "displayTab2":
					processInfo += WinSigShared.convStringToHTML(returnList.ToArray());
					break;
				case "displayTab3":
					registryInfo += WinSigShared.convStringToHTML(returnList.ToArray());
					break;
				case "displayTab5":
					commandInfo += WinSigShared.convStringToHTML(returnList.ToArray());
					break;
				case "displayTab4":
					logFileInfo += WinSigShared.convStringToHTML(returnList.ToArray());
					break;
				default:
					break;
			}

			if (parseErrors != null)
			{
				foreach (string parseError in parseErrors)
				{
					// Errors are HTML-encoded here, one per line, while section data is converted
					// by convStringToHTML instead.
					errorInfo += System.Net.WebUtility.HtmlEncode(parseError) + "\n";
				}
			}
		}

		public void saveFile(string outputFile)
		{
			outputFile = WinSigShared.getEnvironmentVar(outputFile);
			// An empty path after getEnvironmentVar skips saving without any message. Otherwise
			// ".tgz" is appended unless it is already present in any case, so "report" becomes
			// "report.tgz" and "out.TGZ" is kept.
			if (outputFile != "")
			{
				if (!outputFile.ToLower().EndsWith(".tgz"))
				{
					outputFile += ".tgz";
				}

				string contents = getContentsForSaving();
				WinSigShared.compressStringToFile(outputFile, contents);	
			}
		}

		
		private string getContentsForSaving()
		{
			string saveFileContents = "";

			// Each block starts with a <displayTabN> or <errors> marker and a blank line, in the
			// same order doEvaluation fills the fields.
			saveFileContents += "<displayTab1>\n\n";
			saveFileContents += systemInfo;
			saveFileContents += "\n\n<displayTab2>\n\n";
			saveFileContents += processInfo;
			saveFileContents += "\n\n<displayTab3>\n\n";
			saveFileContents += registryInfo;
			saveFileContents += "\n\n<displayTab5>\n\n";
			saveFileContents += commandInfo;
			saveFileContents += "\n\n<displayTab4>\n\n";
			saveFileContents += logFileInfo;
			saveFileContents += "\n\n<errors>\n\n";
			saveFileContents += errorInfo;

			return saveFileContents;
		}
	}
}
