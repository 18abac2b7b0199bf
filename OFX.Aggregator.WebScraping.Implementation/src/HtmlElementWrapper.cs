using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// An <see cref="IHtmlElement"/> which wraps another <see cref="mshtml.IHTMLElement"/> interface.
    /// </summary>
    internal class HtmlElementWrapper : IHtmlElement
    {
        private readonly HtmlDocumentManager documentManager;
        private readonly mshtml.IHTMLElement element;

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlElementWrapper"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="documentManager">The document wrapper manager.</param>
        [DebuggerStepThrough]
        public HtmlElementWrapper(mshtml.IHTMLElement element, HtmlDocumentManager documentManager)
        {
            this.element = element;
            this.documentManager = documentManager;
        }

        /// <see cref="IHtmlElement.Document"/>
        public IHtmlDocument Document
        {
            [DebuggerStepThrough]
            get 
            {
                // Unlike the constructors, this manager yields a document wrapper built from the
                // DOM alone, so InvokeScript on it throws.
                return documentManager.GetWrapper((mshtml.IHTMLDocument)this.element.document);
            }
        }

        /// <see cref="IHtmlElement.TagName"/>
        public string TagName
        {
            [DebuggerStepThrough]
            get { return this.element.tagName; }
        }

        /// <see cref="IHtmlElement.InnerText"/>
        public string InnerText
        {
            [DebuggerStepThrough]
            get
            { 
                return this.element.innerText; 
            }
            [DebuggerStepThrough]
            set
            { 
                this.element.innerText = value; 
            }
        }

        /// <see cref="IHtmlElement.InnerHtml"/>
        public string InnerHtml
        {
            [DebuggerStepThrough]
            get
            {
                return this.element.innerHTML;
            }
            [DebuggerStepThrough]
            set
            {
                this.element.innerHTML = value;
            }
        }
        
        /// <see cref="IHtmlElement.OuterHtml"/>
        public string OuterHtml
        {
            [DebuggerStepThrough]
            get
            {
                return this.element.outerHTML;
            }
            [DebuggerStepThrough]
            set
            {
                this.element.outerHTML = value;
            }
        }
        
        /// <see cref="IHtmlElement.Children"/>
        public IHtmlElementCollection Children
        {
            [DebuggerStepThrough]
            get 
            { 
                // children is returned as object and cast; the wrapper is reused if the same
                // native collection is returned again.
                return this.documentManager.GetWrapper((mshtml.IHTMLElementCollection)this.element.children); 
            }
        }

        /// <see cref="IHtmlElement.Focus"/>
        [DebuggerStepThrough]
        public void Focus()
        {
            ((mshtml.IHTMLElement2)element).focus();
        }

        /// <see cref="IHtmlElement.Click"/>
        [DebuggerStepThrough]
        public void Click()
        {
            this.element.click();
        }

        /// <see cref="IHtmlElement.GetAttribute(string)"/>
        [DebuggerStepThrough]
        public string GetAttribute(string name)
        {
            // Flag 0 makes the lookup case-insensitive; a value that is not a string, such as a
            // number or a boolean, is given as its text, and a missing attribute gives null.
            object value = this.element.getAttribute(name, 0);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
