using System;
using System.Windows.Forms;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// An <see cref="WebStatementRetrievalAsyncResult"/> object which uses a real <see cref="WebBrowser"/> control.
    /// </summary>
    public class WebStatementRetrievalAsyncResult : Infrastructure.WebStatementRetrievalAsyncResult
    {
        private readonly IProgressReport progressReport;
        private readonly StatementSource statementSource;
        /// <summary>
        /// Created per retrieval and disposed both on failure and on Dispose, so a retrieval cannot
        /// be restarted on the same instance.
        /// </summary>
        private readonly WebBrowser webBrowser = new WebBrowser();
       
        /// <summary>
        /// Initializes a new instance of the <see cref="WebStatementRetrievalAsyncResult"/> class.
        /// </summary>
        /// <param name="callback">The AsyncCallback delegate.</param>
        /// <param name="workflow">The statement import workflow.</param>
        /// <param name="initialAddress">The address to navigate to as the first step of web based statement retrieval.</param>
        /// <param name="htmlProcessors">The HTML page processors to be used. The first processor will process the initial
        /// page found at <paramref name="initialAddress"/>.</param>
        /// <param name="progressReport">An object for tracking the progress of statement retrieval. Can be <see langword="null"/>.</param>
        public WebStatementRetrievalAsyncResult(AsyncCallback callback, IStatementProcessingWorkflow workflow, 
            string initialAddress, IHtmlPageProcessor[] htmlProcessors, IProgressReport progressReport) :
            base(callback, workflow, htmlProcessors)
        {
            this.statementSource = workflow.StatementSource;
            this.progressReport = progressReport;
            if (progressReport != null)
            {
                // Reports stage 0 of the processor count before any page loads.
                progressReport.OnProgress(this.CurrentStageIndex, this.HtmlProcessors.Length);
            }
            this.webBrowser.Navigate(initialAddress);
            // The handler is attached after Navigate, so a page that completes synchronously from
            // cache is handled by the ready-state check below instead.
            this.webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted;
            if (this.webBrowser.ReadyState == System.Windows.Forms.WebBrowserReadyState.Complete) // For a cached page
            {
                this.ProcessPage(this.webBrowser);
            }
        }

        /// <see cref="Infrastructure.WebStatementRetrievalAsyncResult.Exception"/>
        public override Exception Exception
        {
            protected set 
            {
                // Setting the exception ends the run: the browser is disposed, so no further page
                // is processed. Progress does not finish here; the workflow reports the error.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                base.Exception = value;
                this.webBrowser.Dispose();
            }
        }
        
        /// <see cref="Infrastructure.WebStatementRetrievalAsyncResult.Dispose(bool)"/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.webBrowser.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs the current processor against the loaded page and moves to the next stage on
        /// success; once no processor remains, the handler is detached and progress finishes.
        /// </summary>
        private void ProcessPage(WebBrowser browser)
        {
            var processor = this.CurrentProcessor;
            if (processor != null)
            {
                try
                {
                    // A fresh wrapper per page, disposed right after processing, releases the COM
                    // objects gathered for this page before the next one loads.
                    using (var webBrowser = new WebBrowserWrapper(browser))
                    {
                        // Assumptions are tested before processing so a page that does not look as
                        // expected fails with AssumptionFailedException rather than partial work.
                        processor.TestAssumptions(this.statementSource, webBrowser);
                        processor.ProcessPage(this.statementSource, webBrowser, this);
                    }
                    ++this.CurrentStageIndex;
                    if (this.progressReport != null)
                    {
                        this.progressReport.OnProgress(this.CurrentStageIndex, this.HtmlProcessors.Length);
                    }
                    if (this.CurrentProcessor == null)
                    {
                        // Detaching stops further page loads, such as redirects, from being
                        // processed after the final stage.
                        browser.DocumentCompleted -= this.webBrowser_DocumentCompleted;
                        if (this.progressReport != null)
                        {
                            this.progressReport.OnFinish();
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Every exception of a page step, such as AssumptionFailedException,
                    // ArgumentException or COMException, is recorded, so the run ends and the
                    // workflow is called back with it.
                    this.HandleException(exception);
                }
            }
        }

        private void webBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            var browser = (WebBrowser)sender;
            // DocumentCompleted also fires for each frame; acting only when the whole browser is
            // Complete processes each page once.
            if (browser.ReadyState == System.Windows.Forms.WebBrowserReadyState.Complete)
            {
                this.ProcessPage(browser);
            }
        }
    }
}
