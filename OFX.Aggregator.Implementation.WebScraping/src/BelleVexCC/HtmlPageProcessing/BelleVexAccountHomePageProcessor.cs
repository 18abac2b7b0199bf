/*
 * Handles the account home page stage. It checks that the page has three frames, that the second
 * frame holds an element with id tdAtalhos, and that this element's third child is a link with an
 * href and the exact text CC. It then clicks that link, and the resulting navigation brings the
 * next DocumentCompleted to the following stage. TestAssumptions and
 * getCreditCardStatementMenuLink walk the same path, so both must change together if the page
 * layout changes.
 */
using System;
using System.Windows.Forms;
using mshtml;

namespace OFX.Aggregator.Implementation.WebScraping.BelleVexCC.HtmlPageProcessing
{
    public class BelleVexAccountHomePageProcessor : IHtmlPageProcessor
    {
        #region IHtmlPageProcessor Members

        public void TestAssumptions(HtmlDocument document)
        {
            try
            {
                HTMLDocumentClass htmlDocument = (HTMLDocumentClass)document.DomDocument;
                if (htmlDocument.frames.length != 3)
                {
                    throw new AssumptionFailedException(this, string.Format("Expected 3 IFRAMEs in page, found {0}.", htmlDocument.frames.length));
                }

                // Frame indexes are zero-based and passed by ref as an object, so 1 selects the
                // second frame.
                object i = 1;
                HTMLWindow2Class frame1 = (HTMLWindow2Class)htmlDocument.frames.item(ref i);

                IHTMLDocument3 frame1Document = (IHTMLDocument3)frame1.document;

                HTMLTableCellClass menuElement = (HTMLTableCellClass)frame1Document.getElementById("tdAtalhos");
                if (menuElement == null)
                {
                    throw new AssumptionFailedException(this, string.Format("Expected element with id {0} not found in page!", "tdAtalhos"));
                }

                // item(2, 0) picks the third child; if that child is not an anchor the cast fails,
                // and the catch below reports it.
                HTMLAnchorElementClass creditCardCommand = (HTMLAnchorElementClass)((IHTMLElementCollection)menuElement.children).item(2, 0);
                if (creditCardCommand == null)
                {
                    throw new AssumptionFailedException(this, string.Format("Expected element not found in page!"));
                }
                if (creditCardCommand.getAttribute("href", 0) == null)
                {
                    throw new AssumptionFailedException(this, string.Format("Element does not contain expected attribute @href!"));
                }
                // The text must equal CC exactly, because any other label would mean a different
                // link sits in that position.
                if (string.IsNullOrEmpty(creditCardCommand.innerText) || creditCardCommand.innerText != "CC")
                {
                    throw new AssumptionFailedException(this, string.Format("Element does not contain known text!"));
                }
            }
            catch (InvalidCastException e)
            {
                throw new AssumptionFailedException(this, "Element found was of different type than expected!", e);
            }
        }

        public void ProcessPage(HtmlDocument document, IHtmlPageProcessorFinished finished)
        {
            IHTMLElement creditCardStatementMenuLink = getCreditCardStatementMenuLink(document);

            // This stage never calls Finish: it completes by navigation, and the async result then
            // moves to the next processor.
            creditCardStatementMenuLink.click();
        }

        #endregion

        /// <summary>
        /// Repeats the lookup validated by TestAssumptions without any checks, so it relies on
        /// TestAssumptions having run first on the same document.
        /// </summary>
        private static IHTMLElement getCreditCardStatementMenuLink(HtmlDocument document)
        {
            HTMLDocumentClass htmlDocument = (HTMLDocumentClass)document.DomDocument;

            object index = 1;
            HTMLWindow2Class frame1 = (HTMLWindow2Class)htmlDocument.frames.item(ref index);

            IHTMLDocument3 frame1Document = (IHTMLDocument3)frame1.document;

            IHTMLElement menuElement = frame1Document.getElementById("tdAtalhos");
            IHTMLElement creditCardCommand = (IHTMLElement)((IHTMLElementCollection)menuElement.children).item(2, 0);
            return creditCardCommand;
        }
    }
}
