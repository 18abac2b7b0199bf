/*
 * Runs a staged scrape in a hidden browser form and serves as the IAsyncResult for it. Each
 * DocumentCompleted event passes the loaded page to the current processor in HtmlProcessors. That
 * processor first checks its assumptions and then acts on the page, usually causing the next
 * navigation, and the stage index then advances. The last processor calls
 * IHtmlPageProcessorFinished.Finish with the statement HTML, which sets the wait handle and
 * invokes the callback. A processor exception ends the run the same way with Exception set, so
 * readers must check Exception before using the HTML.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace OFX.Aggregator.Implementation.WebScraping.BelleVexCC
{
    public class BelleVexCCStatementRetrievalAsyncResult : IAsyncResult, IHtmlPageProcessorFinished, IDisposable
    {
        private readonly object asyncState;
        private readonly AsyncCallback callback;
        private readonly IHtmlPageProcessor[] htmlProcessors;
        private readonly HiddenWebBrowserForm webBrowserForm = new HiddenWebBrowserForm();
        private ManualResetEvent statementRetrievalCompletedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Index of the processor that handles the next completed page; it equals
        /// HtmlProcessors.Length once every stage has run.
        /// </summary>
        private int currentStageIndex;

        public BelleVexCCStatementRetrievalAsyncResult(AsyncCallback callback, object asyncState, IHtmlPageProcessor[] htmlProcessors)
        {
            this.htmlProcessors = htmlProcessors;
            this.callback = callback;
            this.asyncState = asyncState;

            webBrowserForm.Size = new Size(300, 300);
            webBrowserForm.WebBrowser.BringToFront();
            webBrowserForm.WebBrowser.Focus();

            webBrowserForm.WebBrowser.Navigate("https://www.bes.pt/");
            // The handler is attached after Navigate, and the ReadyState check below covers a page
            // that is already complete at this point.
            webBrowserForm.WebBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;

            if (webBrowserForm.WebBrowser.ReadyState == WebBrowserReadyState.Complete)
            {
                ProcessPage(webBrowserForm.WebBrowser);
            }
        }

        public IHtmlPageProcessor[] HtmlProcessors
        {
            get { return htmlProcessors; }
        }

        #region IAsyncResult and IHtmlPageProcessorFinished Members

        public string CreditCardPageHtml
        {
            get;
            private set;
        }

        public Exception Exception
        {
            get;
            private set;
        }

        private IHtmlPageProcessor CurrentProcessor
        {
            get
            {
                // Past the last stage there is no processor, and null makes ProcessPage ignore
                // further page loads.
                if (currentStageIndex >= HtmlProcessors.Length)
                {
                    return null;
                }
                return HtmlProcessors[currentStageIndex];
            }
        }

        private void ProcessPage(WebBrowser webBrowser)
        {
            IHtmlPageProcessor processor = CurrentProcessor;

            if (processor == null)
            {
                return;
            }

            HtmlDocument document = webBrowser.Document;

            try
            {
                // Assumptions are tested before any action, so a changed page fails with an
                // exception instead of typing into or clicking the wrong element.
                processor.TestAssumptions(document);

                processor.ProcessPage(document, this);
                // The index advances only when ProcessPage returns without throwing, so a failing
                // stage never moves forward.
                currentStageIndex++;

                // After the last stage the handler is detached, so pages loaded later, such as
                // after the exit link click, are not processed.
                if (CurrentProcessor == null)
                {
                    webBrowserForm.WebBrowser.DocumentCompleted -= WebBrowser_DocumentCompleted;
                }
            }
            catch (Exception e)
            {
                // Failure completes the operation just as Finish does, but with Exception set and
                // CreditCardPageHtml left null.
                Exception = e;
                webBrowserForm.Close();
                statementRetrievalCompletedEvent.Set();
                callback(this);
            }
        }

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser webBrowser = (WebBrowser)sender;
            // DocumentCompleted can fire more than once for a framed page, so a stage runs only
            // when the browser's overall ReadyState is Complete.
            if (webBrowser.ReadyState == WebBrowserReadyState.Complete)
            {
                ProcessPage(webBrowser);
            }
        }

        /// <summary>
        /// Stores the HTML before setting the event, so a caller released from the wait in
        /// EndGetStatement reads the finished page.
        /// </summary>
        void IHtmlPageProcessorFinished.Finish(string html)
        {
            CreditCardPageHtml = html;
            statementRetrievalCompletedEvent.Set();
            callback(this);
        }

        #region IAsyncResult Members

        public bool IsCompleted
        {
            // Polls the event with a zero timeout, so it never blocks; it becomes true after
            // either success or failure.
            get { return statementRetrievalCompletedEvent.WaitOne(0, false); }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return statementRetrievalCompletedEvent; }
        }

        public object AsyncState
        {
            get { return asyncState; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }
        #endregion

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Closes the form only if it was created and then disposes it; the event is set to null so
        /// a second Dispose skips it.
        /// </summary>
        public void Dispose()
        {
            if (webBrowserForm != null)
            {
                if (webBrowserForm.Created)
                {
                    webBrowserForm.Close();
                }
                webBrowserForm.Dispose();
            }
            if (statementRetrievalCompletedEvent != null)
            {
                statementRetrievalCompletedEvent.Close();
                statementRetrievalCompletedEvent = null;
            }
        }

        #endregion
    }
}
