/*
 * Captures the statement markup and then leaves the site. TestAssumptions requires an element with
 * id "PAGINA". ProcessPage takes that element's outer HTML, navigates to the exit address given at
 * construction, and passes the captured HTML to the finished callback.
 */
using System;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation.BelleVex.HtmlPageProcessing
{
    public class BelleVexStatementPageProcessor : IHtmlPageProcessor
    {
        /// <summary>
        /// Address opened after the statement is captured, supplied once through the constructor.
        /// </summary>
        private readonly string exitUrl;

        public BelleVexStatementPageProcessor(string exitUrl)
        {
            this.exitUrl = exitUrl;
        }

        public void TestAssumptions(StatementSource source, IWebBrowser webBrowser)
        {
            var document = webBrowser.Document;

            try
            {
                var pagina = document.GetElementById("PAGINA");

                if (pagina == null)
                {
                    throw new AssumptionFailedException(this, "Expected 'PAGINA' element not found in page!");
                }
            }
            catch (InvalidCastException ex)
            {
                throw new AssumptionFailedException(this, "Element found was of different type than expected!", ex);
            }
        }

        public void ProcessPage(StatementSource source, IWebBrowser webBrowser, IHtmlPageProcessorFinished finished)
        {
            var document = webBrowser.Document;
            var pagina = document.GetElementById("PAGINA");

            // The HTML is read before navigating, since leaving the page replaces the document
            // that pagina belongs to.
            var outerHtml = pagina.OuterHtml;

            webBrowser.Navigate(exitUrl);

            // This is the only processor shown that calls Finish, handing over the raw markup.
            finished.Finish(outerHtml);
        }
    }
}
