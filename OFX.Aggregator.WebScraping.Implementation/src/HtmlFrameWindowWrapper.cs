using System.Diagnostics;
using mshtml;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// An implementation of the <see cref="IHtmlFrameWindow"/> interface which wraps the
    /// <see cref="HTMLWindow2Class"/> class.
    /// </summary>
    internal class HtmlFrameWindowWrapper : IHtmlFrameWindow
    {
        private readonly HtmlDocumentManager documentManager;
        /// <summary>
        /// The frame's document is looked up on every read, so after the frame navigates the new
        /// document is wrapped.
        /// </summary>
        private readonly HTMLWindow2Class frame;

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlFrameWindowWrapper"/> class.
        /// </summary>
        /// <param name="frame">The native frame.</param>
        /// <param name="documentManager">The document wrapper manager.</param>
        [DebuggerStepThrough]
        public HtmlFrameWindowWrapper(HTMLWindow2Class frame, HtmlDocumentManager documentManager)
        {
            this.frame = frame;
            this.documentManager = documentManager;
        }

        /// <see cref="IHtmlFrameWindow.Document"/>
        public IHtmlDocument Document
        {
            // A frame's document is wrapped by the shared manager, which builds a document wrapper
            // with its own manager for that frame's contents.
            [DebuggerStepThrough]
            get { return this.documentManager.GetWrapper((IHTMLDocument)this.frame.document); }
        }
    }
}
