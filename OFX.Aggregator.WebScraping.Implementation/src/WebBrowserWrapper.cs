/*
 * Adapts a Windows Forms browser control to IWebBrowser, wrapping the document present at
 * construction once and re-raising the control's DocumentCompleted event with the infrastructure's
 * event arguments. Dispose detaches that handler and releases the native objects gathered by the
 * document wrapper.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// An implementation of the <see cref="IWebBrowser"/> interface which wraps a 
    /// <see cref="WebBrowser"/> object.
    /// </summary>
    public class WebBrowserWrapper : IWebBrowser, IDisposable
    {
        private readonly HtmlDocumentWrapper documentWrapper;
        private readonly WebBrowser webBrowser;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserWrapper"/> class.
        /// </summary>
        /// <param name="webBrowser">The web browser.</param>
        [DebuggerStepThrough]
        public WebBrowserWrapper(WebBrowser webBrowser)
        {
            this.webBrowser = webBrowser;
            // The control must already have a document, since the wrapper constructor reads its
            // DomDocument; Document returns this same wrapper for the whole life of this object.
            this.documentWrapper = new HtmlDocumentWrapper(webBrowser.Document);
            this.webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted;
        }

        /// <see cref="IWebBrowser.DocumentCompleted"/>
        public event EventHandler<Infrastructure.WebBrowserDocumentCompletedEventArgs> DocumentCompleted;

        /// <see cref="IWebBrowser.ReadyState"/>
        public Infrastructure.WebBrowserReadyState ReadyState
        {
            // Converts by numeric value, so the infrastructure enum must use the same values as
            // the Windows Forms one.
            [DebuggerStepThrough]
            get { return (Infrastructure.WebBrowserReadyState)this.webBrowser.ReadyState; }
        }

        private void webBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Copied to a local so a handler removed between the check and the call cannot leave a
            // null delegate.
            var handler = this.DocumentCompleted;
            if (handler != null)
            {
                handler(this, new Infrastructure.WebBrowserDocumentCompletedEventArgs(e.Url));
            }
        }

        /// <see cref="IWebBrowser.Document"/>
        public IHtmlDocument Document
        {
            [DebuggerStepThrough]
            get { return this.documentWrapper; }
        }

        /// <see cref="IWebBrowser.Url"/>
        public Uri Url
        {
            [DebuggerStepThrough]
            get { return this.webBrowser.Url; }
        }

        /// <see cref="IWebBrowser.Navigate"/>
        public void Navigate(string url)
        {
            // Navigation goes through the current document's DOM window, so a control with no
            // document yet throws InvalidOperationException.
            HtmlDocument document = this.webBrowser.Document;
            if (document == null)
            {
                throw new InvalidOperationException();
            }
            var htmlDomDocument = (mshtml.HTMLDocumentClass)document.DomDocument;
            htmlDomDocument.parentWindow.navigate(url);
        }

        /// <see cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            // Unsubscribe first so the control no longer calls into this object once its document
            // wrapper is released.
            this.webBrowser.DocumentCompleted -= this.webBrowser_DocumentCompleted;
            this.documentWrapper.Dispose();
        }
    }
}
