/*
 * Handles the password stage, where each digit is entered by calling the page script function pK
 * with a button index rather than by typing.
 */
using System;
using System.Windows.Forms;

namespace OFX.Aggregator.Implementation.WebScraping.BelleVexCC.HtmlPageProcessing
{
    public class BelleVexPasswordPageProcessor : IHtmlPageProcessor
    {
        public string Password { get; set; }

        #region IHtmlPageProcessor Members

        public void TestAssumptions(HtmlDocument document)
        {
            HtmlElement grid0 = document.GetElementById("bt0");

            if (grid0 == null)
            {
                throw new AssumptionFailedException(this, string.Format("Expected 'bt0' element not found in page!"));
            }
        }

        public void ProcessPage(HtmlDocument document, IHtmlPageProcessorFinished finished)
        {
            HtmlElement grid0 = document.GetElementById("bt0");

            // Offset between the label on button bt0 and the digit 0; for example, if bt0 shows 3,
            // difference is '0' - '3' = -3.
            int difference = '0' - grid0.InnerText[0];

            foreach (char c in Password)
            {
                pressPasswordButton(document, c, difference);
            }
        }

        private static void pressPasswordButton(HtmlDocument document, char code, int offset)
        {
            // Maps a digit to a button index. With offset -3, digit 5 gives (5 - 3 + 10) % 10 = 2
            // and digit 1 gives (1 - 3 + 10) % 10 = 8, where adding 10 keeps the value
            // non-negative before the modulo. The result lies in 0 to 9 only when Password holds
            // digit characters.
            string buttonCodeString = Convert.ToString(((code - '0') + offset + 10) % 10, 10);
            document.InvokeScript("pK", new object[] { buttonCodeString });
        }

        #endregion
    }
}
