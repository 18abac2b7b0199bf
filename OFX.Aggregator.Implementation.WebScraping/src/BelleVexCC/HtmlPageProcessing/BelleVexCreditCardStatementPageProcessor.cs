/*
 * Handles the final stage, the statement page. Here the second top frame contains one nested
 * frame, and that frame's document holds the PAGINA element. TestAssumptions also requires an
 * anchor in the second frame whose href contains exitSiteAddress. ProcessPage captures the outer
 * HTML of PAGINA, clicks that exit link, and then passes the captured HTML to Finish, which
 * completes the retrieval.
 */
using System;
using System.Windows.Forms;
using mshtml;

namespace OFX.Aggregator.Implementation.WebScraping.BelleVexCC.HtmlPageProcessing
{
    public class BelleVexCreditCardStatementPageProcessor : IHtmlPageProcessor
    {
        /// <summary>
        /// Substring matched against each link's href to find the exit link; only containment is
        /// tested, not the full address.
        /// </summary>
        const string exitSiteAddress = "tpl.asp?SRV=00801";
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

                object i = 1;
                HTMLWindow2Class frame1 = (HTMLWindow2Class)htmlDocument.frames.item(ref i);

                // The same boxed index variable is reused, and 0 selects the single nested frame
                // inside the second top frame.
                i = 0;
                FramesCollection frame1Frames = frame1.document.frames;

                if (frame1Frames.length != 1)
                {
                    throw new AssumptionFailedException(this, string.Format("Expected 1 IFRAME in page, found {0}.", frame1Frames.length));
                }

                HTMLWindow2Class frame2 = (HTMLWindow2Class)frame1Frames.item(ref i);

                IHTMLDocument3 frame2Document = (IHTMLDocument3)frame2.document;

                IHTMLElement pagina = frame2Document.getElementById("PAGINA");
                if (pagina == null)
                {
                    throw new AssumptionFailedException(this, string.Format("Expected 'PAGINA' element not found in page!"));
                }

                // inefficient search, but I have found no other way
                bool foundExitButton = false;
                // All anchors in the second frame's document are scanned in order, and the first
                // one whose href contains the constant ends the search.
                IHTMLElementCollection linksCollection = (IHTMLElementCollection)frame1.document.all.tags("a");
                // The foreach casts each item to HTMLAnchorElementClass, and a failed cast is
                // caught below as an assumption failure.
                foreach(HTMLAnchorElementClass link in linksCollection)
                {
                    string href = (string)link.getAttribute("href", 0);
                    if (!string.IsNullOrEmpty(href) && href.Contains(exitSiteAddress))
                    {
                        foundExitButton = true;
                        break;
                    }
                }

                if (!foundExitButton)
                {
                    throw new AssumptionFailedException(this, string.Format("Expected exit button 'A' element not found in page!"));
                }
            }
            catch (InvalidCastException e)
            {
                throw new AssumptionFailedException(this, "Element found was of different type than expected!", e);
            }
        }

        public void ProcessPage(HtmlDocument document, IHtmlPageProcessorFinished finished)
        {
            HTMLDocumentClass htmlDocument = (HTMLDocumentClass)document.DomDocument;

            object i = 1;
            HTMLWindow2Class frame1 = (HTMLWindow2Class)htmlDocument.frames.item(ref i);

            i = 0;
            FramesCollection frame1Frames = frame1.document.frames;

            HTMLWindow2Class frame2 = (HTMLWindow2Class)frame1Frames.item(ref i);

            IHTMLDocument3 frame2Document = (IHTMLDocument3)frame2.document;

            IHTMLElement pagina = frame2Document.getElementById("PAGINA");
            // The HTML is captured before the exit link is clicked, because the click can navigate
            // away from this frame.
            string statementHtml = pagina.outerHTML;

            IHTMLElementCollection linksCollection = (IHTMLElementCollection)frame1.document.all.tags("a");
            foreach (HTMLAnchorElementClass link in linksCollection)
            {
                string href = (string)link.getAttribute("href", 0);
                if (!string.IsNullOrEmpty(href) && href.Contains(exitSiteAddress))
                {
                    // Only the first matching link is clicked; if none matches, nothing is clicked
                    // but Finish is still called.
                    link.click();
                    break;
                }
            }
            
            // Finish sets the completion event and invokes the callback before the async result
            // advances its index and detaches its handler, so the callback runs while this call is
            // still on the stack.
            finished.Finish(statementHtml);
        }

        #endregion
    }
}
