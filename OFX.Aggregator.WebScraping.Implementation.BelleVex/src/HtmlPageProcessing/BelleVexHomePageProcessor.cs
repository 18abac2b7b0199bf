/*
 * Fills in the login username on the home page. TestAssumptions rejects any username that is not
 * exactly seven characters long and any page lacking an element with id "fca". ProcessPage writes
 * the username into that element and then runs a page script, so TestAssumptions must pass first
 * or ProcessPage would dereference a null element.
 */
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation.BelleVex.HtmlPageProcessing
{
    public class BelleVexHomePageProcessor : IHtmlPageProcessor
    {
        public void TestAssumptions(StatementSource source, IWebBrowser webBrowser)
        {
            var username = GetUserName(source);

            // Only the length is checked; "1234567" passes, while "123456" or "12345678" fails.
            if (username.Length != 7)
            {
                throw new AssumptionFailedException(this, "Username isn't 7-digits long, as expected.");
            }

            var document = webBrowser.Document;
            var fca = document.GetElementById("fca");

            if (fca == null)
            {
                throw new AssumptionFailedException(this, "Expected 'fca' element not found in page!");
            }
        }

        public void ProcessPage(StatementSource source, IWebBrowser webBrowser, IHtmlPageProcessorFinished finished)
        {
            var document = webBrowser.Document;
            var fca = document.GetElementById("fca");

            // This reads the same "AccountUserName" key that GetUserName reads.
            var username = source.Parameters["AccountUserName"];

            fca.InnerText = username;
            // Setting InnerText raises no key event, so the page's besx_onkeyup script is called
            // with no arguments once the value is in place.
            document.InvokeScript("besx_onkeyup", null);
        }

        private static string GetUserName(StatementSource source)
        {
            return source.Parameters["AccountUserName"];
        }
    }
}
