/*
 * Enters the account password through a page keypad whose digit labels can start at any digit. The
 * first key's label gives an offset, and each password character is turned into a key index passed
 * to the page's "pK" script. TestAssumptions requires that first key to exist as a TD cell;
 * otherwise it adds the trimmed text of "printContent", or "N/A", to the error.
 */
using System;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation.BelleVex.HtmlPageProcessing
{
    public class BelleVexPasswordPageProcessor : IHtmlPageProcessor
    {
        public void TestAssumptions(StatementSource source, IWebBrowser webBrowser)
        {
            var document = webBrowser.Document;
            var bt0 = document.GetElementById("bt0");

            if ((bt0 == null) || (bt0.TagName != "TD"))
            {
                var printContent = document.GetElementById("printContent");
                var additionalMessage = printContent != null ? printContent.InnerText.Trim() : "N/A";

                var message = string.Format("Expected 'bt0' element not found in page!{1}{1}Additional messages:{1}\"{0}\"", additionalMessage, Environment.NewLine);

                throw new AssumptionFailedException(this, message);
            }
        }

        public void ProcessPage(StatementSource source, IWebBrowser webBrowser, IHtmlPageProcessorFinished finished)
        {
            var document = webBrowser.Document;
            var bt0 = document.GetElementById("bt0");

            var password = GetPassword(source);
            // Offset is minus the digit on the first key; a key labelled '3' gives -3.
            var offset = '0' - bt0.InnerText[0];

            // The password is expected to contain only digits, and characters are sent in their
            // original order.
            foreach (var character in password)
            {
                PressPasswordButton(document, character, offset);
            }
        }

        private static string GetPassword(StatementSource source)
        {
            return source.Parameters["AccountPassword"];
        }

        private static void PressPasswordButton(IHtmlDocument document, char code, int offset)
        {
            // The key index holding the wanted digit is taken to be (digit + offset) mod 10, where
            // adding 10 keeps the sum non-negative. For example, with the first key labelled '3'
            // and password digit '5', this gives (5 - 3 + 10) % 10 = 2, so "2" is sent.
            var digit = Convert.ToString((code - '0' + offset + 10) % 10, 10);

            document.InvokeScript("pK", new object[] { digit });
        }
    }
}
