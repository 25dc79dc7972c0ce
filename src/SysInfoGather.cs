/*
 * Builds a window that shows gathered machine information as HTML in six browser tabs, each tab
 * having its own Evaluate menu entry. At start-up every browser is pointed at a blank page. A
 * settings file then sets tab titles and visibility, and WinSigShared loads the queries to run
 * from the same file. evaluate() runs a section's queries through the WinSigShared parsers and
 * rewrites the matching browser. All errors pile up in the errorPage string, which is redrawn on
 * the error tab. Saving joins every browser's DocumentText behind section markers and writes it to
 * a .tgz file; opening decompresses with GZip and splits on those same markers.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Management;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WinSIG.HelperClasses;

namespace WinSIG
{
    /// <summary>
    /// A form whose shared state is the six browsers and the errorPage text. The Evaluate menu's
    /// Visible flag also acts as the switch for whether evaluation may run at all.
    /// </summary>
    internal class SysInfoGather : Form
    {
        // keep components container
        private System.ComponentModel.IContainer components;

        private TableLayoutPanel tableLayoutPanel1; // base panel

        private TabControl appCenterAreaTabSheet; //holds the displayed information from gathering
        
        private TabPage systemInfoTab; //system information tab holder
        private TabPage procInfoTab; //process information tab
        private TabPage cmdOutputTab; //commands tab
        private TabPage registryInfoTab; //registry information tab
        private TabPage logFileInfoTab; //log file tab
        
        private Panel panel1; // panel for menu

        //MenuStrip variables
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem evaluateToolStripMenuItem;
        private ToolStripMenuItem evaluateAllToolStripMenuItem;
        private ToolStripMenuItem evaluateSystemInfoToolStripMenuItem;
        private ToolStripMenuItem evaluateRegistryInfoToolStripMenuItem;
        private ToolStripMenuItem evaluateCommandsToolStripMenuItem;
        private ToolStripMenuItem evaluateLogFilesToolStripMenuItem;
        private ToolStripMenuItem evaluateProcessesToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;

        //tab control and tab variables
        private WebBrowser systemInformationBrowser;
        private WebBrowser procInformationBrowser;
        private WebBrowser regInfoBrowser;
        private WebBrowser cmdInfoBrowser;
        private WebBrowser logFileBrowser;
        /// <summary>
        /// Has no Evaluate menu entry; its browser shows either the accumulated errorPage or the
        /// errors section of an opened file.
        /// </summary>
        private TabPage errorTab;
        /// <summary>
        /// Every displayErrorOnPage call rewrites this browser in full from errorPage, so anything
        /// written here by other paths is replaced on the next error.
        /// </summary>
        private WebBrowser errorInfoBrowser;

        //status bar
        private TextBox statusBar;

        //file dialog boxes
        private SaveFileDialog saveFileDialog1;
        /// <summary>
        /// Picks the .tgz file that openFile decompresses and splits back into the tabs.
        /// </summary>
        private OpenFileDialog openFileDialog1;

        //other menu items
        private ToolStripMenuItem clearScreensToolStripMenuItem;
        /// <summary>
        /// Shared by all six browsers. It is created with the components container, so Dispose
        /// releases it through that container.
        /// </summary>
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem copyMenuItem;
        private ToolStripMenuItem selectAllMenuItem;
        private ToolStripMenuItem loadSettingsMenuItem;
        /// <summary>
        /// Chooses a replacement settings file for loadNewSettings.
        /// </summary>
        private OpenFileDialog openSettingsFileDialog;

        //other variables
        private string errorPage;

        /// <summary>
        /// Override dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only items registered with the components container, here the context menu, are
            // released on this step; the child controls are disposed by the base Form through its
            // Controls collection.
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Initialize component
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.statusBar = new System.Windows.Forms.TextBox();
            this.appCenterAreaTabSheet = new System.Windows.Forms.TabControl();
            this.systemInfoTab = new System.Windows.Forms.TabPage();
            this.systemInformationBrowser = new System.Windows.Forms.WebBrowser();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.procInfoTab = new System.Windows.Forms.TabPage();
            this.procInformationBrowser = new System.Windows.Forms.WebBrowser();
            this.registryInfoTab = new System.Windows.Forms.TabPage();
            this.regInfoBrowser = new System.Windows.Forms.WebBrowser();
            this.logFileInfoTab = new System.Windows.Forms.TabPage();
            this.logFileBrowser = new System.Windows.Forms.WebBrowser();
            this.cmdOutputTab = new System.Windows.Forms.TabPage();
            this.cmdInfoBrowser = new System.Windows.Forms.WebBrowser();
            this.errorTab = new System.Windows.Forms.TabPage();
            this.errorInfoBrowser = new System.Windows.Forms.WebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearScreensToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluateAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluateSystemInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluateProcessesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluateRegistryInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluateLogFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluateCommandsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.openSettingsFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.tableLayoutPanel1.SuspendLayout();
            this.appCenterAreaTabSheet.SuspendLayout();
            this.systemInfoTab.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.procInfoTab.SuspendLayout();
            this.registryInfoTab.SuspendLayout();
            this.logFileInfoTab.SuspendLayout();
            this.cmdOutputTab.SuspendLayout();
            this.errorTab.SuspendLayout();
            this.panel1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.statusBar, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.appCenterAreaTabSheet, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 90F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(935, 592);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // statusBar
            // 
            this.statusBar.BackColor = System.Drawing.SystemColors.MenuBar;
            this.statusBar.Cursor = System.Windows.Forms.Cursors.Default;
            this.statusBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusBar.Location = new System.Drawing.Point(3, 564);
            this.statusBar.Name = "statusBar";
            this.statusBar.ReadOnly = true;
            this.statusBar.ShortcutsEnabled = false;
            this.statusBar.Size = new System.Drawing.Size(929, 20);
            this.statusBar.TabIndex = 3;
            // 
            // appCenterAreaTabSheet
            // 
            this.appCenterAreaTabSheet.Controls.Add(this.systemInfoTab);
            this.appCenterAreaTabSheet.Controls.Add(this.procInfoTab);
            this.appCenterAreaTabSheet.Controls.Add(this.registryInfoTab);
            this.appCenterAreaTabSheet.Controls.Add(this.logFileInfoTab);
            this.appCenterAreaTabSheet.Controls.Add(this.cmdOutputTab);
            this.appCenterAreaTabSheet.Controls.Add(this.errorTab);
            this.appCenterAreaTabSheet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.appCenterAreaTabSheet.Location = new System.Drawing.Point(3, 32);
            this.appCenterAreaTabSheet.Name = "appCenterAreaTabSheet";
            this.appCenterAreaTabSheet.SelectedIndex = 0;
            this.appCenterAreaTabSheet.Size = new System.Drawing.Size(929, 526);
            this.appCenterAreaTabSheet.TabIndex = 0;
            // 
            // systemInfoTab
            // 
            this.systemInfoTab.Controls.Add(this.systemInformationBrowser);
            this.systemInfoTab.Location = new System.Drawing.Point(4, 22);
            this.systemInfoTab.Name = "systemInfoTab";
            this.systemInfoTab.Padding = new System.Windows.Forms.Padding(3);
            this.systemInfoTab.Size = new System.Drawing.Size(921, 500);
            this.systemInfoTab.TabIndex = 0;
            this.systemInfoTab.Text = "System Information";
            this.systemInfoTab.UseVisualStyleBackColor = true;
            // 
            // systemInformationBrowser
            // 
            this.systemInformationBrowser.AllowNavigation = false;
            this.systemInformationBrowser.ContextMenuStrip = this.contextMenuStrip1;
            this.systemInformationBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.systemInformationBrowser.IsWebBrowserContextMenuEnabled = false;
            this.systemInformationBrowser.Location = new System.Drawing.Point(3, 3);
            this.systemInformationBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.systemInformationBrowser.Name = "systemInformationBrowser";
            this.systemInformationBrowser.Size = new System.Drawing.Size(915, 494);
            this.systemInformationBrowser.TabIndex = 0;
            this.systemInformationBrowser.WebBrowserShortcutsEnabled = false;
            this.systemInformationBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.browser_PreviewKeyDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.BackColor = System.Drawing.SystemColors.Menu;
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyMenuItem,
            this.selectAllMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(123, 48);
            this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
            // 
            // copyMenuItem
            // 
            this.copyMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.copyMenuItem.Name = "copyMenuItem";
            this.copyMenuItem.Size = new System.Drawing.Size(122, 22);
            this.copyMenuItem.Text = "Copy...";
            // 
            // selectAllMenuItem
            // 
            this.selectAllMenuItem.Name = "selectAllMenuItem";
            this.selectAllMenuItem.Size = new System.Drawing.Size(122, 22);
            this.selectAllMenuItem.Text = "Select All";
            // 
            // procInfoTab
            // 
            this.procInfoTab.Controls.Add(this.procInformationBrowser);
            this.procInfoTab.Location = new System.Drawing.Point(4, 22);
            this.procInfoTab.Name = "procInfoTab";
            this.procInfoTab.Padding = new System.Windows.Forms.Padding(3);
            this.procInfoTab.Size = new System.Drawing.Size(921, 500);
            this.procInfoTab.TabIndex = 1;
            this.procInfoTab.Text = "Process Information";
            this.procInfoTab.UseVisualStyleBackColor = true;
            // 
            // procInformationBrowser
            // 
            this.procInformationBrowser.AllowNavigation = false;
            this.procInformationBrowser.ContextMenuStrip = this.contextMenuStrip1;
            this.procInformationBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.procInformationBrowser.IsWebBrowserContextMenuEnabled = false;
            this.procInformationBrowser.Location = new System.Drawing.Point(3, 3);
            this.procInformationBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.procInformationBrowser.Name = "procInformationBrowser";
            this.procInformationBrowser.Size = new System.Drawing.Size(915, 494);
            this.procInformationBrowser.TabIndex = 0;
            this.procInformationBrowser.WebBrowserShortcutsEnabled = false;
            this.procInformationBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.browser_PreviewKeyDown);
            // 
            // registryInfoTab
            // 
            this.registryInfoTab.Controls.Add(this.regInfoBrowser);
            this.registryInfoTab.Location = new System.Drawing.Point(4, 22);
            this.registryInfoTab.Name = "registryInfoTab";
            this.registryInfoTab.Size = new System.Drawing.Size(921, 500);
            this.registryInfoTab.TabIndex = 3;
            this.registryInfoTab.Text = "Registry Information";
            this.registryInfoTab.UseVisualStyleBackColor = true;
            // 
            // regInfoBrowser
            // 
            this.regInfoBrowser.ContextMenuStrip = this.contextMenuStrip1;
            this.regInfoBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.regInfoBrowser.IsWebBrowserContextMenuEnabled = false;
            this.regInfoBrowser.Location = new System.Drawing.Point(0, 0);
            this.regInfoBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.regInfoBrowser.Name = "regInfoBrowser";
            this.regInfoBrowser.Size = new System.Drawing.Size(921, 500);
            this.regInfoBrowser.TabIndex = 0;
            this.regInfoBrowser.WebBrowserShortcutsEnabled = false;
            this.regInfoBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.browser_PreviewKeyDown);
            // 
            // logFileInfoTab
            // 
            this.logFileInfoTab.Controls.Add(this.logFileBrowser);
            this.logFileInfoTab.Location = new System.Drawing.Point(4, 22);
            this.logFileInfoTab.Name = "logFileInfoTab";
            this.logFileInfoTab.Size = new System.Drawing.Size(921, 500);
            this.logFileInfoTab.TabIndex = 4;
            this.logFileInfoTab.Text = "Log File Information";
            this.logFileInfoTab.UseVisualStyleBackColor = true;
            // 
            // logFileBrowser
            // 
            this.logFileBrowser.AllowNavigation = false;
            this.logFileBrowser.ContextMenuStrip = this.contextMenuStrip1;
            this.logFileBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logFileBrowser.IsWebBrowserContextMenuEnabled = false;
            this.logFileBrowser.Location = new System.Drawing.Point(0, 0);
            this.logFileBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.logFileBrowser.Name = "logFileBrowser";
            this.logFileBrowser.Size = new System.Drawing.Size(921, 500);
            this.logFileBrowser.TabIndex = 0;
            this.logFileBrowser.WebBrowserShortcutsEnabled = false;
            this.logFileBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.browser_PreviewKeyDown);
            // 
            // cmdOutputTab
            // 
            this.cmdOutputTab.Controls.Add(this.cmdInfoBrowser);
            this.cmdOutputTab.Location = new System.Drawing.Point(4, 22);
            this.cmdOutputTab.Name = "cmdOutputTab";
            this.cmdOutputTab.Size = new System.Drawing.Size(921, 500);
            this.cmdOutputTab.TabIndex = 2;
            this.cmdOutputTab.Text = "Misc. Output";
            this.cmdOutputTab.UseVisualStyleBackColor = true;
            // 
            // cmdInfoBrowser
            // 
            this.cmdInfoBrowser.AllowNavigation = false;
            this.cmdInfoBrowser.ContextMenuStrip = this.contextMenuStrip1;
            this.cmdInfoBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmdInfoBrowser.IsWebBrowserContextMenuEnabled = false;
            this.cmdInfoBrowser.Location = new System.Drawing.Point(0, 0);
            this.cmdInfoBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.cmdInfoBrowser.Name = "cmdInfoBrowser";
            this.cmdInfoBrowser.Size = new System.Drawing.Size(921, 500);
            this.cmdInfoBrowser.TabIndex = 0;
            this.cmdInfoBrowser.WebBrowserShortcutsEnabled = false;
            this.cmdInfoBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.browser_PreviewKeyDown);
            // 
            // errorTab
            // 
            this.errorTab.Controls.Add(this.errorInfoBrowser);
            this.errorTab.Location = new System.Drawing.Point(4, 22);
            this.errorTab.Name = "errorTab";
            this.errorTab.Size = new System.Drawing.Size(921, 500);
            this.errorTab.TabIndex = 6;
            this.errorTab.Text = "Errors";
            this.errorTab.UseVisualStyleBackColor = true;
            // 
            // errorInfoBrowser
            // 
            this.errorInfoBrowser.AllowNavigation = false;
            this.errorInfoBrowser.ContextMenuStrip = this.contextMenuStrip1;
            this.errorInfoBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorInfoBrowser.IsWebBrowserContextMenuEnabled = false;
            this.errorInfoBrowser.Location = new System.Drawing.Point(0, 0);
            this.errorInfoBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.errorInfoBrowser.Name = "errorInfoBrowser";
            this.errorInfoBrowser.Size = new System.Drawing.Size(921, 500);
            this.errorInfoBrowser.TabIndex = 0;
            this.errorInfoBrowser.WebBrowserShortcutsEnabled = false;
            this.errorInfoBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.browser_PreviewKeyDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.menuStrip1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(929, 23);
            this.panel1.TabIndex = 1;
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.MenuBar;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.evaluateToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(929, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.loadSettingsMenuItem,
            this.saveAsToolStripMenuItem,
            this.clearScreensToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Alt;
            this.fileToolStripMenuItem.ShowShortcutKeys = false;
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.openToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // loadSettingsMenuItem
            // 
            this.loadSettingsMenuItem.BackColor = System.Drawing.SystemColors.Menu;
            this.loadSettingsMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.loadSettingsMenuItem.Name = "loadSettingsMenuItem";
            this.loadSettingsMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.loadSettingsMenuItem.Size = new System.Drawing.Size(194, 22);
            this.loadSettingsMenuItem.Text = "Load Settings...";
            this.loadSettingsMenuItem.Click += new System.EventHandler(this.loadSettingsMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.saveAsToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.saveAsToolStripMenuItem.Text = "Save...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // clearScreensToolStripMenuItem
            // 
            this.clearScreensToolStripMenuItem.BackColor = System.Drawing.SystemColors.Menu;
            this.clearScreensToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.clearScreensToolStripMenuItem.Name = "clearScreensToolStripMenuItem";
            this.clearScreensToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Alt;
            this.clearScreensToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.clearScreensToolStripMenuItem.Text = "Clear Screens";
            this.clearScreensToolStripMenuItem.Click += new System.EventHandler(this.clearScreensToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.exitToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt;
            this.exitToolStripMenuItem.ShowShortcutKeys = false;
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // evaluateToolStripMenuItem
            // 
            this.evaluateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.evaluateAllToolStripMenuItem,
            this.evaluateSystemInfoToolStripMenuItem,
            this.evaluateProcessesToolStripMenuItem,
            this.evaluateRegistryInfoToolStripMenuItem,
            this.evaluateLogFilesToolStripMenuItem,
            this.evaluateCommandsToolStripMenuItem});
            this.evaluateToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.evaluateToolStripMenuItem.Name = "evaluateToolStripMenuItem";
            this.evaluateToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.E | System.Windows.Forms.Keys.Alt;
            this.evaluateToolStripMenuItem.ShowShortcutKeys = false;
            this.evaluateToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.evaluateToolStripMenuItem.Text = "Evaluate";
            // 
            // evaluateAllToolStripMenuItem
            // 
            this.evaluateAllToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.evaluateAllToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.evaluateAllToolStripMenuItem.Name = "evaluateAllToolStripMenuItem";
            this.evaluateAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.evaluateAllToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.evaluateAllToolStripMenuItem.Text = "Evaluate All";
            this.evaluateAllToolStripMenuItem.Click += new System.EventHandler(this.evaluateAllToolStripMenuItem_Click);
            // 
            // evaluateSystemInfoToolStripMenuItem
            // 
            this.evaluateSystemInfoToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.evaluateSystemInfoToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.evaluateSystemInfoToolStripMenuItem.Name = "evaluateSystemInfoToolStripMenuItem";
            this.evaluateSystemInfoToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.evaluateSystemInfoToolStripMenuItem.Text = "Evaluate System Info";
            this.evaluateSystemInfoToolStripMenuItem.Click += new System.EventHandler(this.evaluateSystemInfoToolStripMenuItem_Click);
            // 
            // evaluateProcessesToolStripMenuItem
            // 
            this.evaluateProcessesToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.evaluateProcessesToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.evaluateProcessesToolStripMenuItem.Name = "evaluateProcessesToolStripMenuItem";
            this.evaluateProcessesToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.evaluateProcessesToolStripMenuItem.Text = "Evaluate Processes";
            this.evaluateProcessesToolStripMenuItem.Click += new System.EventHandler(this.evaluateProcessesToolStripMenuItem_Click);
            // 
            // evaluateRegistryInfoToolStripMenuItem
            // 
            this.evaluateRegistryInfoToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.evaluateRegistryInfoToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.evaluateRegistryInfoToolStripMenuItem.Name = "evaluateRegistryInfoToolStripMenuItem";
            this.evaluateRegistryInfoToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.evaluateRegistryInfoToolStripMenuItem.Text = "Evaluate Registry Info";
            this.evaluateRegistryInfoToolStripMenuItem.Click += new System.EventHandler(this.evaluateRegistryInfoToolStripMenuItem_Click);
            // 
            // evaluateLogFilesToolStripMenuItem
            // 
            this.evaluateLogFilesToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.evaluateLogFilesToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.evaluateLogFilesToolStripMenuItem.Name = "evaluateLogFilesToolStripMenuItem";
            this.evaluateLogFilesToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.evaluateLogFilesToolStripMenuItem.Text = "Evaluate Log Files";
            this.evaluateLogFilesToolStripMenuItem.Click += new System.EventHandler(this.evaluateLogFilesToolStripMenuItem_Click);
            // 
            // evaluateCommandsToolStripMenuItem
            // 
            this.evaluateCommandsToolStripMenuItem.BackColor = System.Drawing.SystemColors.MenuBar;
            this.evaluateCommandsToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.evaluateCommandsToolStripMenuItem.Name = "evaluateCommandsToolStripMenuItem";
            this.evaluateCommandsToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.evaluateCommandsToolStripMenuItem.Text = "Evaluate Misc. Output";
            this.evaluateCommandsToolStripMenuItem.Click += new System.EventHandler(this.evaluateCommandsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Alt;
            this.helpToolStripMenuItem.ShowShortcutKeys = false;
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
            this.helpToolStripMenuItem.Text = "Help...";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "tgz";
            this.saveFileDialog1.FileName = "myInformation";
            this.saveFileDialog1.Filter = "TGZ Files|*.tgz";
            this.saveFileDialog1.InitialDirectory = "%userprofile%";
            this.saveFileDialog1.SupportMultiDottedExtensions = true;
            this.saveFileDialog1.Title = "Save System Information";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "myInformation.tgz";
            this.openFileDialog1.Filter = "TGZ Files|*.tgz";
            this.openFileDialog1.ReadOnlyChecked = true;
            this.openFileDialog1.SupportMultiDottedExtensions = true;
            this.openFileDialog1.Title = "Select file to open...";
            // 
            // openSettingsFileDialog
            // 
            this.openSettingsFileDialog.FileName = "settings.xml";
            this.openSettingsFileDialog.Filter = "XML Files | *.xml";
            this.openSettingsFileDialog.SupportMultiDottedExtensions = true;
            this.openSettingsFileDialog.Title = "Open Settings File...";
            // 
            // SysInfoGather
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Menu;
            this.ClientSize = new System.Drawing.Size(935, 592);
            this.Controls.Add(this.tableLayoutPanel1);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "SysInfoGather";
            this.Text = "System Information Gatherer";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.appCenterAreaTabSheet.ResumeLayout(false);
            this.systemInfoTab.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.procInfoTab.ResumeLayout(false);
            this.registryInfoTab.ResumeLayout(false);
            this.logFileInfoTab.ResumeLayout(false);
            this.cmdOutputTab.ResumeLayout(false);
            this.errorTab.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Constructor of the form. Initializes all components and gathers all settings found in settings.xml.
        /// </summary>
        public SysInfoGather()
        {
            InitializeComponent();
            // Must run before anything writes to a browser document, since the catch below can
            // already call displayErrorOnPage.
            initAllScreens();
            try
            {//get settings.
                // Tab titles and visibility are applied first, then WinSigShared loads the query
                // sections from the same file; a failure in either leaves evaluation switched off.
                getApplicationSettings(WinSigShared.settingsFile);
                WinSigShared.getSettingsFromFile(WinSigShared.settingsFile);
                // This Visible flag is the gate that doEvaluation checks, so it must be set true
                // only after both reads succeed.
                evaluateToolStripMenuItem.Visible = true;
            }
            catch (Exception err)
            {
                // Hides the whole Evaluate menu; doEvaluation will then only report that
                // evaluations are disabled.
                evaluateToolStripMenuItem.Visible = false;
                updateStatus("Error occurred while reading settings file!");
                displayErrorOnPage(err);
            }
        }

        /// <summary>
        /// Method to parse application specific settings, such as the names of the tabs 
        /// to be displayed, the titles, and the evaluation queries to be run.
        /// </summary>
        /// <param name="filePath">The path to the new settings file.</param>
        private void getApplicationSettings(string filePath)
        {
            //Parse the application settings
            settingsXMLReader.AppSettings[] myAppSettings = settingsXMLReader.getApplicationSettingsFromFile(filePath);
            // Settings apply in file order, so if two entries name the same tab, the later title
            // wins. A disabled entry removes the tab whatever came before it.
            foreach (settingsXMLReader.AppSettings appSetting in myAppSettings)
            {
                // Tab keys map to fixed pages: tab4 is the log file tab and tab5 the misc output
                // tab. Unknown keys fall through the switch and are ignored.
                switch (appSetting.tab)
                {
                    case "tab1":
                        processAppSettings(ref systemInfoTab, appSetting, ref evaluateSystemInfoToolStripMenuItem);
                        break;
                    case "tab2":
                        processAppSettings(ref procInfoTab, appSetting, ref evaluateProcessesToolStripMenuItem);
                        break;
                    case "tab3":
                        processAppSettings(ref registryInfoTab, appSetting, ref evaluateRegistryInfoToolStripMenuItem);
                        break;
                    case "tab4":
                        processAppSettings(ref logFileInfoTab, appSetting, ref evaluateLogFilesToolStripMenuItem);
                        break;
                    case "tab5":
                        processAppSettings(ref cmdOutputTab, appSetting, ref evaluateCommandsToolStripMenuItem);
                        break;
                    case "errorTab":
                        // The error tab has no Evaluate entry, so a throwaway menu item absorbs
                        // the menu changes and is disposed straight away.
                        ToolStripMenuItem anonTool = new ToolStripMenuItem();
                        processAppSettings(ref errorTab, appSetting, ref anonTool);
                        anonTool.Dispose();
                        break;
                }
            }
        }

        /// <summary>
        /// Private method for processing applicaiton settings and making determinations
        /// about how to set up application tabs and evaluation menu items.
        /// </summary>
        /// <param name="myTabPg">The tab page the setting is being applied to.</param>
        /// <param name="localSetting">The setting being processed.</param>
        /// <param name="myMenu">The menu the setting is being applied to.</param>
        private void processAppSettings(ref TabPage myTabPg, settingsXMLReader.AppSettings localSetting, ref ToolStripMenuItem myMenu)
        {
            // Only a non-empty title touches the tab. For example, title "Network" with enabled
            // true sets the tab text to "Network" and the menu text to "Evaluate Network...".
            if (localSetting.title != String.Empty && localSetting.title != null)
            {
                // A tab removed by an earlier settings load is added back here, at the end of the
                // tab strip, so its position can change after reloading.
                if (!appCenterAreaTabSheet.Controls.Contains(myTabPg))
                {//ensure it's in the tabpage collection
                    appCenterAreaTabSheet.Controls.Add(myTabPg);
                }
                myTabPg.Text = localSetting.title;
                myMenu.Text = "Evaluate " + localSetting.title + "...";
                myMenu.Visible = true;
            }
            // Checked after the title step, so a disabled entry still renames the tab and menu
            // before removing and hiding them. Evaluation skips removed tabs because it tests tab
            // membership.
            if (!localSetting.enabled)
            {//if this tab sheet is disabled, remove it from the application.
                appCenterAreaTabSheet.Controls.Remove(myTabPg);
                myMenu.Visible = false;
            }
        }

        /// <summary>
        /// Evaluates all settings found in the xml file
        /// </summary>
        /// <param name="section">The section in the settings file to evaluate.</param>
        private void evaluate(string section)
        {
            try
            {
                // findSettingLocation returns -1 for a missing section. The throw sends that case
                // to the error tab instead of indexing the settings array.
                int x = WinSigShared.findSettingLocation(section); //find the location of our section in the settings file
                if (x == -1) { throw new Exception("Unable to find settings for section " + section); }
                settingsXMLReader.QuerySettings querySetting = WinSigShared.myApplicationSettings[x];
                List<string> evals = new List<string>();
                // Starts as null and is passed by reference to every parseForErrors call, so
                // errors from all categories are gathered in one place for the check below.
                string[] errors = null; //keeps track of errors caused when evaluating information
                // Output order on the page follows the order of these checks: core options, WMI,
                // registry, commands, log files, then file enumeration. Categories set to null are
                // skipped.
                if (querySetting.enabled)
                {
                    if (querySetting.coreOptions != null)
                    {//evaluate the core options
                        evals.AddRange(WinSigShared.parseForErrors(WinSigShared.parseCoreOptions(querySetting.coreOptions), ref errors));
                    }
                    if (querySetting.wmiQueriesToRun != null)
                    {//evaluate the WMI queries
                        evals.AddRange(WinSigShared.parseForErrors(WinSigShared.parseWmiQueries(querySetting.wmiQueriesToRun,false), ref errors));
                    }
                    if (querySetting.registryEntriesToGather != null)
                    {//evaluate the registry queries
                        evals.AddRange(WinSigShared.parseForErrors(WinSigShared.parseRegistryQueries(querySetting.registryEntriesToGather), ref errors));
                    }
                    if (querySetting.cmdToRun != null)
                    {//evaluate the commands
                        evals.AddRange(WinSigShared.parseForErrors(WinSigShared.parseCmdQueries(querySetting.cmdToRun), ref errors));
                    }
                    if (querySetting.logFilesToGather != null)
                    {
                        evals.AddRange(WinSigShared.parseForErrors(WinSigShared.parseLogFiles(querySetting.logFilesToGather), ref errors));
                    }
                    if (querySetting.fileEnumSettings != null)
                    {
                        evals.AddRange(WinSigShared.parseForErrors(WinSigShared.parseFileEnum(querySetting.fileEnumSettings), ref errors));
                    }
                }
                else
                {
                    // A disabled section throws before any display, so its browser keeps its old
                    // content and the message appears on the error tab.
                    throw new Exception("The evaluation of section " + section + " will not occur as this section is disabled.");
                }

                // Section names map to browsers by hand; note displayTab5 goes to the command
                // browser and displayTab4 to the log browser. Any other section name is evaluated
                // but shown nowhere.
                switch (section)
                {
                    case "displayTab1":
                        displayInformation(WinSigShared.convStringToHTML(evals.ToArray()), ref systemInformationBrowser);
                        break;
                    case "displayTab2":
                        displayInformation(WinSigShared.convStringToHTML(evals.ToArray()), ref procInformationBrowser);
                        break;
                    case "displayTab3":
                        displayInformation(WinSigShared.convStringToHTML(evals.ToArray()), ref regInfoBrowser);
                        break;
                    case "displayTab5":
                        displayInformation(WinSigShared.convStringToHTML(evals.ToArray()), ref cmdInfoBrowser);
                        break;
                    case "displayTab4":
                        displayInformation(WinSigShared.convStringToHTML(evals.ToArray()), ref logFileBrowser);
                        break;
                }


                // Errors are shown only when their joined text has non-blank content; for example
                // {"", "  "} joins to whitespace and is skipped.
                if (errors != null && String.Join("", errors).Trim().Length > 0)
                {
                    // Encoding makes error text show literally inside the error page's pre block,
                    // instead of being read as markup.
                    string errorMsg = System.Net.WebUtility.HtmlEncode(String.Join("\n", errors));
                    displayErrorOnPage(errorMsg);
                }
            }
            catch (Exception error)
            {
                // Every failure ends here, so one bad section does not stop doEvaluation from
                // moving on to the next tab.
                displayErrorOnPage(error);
            }
        }

        /// <summary>
        /// A wrapper to begin the evaluation process
        /// </summary>
        private void doEvaluation()
        {
            // False after any settings read failure; in that case nothing runs.
            if (evaluateToolStripMenuItem.Visible)
            {
                // Tabs run in a fixed order, with misc output before log files. A tab is skipped
                // when settings have removed it from the tab strip.
                if (appCenterAreaTabSheet.Controls.Contains(systemInfoTab))
                {//process the system information first - highly recommended!
                    updateStatus("Starting evaluation of " + systemInfoTab.Text + ".");
                    evaluate("displayTab1");
                }
                if (appCenterAreaTabSheet.Controls.Contains(procInfoTab))
                {
                    updateStatus("Starting evaluation of " + procInfoTab.Text + ".");
                    evaluate("displayTab2");
                }
                if (appCenterAreaTabSheet.Controls.Contains(registryInfoTab))
                {
                    updateStatus("Starting evaluation of " + registryInfoTab.Text + ".");
                    evaluate("displayTab3");
                }
                if (appCenterAreaTabSheet.Controls.Contains(cmdOutputTab))
                {
                    updateStatus("Starting evaluation of " + cmdOutputTab.Text + ".");
                    evaluate("displayTab5");
                }
                if (appCenterAreaTabSheet.Controls.Contains(logFileInfoTab))
                {
                    updateStatus("Starting evaluation of " + logFileInfoTab.Text + ".");
                    evaluate("displayTab4");
                }
                // Shown even if some sections failed; their messages are on the error tab.
                updateStatus("Evaluation Complete.");
            }
            else
            {
                updateStatus("Evaluations are currently disabled due to an error.");
            }
        }

        /// <summary>
        /// Method to display an exception on the error page with it's source information.
        /// </summary>
        /// <param name="e">Exception to show the user</param>
        private void displayErrorOnPage(Exception e)
        {
            // Wraps the failing method, message and stack trace in a bold header line; this text
            // is not HTML-encoded before being added to the page.
            displayErrorOnPage("<b>Method (" + e.TargetSite + ") caused exception.</b>\n \t" + e.Message +
                    "\nStack Trace:\n" + e.StackTrace);
        }

        /// <summary>
        /// Method to add a preformatted string to the error page.
        /// </summary>
        /// <param name="error">String to add to the error page.</param>
        private void displayErrorOnPage(string error)
        {
            //add this error to the error page.
            errorPage += "\n" + error + "\n\n";
            // errorPage only grows, starting from null, which concatenation treats as empty. The
            // page is reopened and written whole each time, so every earlier error is shown again
            // until loadNewSettings resets it.
            errorInfoBrowser.Document.OpenNew(true);
            errorInfoBrowser.Document.Write("<html><pre>" + errorPage + "</pre></html>");
        }

        /// <summary>
        /// Method to update the status bar with new information.
        /// </summary>
        /// <param name="status"></param>
        private void updateStatus(string status)
        {
            // The status text also acts as a signal: openFile looks for the word "Error" in it to
            // decide whether to report success.
            statusBar.Text = status;
        }

        /// <summary>
        /// Method to save the currently gathered information to a file.
        /// </summary>
        private void saveFile()
        {
            updateStatus("Opening save file dialog.");
            //display the file save diaglog box
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // An empty name is skipped silently, leaving the status at the dialog message.
                    if (saveFileDialog1.FileName != "")
                    {
                        //save file; correct filename if we dont have a proper extension.
                        if (!saveFileDialog1.FileName.ToLower().EndsWith(".tgz"))
                            saveFileDialog1.FileName = saveFileDialog1.FileName + ".tgz";
                        // The extension is fixed before saving; for example "report" becomes
                        // "report.tgz", while "a.TGZ" is kept because the check lowercases first.
                        string toSave = getContentsForSaving();
                        // The marker-tagged text built by getContentsForSaving is handed over for
                        // compression; openFile reverses this with GZip decompression and the same
                        // markers.
                        WinSigShared.compressStringToFile(saveFileDialog1.FileName, toSave);
                        updateStatus("File saved to: " + saveFileDialog1.FileName);
                    }
                }
                catch (Exception err)
                {
                    updateStatus("Error occurred during saving; check error tab.");
                    displayErrorOnPage(err);
                }
            }
        }

        /// <summary>
        /// Method to open a save file for display and future evaluation.
        /// </summary>
        private void openFile()
        {
            updateStatus("Select file to open...");
            //open dialog
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {//clear the screen
                // Screens are cleared before reading, so even a failed open leaves the tabs blank.
                clearAllScreens();
                //display contents of file
                string fileName = openFileDialog1.FileName;

                // Filled only inside the try; on any read failure the method returns early, so it
                // is never used unassigned.
                byte[] data;
                // Get a UTF8 encoder (note: access this only through the static property)
                System.Text.Encoding enc = System.Text.Encoding.UTF8;
                string readInData = "";

                try
                {
                    //read the uncompressed data into a buffer that grows as the data is read; the
                    //usings close all streams, also when the file is not valid compressed data.
                    using (FileStream myFile = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    using (GZipStream myDecompressedStream = new GZipStream(myFile, CompressionMode.Decompress, false))
                    using (MemoryStream decompressedData = new MemoryStream())
                    {
                        // The whole decompressed file is copied into memory; a file that is not
                        // valid GZip data throws here and is reported through the catch.
                        myDecompressedStream.CopyTo(decompressedData);
                        data = decompressedData.ToArray();
                    }
                    //convert to a string
                    readInData += enc.GetString(data, 0, data.Length);
                }
                catch (Exception err)
                {
                    displayErrorOnPage(err);
                    updateStatus("Error while opening file: " + err.Message);
                    return;
                }
                //If there was an error reading in the data we likely won't be able to split the string so
                //we will put it under its own try statement.
                string[] splitInfo;
                // Must list the markers exactly as getContentsForSaving writes them, with 5 before
                // 4 and errors last, because the pieces are matched to browsers by position.
                string[] delimiters = {"<displayTab1>", "<displayTab2>", "<displayTab3>", 
                                          "<displayTab5>", "<displayTab4>", "<errors>"};
                // The empty piece before the first marker is dropped, so index 0 is tab 1's
                // content. A saved empty tab still yields a piece, because the newlines around
                // each marker keep it non-empty.
                splitInfo = readInData.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // With fewer than six pieces the indexing throws part way. Tabs filled before
                    // that point keep their content, and the error goes to the catch.
                    displayInformation(splitInfo[0], ref systemInformationBrowser);
                    displayInformation(splitInfo[1], ref procInformationBrowser);
                    displayInformation(splitInfo[2], ref regInfoBrowser);
                    displayInformation(splitInfo[3], ref cmdInfoBrowser);
                    displayInformation(splitInfo[4], ref logFileBrowser);
                    // The loaded errors are written directly and errorPage is left unchanged, so
                    // the next displayErrorOnPage call replaces them with errorPage's contents.
                    displayInformation(splitInfo[5], ref errorInfoBrowser);
                }
                catch (Exception err)
                {
                    displayErrorOnPage(err);
                    updateStatus("Error while opening file: " + err.Message);
                }
                // Relies on the catch above having put "Error" into the status text; the earlier
                // failure path has already returned.
                if (!statusBar.Text.Contains("Error"))
                    updateStatus("File " + openFileDialog1.FileName + " opened successfully.");
            }
            else
            {
                updateStatus("File not opened.");
            }
        }

        /// <summary>
        /// Method to return html suitable for saving a compressed file (added section tags)
        /// </summary>
        /// <returns>A string containing all of the evaluated information from parsing settings.xml</returns>
        private string getContentsForSaving()
        {
            // Each marker sits between blank lines so that openFile's split gives non-empty
            // pieces, in the same order as its delimiter list.
            string toSave = "";
            toSave += "<displayTab1>\n\n";
            // DocumentText is the browser's current page source, including the html wrapper added
            // by displayInformation.
            toSave += systemInformationBrowser.DocumentText;
            toSave += "\n\n<displayTab2>\n\n";
            toSave += procInformationBrowser.DocumentText;
            toSave += "\n\n<displayTab3>\n\n";
            toSave += regInfoBrowser.DocumentText;
            toSave += "\n\n<displayTab5>\n\n";
            toSave += cmdInfoBrowser.DocumentText;
            toSave += "\n\n<displayTab4>\n\n";
            toSave += logFileBrowser.DocumentText;
            toSave += "\n\n<errors>\n\n";
            toSave += errorInfoBrowser.DocumentText;
            return toSave;
        }

        /// <summary>
        /// Method to set up the displaybrowsers so that we can write directly to the HTML document later.
        /// </summary>
        private void initAllScreens()
        {
            // Gives each browser a document, so that later OpenNew and Write calls have something
            // to act on.
            systemInformationBrowser.Navigate("about:blank");
            regInfoBrowser.Navigate("about:blank");
            cmdInfoBrowser.Navigate("about:blank");
            logFileBrowser.Navigate("about:blank");
            procInformationBrowser.Navigate("about:blank");
            errorInfoBrowser.Navigate("about:blank");
        }

        /// <summary>
        /// Method to removed all open documents and inform the other functions to use OpenNew when querying each method.
        /// </summary>
        private void clearAllScreens()
        {
            // Only the browsers are emptied; errorPage keeps its text, so the next error brings
            // all earlier ones back onto the error tab.
            updateStatus("");
            //call opennew for each of them to process subsequent Document.Write's properly
            systemInformationBrowser.Document.OpenNew(true);
            regInfoBrowser.Document.OpenNew(true);
            cmdInfoBrowser.Document.OpenNew(true);
            logFileBrowser.Document.OpenNew(true);
            procInformationBrowser.Document.OpenNew(true);
            errorInfoBrowser.Document.OpenNew(true);
            // Refreshes whichever control has focus, not every browser.
            this.ActiveControl.Refresh();
        }

        /// <summary>
        /// Method to open the help form.
        /// </summary>
        private void showHelp()
        {
            // A new, non-modal help window opens on each request, so several can be open at once.
            HelpMe myHelpForm = new HelpMe();
            myHelpForm.Show();
        }

        /// <summary>
        /// Method to copy information to clipboard.
        /// </summary>
        private void copyToClipboard()
        {
            // Acts on whichever browser has focus. The cast throws if the focused control is not a
            // WebBrowser.
            WebBrowser browserScreen = (WebBrowser)ActiveControl;
            browserScreen.Document.ExecCommand("Copy", false, null);
        }

        /// <summary>
        /// Method to select all in a browser.
        /// </summary>
        private void selectAllInBrowser()
        {
            WebBrowser browserScreen = (WebBrowser)ActiveControl;
            // Same focus rule as copying: the selection is made in the focused browser only.
            browserScreen.Document.ExecCommand("SelectAll", true, null);
        }

        /// <summary>
        /// Method to display evaluated information on a screen.
        /// </summary>
        /// <param name="displayInfo">The information to display on the screen.</param>
        /// <param name="myBrowser">The webBrowser control to display the information.</param>
        private void displayInformation(string displayInfo, ref WebBrowser myBrowser)
        {//open a new screen, write the html, then refresh.
            // OpenNew discards the old page, so each display replaces a tab's content rather than
            // adding to it.
            myBrowser.Document.OpenNew(true);
            myBrowser.Document.Write("<html>" + displayInfo + "</html>");
            myBrowser.Refresh();
        }

        #region Event Callbacks

        /// <summary>
        /// Each single-tab handler runs only while its tab is in the strip, and it frames evaluate
        /// with start and finish status messages. Unlike doEvaluation, it does not check the
        /// Evaluate menu's Visible flag.
        /// </summary>
        private void evaluateSystemInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (appCenterAreaTabSheet.Controls.Contains(systemInfoTab))
            {
                updateStatus("Starting evaluation of " + systemInfoTab.Text + ".");
                evaluate("displayTab1");
                updateStatus("Evaluation of " + systemInfoTab.Text + " complete.");
            }
        }

        /// <summary>
        /// Runs the displayTab2 section into the process browser.
        /// </summary>
        private void evaluateProcessesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (appCenterAreaTabSheet.Controls.Contains(procInfoTab))
            {
                updateStatus("Starting evaluation of " + procInfoTab.Text + ".");
                evaluate("displayTab2");
                updateStatus("Evaluation of " + procInfoTab.Text + " complete.");
            }
        }

        /// <summary>
        /// Runs the displayTab3 section into the registry browser.
        /// </summary>
        private void evaluateRegistryInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (appCenterAreaTabSheet.Controls.Contains(registryInfoTab))
            {
                updateStatus("Starting evaluation of " + registryInfoTab.Text + ".");
                evaluate("displayTab3");
                updateStatus("Evaluation of " + registryInfoTab.Text + " complete."); 
            }
        }

        /// <summary>
        /// Runs the displayTab5 section, which feeds the misc output browser.
        /// </summary>
        private void evaluateCommandsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (appCenterAreaTabSheet.Controls.Contains(cmdOutputTab))
            {
                updateStatus("Starting evaluation of " + cmdOutputTab.Text + ".");
                evaluate("displayTab5");
                updateStatus("Evaluation of " + cmdOutputTab.Text + " complete.");
            }
        }

        /// <summary>
        /// Runs the displayTab4 section, which feeds the log file browser.
        /// </summary>
        private void evaluateLogFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (appCenterAreaTabSheet.Controls.Contains(logFileInfoTab))
            {
                updateStatus("Starting evaluation of " + logFileInfoTab.Text + ".");
                evaluate("displayTab4");
                updateStatus("Evaluation of " + logFileInfoTab.Text + " complete.");
            }
        }

        private void evaluateAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            doEvaluation();
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveFile();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openFile();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing the main form goes through the override above, which releases the components
            // container.
            Close();
        }

        private void clearScreensToolStripMenuItem_Click(object sender, EventArgs e)
        {
            clearAllScreens();
        }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showHelp();
        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items are matched by their Name strings, so renaming either menu item silently turns
            // its click into a no-op.
            if (e.ClickedItem.Name == "copyMenuItem")
            {
                copyToClipboard();
            }
            else if (e.ClickedItem.Name == "selectAllMenuItem")
            {
                selectAllInBrowser();
            }
        }

        // the browsers have their own shortcuts disabled, so the
        // application's shortcuts are handled here while a browser has focus.
        private void browser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Either modifier triggers most actions: Ctrl+A or Alt+A selects all, and Ctrl+O or
            // Alt+O opens a file. C is split: Ctrl+C copies, while Alt+C clears the screens as its
            // menu shortcut does.
            if (e.Control || e.Alt)
            {
                switch (e.KeyCode)
                {
                    case Keys.A:
                        selectAllInBrowser();
                        break;
                    case Keys.C:
                        if (e.Control)
                            copyToClipboard();
                        else
                            clearAllScreens();
                        break;
                    case Keys.O:
                        openFile();
                        break;
                    case Keys.S:
                        saveFile();
                        break;
                    case Keys.E:
                        // Only Ctrl+E evaluates; Alt+E is left alone to match the Evaluate menu's
                        // own Alt+E shortcut.
                        if (e.Control)
                            doEvaluation();
                        break;
                    case Keys.F4:
                        Close();
                        break;
                    case Keys.L:
                        loadNewSettings();
                        break;
                }
            }
            // Tested outside the modifier check, so F1 opens help with or without Ctrl or Alt
            // held.
            if (e.KeyCode == Keys.F1)
            {
                showHelp();
            }
        }

        private void loadSettingsMenuItem_Click(object sender, EventArgs e)
        {
            loadNewSettings();
        }

        private void loadNewSettings()
        {
            updateStatus("Select new settings file...");
            if (openSettingsFileDialog.ShowDialog() == DialogResult.OK)
            {
                //get the file; if we fail to parse it, stop the process.
                try
                {
                    //reset the error page
                    errorPage = null;
                    // The error tab is emptied together with errorPage, so errors from the old
                    // settings do not carry over.
                    this.errorInfoBrowser.Document.OpenNew(true);
                    this.errorInfoBrowser.Refresh();
                    //process the inputted settings file.
                    getApplicationSettings(openSettingsFileDialog.FileName);
                    // If the tab settings above apply but this read fails, the tab changes stay in
                    // place while evaluation is switched off.
                    WinSigShared.getSettingsFromFile(openSettingsFileDialog.FileName);
                    evaluateToolStripMenuItem.Visible = true;
                    updateStatus("New settings file loaded.");
                }
                catch (Exception err)
                {
                    evaluateToolStripMenuItem.Visible = false;
                    updateStatus("Error: " + err.Message);
                    displayErrorOnPage(err);
                }
            }
        }
        
        #endregion
    }
}
