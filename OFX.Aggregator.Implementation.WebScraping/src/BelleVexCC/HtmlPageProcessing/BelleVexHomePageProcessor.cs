/*
 * Handles the login stage: it requires an element with id fca, focuses it and types UserName into
 * it as simulated keystrokes.
 */
using System.Windows.Forms;

namespace OFX.Aggregator.Implementation.WebScraping.BelleVexCC.HtmlPageProcessing
{
    public class BelleVexHomePageProcessor : IHtmlPageProcessor
    {
        public string UserName { get; set; }

        #region IHtmlPageProcessor Members

        public void TestAssumptions(HtmlDocument document)
        {
            HtmlElement usernameField = document.GetElementById("fca");

            if (usernameField == null)
            {
                throw new AssumptionFailedException(this, string.Format("Expected 'fca' element not found in page!"));
            }
        }

        public void ProcessPage(HtmlDocument document, IHtmlPageProcessorFinished finished)
        {
            HtmlElement usernameField = document.GetElementById("fca");

            usernameField.Focus();
            // SendWait sends keys to whatever control has focus and waits until they are
            // processed, so the Focus call must come first; SendKeys also treats characters such
            // as +, ^, % and braces as special.
            SendKeys.SendWait(UserName);
        }

        #endregion
    }
}
