/*
 * Opens the account page for the account named in the statement source. TestAssumptions checks the
 * current page has exactly three frames. ProcessPage then builds the target address from UrlFormat
 * and the "AccountNumber" parameter and navigates to it, without calling the finished callback.
 */
using System;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation.BelleVex.HtmlPageProcessing
{
    public class BelleVexAccountHomePageProcessor : IHtmlPageProcessor
    {
        /// <summary>
        /// Composite format string whose {0} receives the account number; it must be set before
        /// ProcessPage runs, because string.Format throws on a null format.
        /// </summary>
        public string UrlFormat { get; set; }

        public void TestAssumptions(StatementSource source, IWebBrowser webBrowser)
        {
            var document = webBrowser.Document;

            try
            {
                if (document.Frames.Count != 3)
                {
                    throw new AssumptionFailedException(this, string.Format("Expected 3 IFRAMEs in page, found {0}.", document.Frames.Count));
                }
            }
            catch (InvalidCastException ex)
            {
                // Any InvalidCastException from the browser wrapper is rethrown as an assumption
                // failure, keeping the original as the inner exception.
                throw new AssumptionFailedException(this, "Element found was of different type than expected!", ex);
            }
        }

        public void ProcessPage(StatementSource source, IWebBrowser webBrowser, IHtmlPageProcessorFinished finished)
        {
            string url = string.Format(UrlFormat, source.Parameters["AccountNumber"]);

            webBrowser.Navigate(url);
        }
    }
}
