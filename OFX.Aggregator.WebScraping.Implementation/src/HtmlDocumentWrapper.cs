using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// An implementation of the <see cref="IHtmlDocument"/> interface which wraps a <see cref="HtmlDocument"/>
    /// object.
    /// </summary>
    internal class HtmlDocumentWrapper : IHtmlDocument
    {
        private readonly HtmlDocumentManager documentManager;
        /// <summary>
        /// Always set; htmlDocument is only set when built from a Windows Forms HtmlDocument, so
        /// frame documents lack it.
        /// </summary>
        private readonly mshtml.HTMLDocumentClass htmlDomDocument;
        private readonly HtmlDocument htmlDocument;

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlDocumentWrapper"/> class.
        /// </summary>
        /// <param name="htmlDomDocument">The DOM document.</param>
        [DebuggerStepThrough]
        public HtmlDocumentWrapper(mshtml.HTMLDocumentClass htmlDomDocument)
        {
            // Each document wrapper has its own manager, so wrappers and their COM references are
            // scoped to and released with this document.
            this.documentManager = new HtmlDocumentManager();
            this.htmlDomDocument = htmlDomDocument;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlDocumentWrapper"/> class.
        /// </summary>
        /// <param name="htmlDocument">The document.</param>
        [DebuggerStepThrough]
        public HtmlDocumentWrapper(HtmlDocument htmlDocument)
        {
            this.documentManager = new HtmlDocumentManager();
            this.htmlDocument = htmlDocument;
            this.htmlDomDocument = (mshtml.HTMLDocumentClass)htmlDocument.DomDocument;
        }

        /// <see cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            this.documentManager.Dispose();
        }

        /// <see cref="IHtmlDocument.GetElementById"/>
        [DebuggerStepThrough]
        public IHtmlElement GetElementById(string id)
        {
            return this.documentManager.GetWrapper(this.htmlDomDocument.getElementById(id));
        }

        /// <see cref="IHtmlDocument.InvokeScript"/>
        [DebuggerStepThrough]
        public void InvokeScript(string scriptName, object[] args)
        {
            // Documents reached through frames have no Windows Forms HtmlDocument, so scripts can
            // only be invoked on the top-level document.
            if (this.htmlDocument == null)
            {
                throw new InvalidOperationException();
            }
            this.htmlDocument.InvokeScript(scriptName, args);
        }
        
        /// <see cref="IHtmlDocument.Frames"/>
        public IList<IHtmlFrameWindow> Frames
        {
            // A new list is built on every read, though the frame wrappers inside it are reused.
            [DebuggerStepThrough]
            get { return new HtmlFrameWindowList(this.htmlDomDocument.frames, this.documentManager); }
        }

        /// <see cref="IHtmlDocument.All"/>
        public IHtmlElementCollection All
        {
            [DebuggerStepThrough]
            get { return this.documentManager.GetWrapper(this.htmlDomDocument.all); }
        }
    }
}
