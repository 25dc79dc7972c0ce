// Stand-in browser engine for Mono's System.Windows.Forms.WebBrowser, which needs an engine that
// Debian does not ship. Mono loads it when MONO_BROWSER_ENGINE=webkit. It renders nothing: it
// keeps the text written to each document, hands it back as the document's OuterHTML, and shows
// it as plain text in a Label over the browser control. No DOM, no script, no network: every
// other member of the interfaces throws NotSupportedException or does nothing.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private Label view;
        private Document document;

        public WebBrowser()
        {
            document = new Document(this, "about:blank");
        }

        /// <summary>
        /// Adds a Label that fills the host control where a real engine would create its rendering
        /// view. A handle that belongs to no Control leaves the browser with no view, and Load
        /// still reports success.
        /// </summary>
        public bool Load(IntPtr handle, int width, int height)
        {
            Control host = Control.FromHandle(handle);
            if (host != null)
            {
                view = new Label { Dock = DockStyle.Fill, AutoSize = false, UseMnemonic = false, BackColor = SystemColors.Window };
                host.Controls.Add(view);
            }
            return true;
        }

        /// <summary>Shows the document as text: markup removed, a line for each table row and break.</summary>
        internal void Show()
        {
            if (view != null)
            {
                // A real engine lays out the HTML, but here rows and breaks become newlines and
                // cell ends become tabs, then every tag is dropped and entities are decoded, so
                // <tr><td>a</td><td>b</td></tr> shows as a, tab, b, tab, newline.
                string text = Regex.Replace(document.Text, @"</tr>|<br\s*/?>", "\n", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"</td>", "\t", RegexOptions.IgnoreCase);
                view.Text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            }
        }

        private void Loaded(string url)
        {
            if (LoadStarted != null) LoadStarted(this, new LoadStartedEventArgs(url, ""));
            if (LoadCommited != null) LoadCommited(this, new LoadCommitedEventArgs(url));
            if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(url));
        }

        public void Go(string url)
        {
            Go(url, LoadFlags.None);
        }

        public void Go(string url, LoadFlags flags)
        {
            // Nothing is fetched: the new document is empty whatever the url, and the start,
            // commit and finish events are raised at once inside Go rather than as a page arrives.
            document = new Document(this, url);
            Show();
            Loaded(url);
        }

        public void Reload()
        {
            // Reload keeps the current text and only raises the load events again for the same
            // url.
            Loaded(document.Url);
        }

        public void Reload(ReloadOption option)
        {
            Reload();
        }

        public IDocument Document { get { return document; } }
        public INavigation Navigation { get { return this; } }
        public bool Initialized { get { return true; } }
        /// <summary>
        /// Always offline, and setting the property is ignored.
        /// </summary>
        public bool Offline { get { return true; } set { } }
        public IWindow Window { get { throw new NotSupportedException(); } }

        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;

        public void Activate() { }
        public void Deactivate() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Resize(int width, int height) { }
        public void Shutdown() { }
        public void ExecuteScript(string script) { throw new NotSupportedException(); }
        public void Render(byte[] data) { throw new NotSupportedException(); }
        public void Render(string html) { throw new NotSupportedException(); }
        public void Render(string html, string uri, string contentType) { throw new NotSupportedException(); }
        /// <summary>
        /// No history is kept, so Back and Forward never move and always report false.
        /// </summary>
        public bool Back() { return false; }
        public bool Forward() { return false; }
        public void Go(int index) { throw new NotSupportedException(); }
        public void Go(int index, bool relative) { throw new NotSupportedException(); }
        public void Home() { throw new NotSupportedException(); }
        public void Stop() { }
        public bool CanGoBack { get { return false; } }
        public bool CanGoForward { get { return false; } }
        public int HistoryCount { get { return 0; } }

        public event AlertEventHandler Alert { add { } remove { } }
        public event ContextMenuEventHandler ContextMenuShown { add { } remove { } }
        public event CreateNewWindowEventHandler CreateNewWindow { add { } remove { } }
        public event EventHandler Focus { add { } remove { } }
        public event NodeEventHandler KeyDown { add { } remove { } }
        public event NodeEventHandler KeyPress { add { } remove { } }
        public event NodeEventHandler KeyUp { add { } remove { } }
        public event NodeEventHandler MouseClick { add { } remove { } }
        public event NodeEventHandler MouseDoubleClick { add { } remove { } }
        public event NodeEventHandler MouseDown { add { } remove { } }
        public event NodeEventHandler MouseEnter { add { } remove { } }
        public event NodeEventHandler MouseLeave { add { } remove { } }
        public event NodeEventHandler MouseMove { add { } remove { } }
        public event NodeEventHandler MouseUp { add { } remove { } }
        public event NavigationRequestedEventHandler NavigationRequested { add { } remove { } }
        public event ProgressChangedEventHandler ProgressChanged { add { } remove { } }
        public event SecurityChangedEventHandler SecurityChanged { add { } remove { } }
        public event StatusChangedEventHandler StatusChanged { add { } remove { } }
    }

    /// <summary>A document that is only the text written to it.</summary>
    internal class Document : Node, IDocument
    {
        private readonly WebBrowser browser;
        private readonly StringBuilder text = new StringBuilder();

        internal Document(WebBrowser browser, string url)
        {
            this.browser = browser;
            Url = url;
        }

        internal string Text
        {
            get { return text.ToString(); }
            set
            {
                text.Clear().Append(value);
                browser.Show();
            }
        }

        public void Write(string html)
        {
            // Every Write appends to the text and redraws the whole label at once.
            Text += html;
        }

        public string Url { get; private set; }
        public IElement DocumentElement { get { return new Element(this); } }

        public IAttribute CreateAttribute(string name) { throw new NotSupportedException(); }
        public IElement CreateElement(string tagName) { throw new NotSupportedException(); }
        public IElement GetElement(int x, int y) { throw new NotSupportedException(); }
        public IElement GetElementById(string id) { throw new NotSupportedException(); }
        public IElementCollection GetElementsByTagName(string id) { throw new NotSupportedException(); }
        public string InvokeScript(string script) { throw new NotSupportedException(); }
        public IElement Active { get { throw new NotSupportedException(); } }
        public string ActiveLinkColor { get { throw new NotSupportedException(); } set { } }
        public IElementCollection Anchors { get { throw new NotSupportedException(); } }
        public IElementCollection Applets { get { throw new NotSupportedException(); } }
        public string BackColor { get { throw new NotSupportedException(); } set { } }
        public string Background { get { throw new NotSupportedException(); } set { } }
        public IElement Body { get { throw new NotSupportedException(); } }
        public string Charset { get { throw new NotSupportedException(); } set { } }
        public string Cookie { get { throw new NotSupportedException(); } set { } }
        public IDocumentType DocType { get { throw new NotSupportedException(); } }
        public string Domain { get { throw new NotSupportedException(); } }
        public string ForeColor { get { throw new NotSupportedException(); } set { } }
        public IElementCollection Forms { get { throw new NotSupportedException(); } }
        public IElementCollection Images { get { throw new NotSupportedException(); } }
        public IDOMImplementation Implementation { get { throw new NotSupportedException(); } }
        public string LinkColor { get { throw new NotSupportedException(); } set { } }
        public IElementCollection Links { get { throw new NotSupportedException(); } }
        public IStylesheetList Stylesheets { get { throw new NotSupportedException(); } }
        public string Title { get { throw new NotSupportedException(); } set { } }
        public string VisitedLinkColor { get { throw new NotSupportedException(); } set { } }
        public IWindow Window { get { throw new NotSupportedException(); } }
        public event EventHandler LoadStopped { add { } remove { } }
    }

    /// <summary>The document's root element: its OuterHTML is all of the document's text.</summary>
    internal class Element : Node, IElement
    {
        private readonly Document document;

        internal Element(Document document)
        {
            this.document = document;
        }

        public string OuterHTML
        {
            get { return document.Text; }
            set { document.Text = value; }
        }

        public IElement AppendChild(IElement child) { throw new NotSupportedException(); }
        public void Blur() { }
        public void Focus() { }
        public string GetAttribute(string name) { throw new NotSupportedException(); }
        public IElementCollection GetElementsByTagName(string id) { throw new NotSupportedException(); }
        public bool HasAttribute(string name) { throw new NotSupportedException(); }
        public void ScrollIntoView(bool alignWithTop) { }
        public void SetAttribute(string name, string value) { throw new NotSupportedException(); }
        public IElementCollection All { get { throw new NotSupportedException(); } }
        public IElementCollection Children { get { throw new NotSupportedException(); } }
        public int ClientHeight { get { throw new NotSupportedException(); } }
        public int ClientWidth { get { throw new NotSupportedException(); } }
        public Stream ContentStream { get { throw new NotSupportedException(); } }
        public bool Disabled { get { throw new NotSupportedException(); } set { } }
        public string InnerHTML { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public string InnerText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public int OffsetHeight { get { throw new NotSupportedException(); } }
        public int OffsetLeft { get { throw new NotSupportedException(); } }
        public IElement OffsetParent { get { throw new NotSupportedException(); } }
        public int OffsetTop { get { throw new NotSupportedException(); } }
        public int OffsetWidth { get { throw new NotSupportedException(); } }
        public string OuterText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public int ScrollHeight { get { throw new NotSupportedException(); } }
        public int ScrollLeft { get { throw new NotSupportedException(); } set { } }
        public int ScrollTop { get { throw new NotSupportedException(); } set { } }
        public int ScrollWidth { get { throw new NotSupportedException(); } }
        public string Style { get { throw new NotSupportedException(); } set { } }
        public int TabIndex { get { throw new NotSupportedException(); } set { } }
        /// <summary>
        /// The root always reports HTML, whatever tag the written text starts with.
        /// </summary>
        public string TagName { get { return "HTML"; } }
    }

    /// <summary>What documents and elements share: no tree, no events.</summary>
    internal abstract class Node : INode
    {
        public INode AppendChild(INode child) { throw new NotSupportedException(); }
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void FireEvent(string eventName) { }
        public INode InsertBefore(INode newChild, INode refChild) { throw new NotSupportedException(); }
        public INode RemoveChild(INode child) { throw new NotSupportedException(); }
        public INode ReplaceChild(INode newChild, INode oldChild) { throw new NotSupportedException(); }
        /// <summary>
        /// There is no accessibility object, so this is always a zero pointer.
        /// </summary>
        public IntPtr AccessibleObject { get { return IntPtr.Zero; } }
        public IAttributeCollection Attributes { get { throw new NotSupportedException(); } }
        public INodeList ChildNodes { get { throw new NotSupportedException(); } }
        public INode FirstChild { get { throw new NotSupportedException(); } }
        public INode LastChild { get { throw new NotSupportedException(); } }
        public string LocalName { get { throw new NotSupportedException(); } }
        public INode Next { get { throw new NotSupportedException(); } }
        public IDocument Owner { get { throw new NotSupportedException(); } }
        public INode Parent { get { throw new NotSupportedException(); } }
        public INode Previous { get { throw new NotSupportedException(); } }
        public NodeType Type { get { throw new NotSupportedException(); } }
        public string Value { get { throw new NotSupportedException(); } set { } }
        public event NodeEventHandler Click { add { } remove { } }
        public event NodeEventHandler DoubleClick { add { } remove { } }
        public event NodeEventHandler KeyDown { add { } remove { } }
        public event NodeEventHandler KeyPress { add { } remove { } }
        public event NodeEventHandler KeyUp { add { } remove { } }
        public event NodeEventHandler MouseDown { add { } remove { } }
        public event NodeEventHandler MouseEnter { add { } remove { } }
        public event NodeEventHandler MouseLeave { add { } remove { } }
        public event NodeEventHandler MouseMove { add { } remove { } }
        public event NodeEventHandler MouseOver { add { } remove { } }
        public event NodeEventHandler MouseUp { add { } remove { } }
        public event NodeEventHandler OnBlur { add { } remove { } }
        public event NodeEventHandler OnFocus { add { } remove { } }
    }
}
