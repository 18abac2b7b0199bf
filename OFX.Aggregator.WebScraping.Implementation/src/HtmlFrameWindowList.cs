using System.Collections.Generic;
using mshtml;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// A list of <see cref="IHtmlFrameWindow"/> objects.
    /// </summary>
    internal class HtmlFrameWindowList : List<IHtmlFrameWindow>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlFrameWindowList"/> class.
        /// </summary>
        /// <param name="frames">The native frames.</param>
        /// <param name="documentManager">The document wrapper manager.</param>
        public HtmlFrameWindowList(IHTMLFramesCollection2 frames, HtmlDocumentManager documentManager)
        {
            // Frames are listed once at construction; frames added or removed later are not
            // reflected in this list.
            for (int i = 0; i < frames.length; ++i)
            {
                // item takes its index by reference as a VARIANT, so the int is boxed into a local
                // object first.
                object index = i;
                HTMLWindow2Class frame = (HTMLWindow2Class)frames.item(ref index);
                base.Add(documentManager.GetWrapper(frame));
            }
        }
    }
}
