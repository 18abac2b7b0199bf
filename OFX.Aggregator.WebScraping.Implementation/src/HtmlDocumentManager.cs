using mshtml;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// A class which manages <see cref="IHtmlDocument"/> objects.
    /// </summary>
    internal class HtmlDocumentManager : IDisposable
    {
        /// <summary>
        /// One wrapper per native object keeps wrapper identity stable, so == comparisons between
        /// wrappers match the same DOM node.
        /// </summary>
        private readonly Dictionary<IHTMLDocument, IHtmlDocument> nativeToWrapperDocumentDictionary =
            new Dictionary<IHTMLDocument, IHtmlDocument>();

        private readonly Dictionary<IHTMLElementCollection, IHtmlElementCollection> nativeToWrapperElementCollectionDictionary =
            new Dictionary<IHTMLElementCollection, IHtmlElementCollection>();

        private readonly Dictionary<IHTMLElement, IHtmlElement> nativeToWrapperElementDictionary =
            new Dictionary<IHTMLElement, IHtmlElement>();

        private readonly Dictionary<HTMLWindow2Class, IHtmlFrameWindow> nativeToWrapperFrameDictionary =
            new Dictionary<HTMLWindow2Class, IHtmlFrameWindow>();

        /// <summary>
        /// Gets the wrapper for a native element. This will create the wrapper if needed or use an 
        /// existing wrapper for the element.
        /// </summary>
        /// <param name="nativeElement">The native element.</param>
        /// <returns>The wrapper for the element.</returns>
        public IHtmlElement GetWrapper(IHTMLElement nativeElement)
        {
            if (nativeElement == null)
            {
                return null;
            }
            IHtmlElement htmlElement;
            if (!this.nativeToWrapperElementDictionary.TryGetValue(nativeElement, out htmlElement))
            {
                htmlElement = new HtmlElementWrapper(nativeElement, this);
                this.nativeToWrapperElementDictionary.Add(nativeElement, htmlElement);
            }
            return htmlElement;
        }

        /// <summary>
        /// Gets the wrapper for a native document. This will create the wrapper if needed or use an 
        /// existing wrapper for the document.
        /// </summary>
        /// <param name="nativeDocument">The native document.</param>
        /// <returns>The wrapper for the document.</returns>
        public IHtmlDocument GetWrapper(IHTMLDocument nativeDocument)
        {
            if (nativeDocument == null)
            {
                return null;
            }
            IHtmlDocument htmlDocument;
            if (!this.nativeToWrapperDocumentDictionary.TryGetValue(nativeDocument, out htmlDocument))
            {
                // The cast assumes the native document is the concrete HTMLDocumentClass; any
                // other implementation throws InvalidCastException.
                htmlDocument = new HtmlDocumentWrapper((HTMLDocumentClass)nativeDocument);
                this.nativeToWrapperDocumentDictionary.Add(nativeDocument, htmlDocument);
            }
            return htmlDocument;
        }

        /// <summary>
        /// Gets the wrapper for a native element collection. This will create the wrapper if needed or
        /// use an existing wrapper for the collection.
        /// </summary>
        /// <param name="nativeElementCollection">The native element collection.</param>
        /// <returns>The wrapper for the element collection.</returns>
        public IHtmlElementCollection GetWrapper(IHTMLElementCollection nativeElementCollection)
        {
            if (nativeElementCollection == null)
            {
                return null;
            }
            IHtmlElementCollection htmlElementCollection;
            if (!this.nativeToWrapperElementCollectionDictionary.TryGetValue(nativeElementCollection, 
                out htmlElementCollection))
            {
                htmlElementCollection = new HtmlElementCollectionWrapper(nativeElementCollection, this);
                this.nativeToWrapperElementCollectionDictionary.Add(nativeElementCollection, htmlElementCollection);
            }
            return htmlElementCollection;
        }
        
        /// <summary>
        /// Gets the wrapper for a native window. This will create the wrapper if needed or use an 
        /// existing wrapper for the window.
        /// </summary>
        /// <param name="nativeFrame">The native window.</param>
        /// <returns>The wrapper for the window.</returns>
        public IHtmlFrameWindow GetWrapper(HTMLWindow2Class nativeFrame)
        {
            if (nativeFrame == null)
            {
                return null;
            }
            IHtmlFrameWindow htmlFrame;
            if (!this.nativeToWrapperFrameDictionary.TryGetValue(nativeFrame, out htmlFrame))
            {
                htmlFrame = new HtmlFrameWindowWrapper(nativeFrame, this);
                this.nativeToWrapperFrameDictionary.Add(nativeFrame, htmlFrame);
            }
            return htmlFrame;
        }

        /// <summary>
        /// Gets the wrapper for a native object. This will create the wrapper if needed or use an 
        /// existing wrapper for the object.
        /// </summary>
        /// <param name="obj">The object to wrap.</param>
        /// <returns>The wrapper for the object.</returns>
        public object GetWrapper(object obj)
        {
            // Order matters: a type matching several interfaces gets the first wrapper kind
            // tested, with elements checked before collections, frames and documents.
            if (obj == null)
            {
                return null;
            }
            if (obj is IHTMLElement)
            {
                return this.GetWrapper((IHTMLElement)obj);
            }
            if (obj is IHTMLElementCollection)
            {
                return this.GetWrapper((IHTMLElementCollection)obj);
            }
            if (obj is HTMLWindow2Class)
            {
                return this.GetWrapper((HTMLWindow2Class)obj);
            }
            if (obj is IHTMLDocument)
            {
                return this.GetWrapper((IHTMLDocument)obj);
            }            
            // Anything else, for example a text node, is rejected rather than returned unwrapped.
            throw new ArgumentException("Unknown HTML object type", "obj");
        }

        /// <see cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            // Each native key is released once here, so wrappers still held by callers point at
            // released objects after disposal.
            if (this.nativeToWrapperFrameDictionary != null && this.nativeToWrapperFrameDictionary.Count > 0)
            {
                // Release COM objects for all of our frame to windows mappings.
                foreach (HTMLWindow2Class nativeFrame in this.nativeToWrapperFrameDictionary.Keys)
                {
                    Marshal.ReleaseComObject(nativeFrame);
                }
                this.nativeToWrapperFrameDictionary.Clear();
            }
            if (this.nativeToWrapperElementDictionary != null && this.nativeToWrapperElementDictionary.Count > 0)
            {
                // Release COM objects for all of our DOM element mappings.
                foreach (IHTMLElement nativeElement in this.nativeToWrapperElementDictionary.Keys)
                {
                    Marshal.ReleaseComObject(nativeElement);
                }
                this.nativeToWrapperElementDictionary.Clear();
            }
            if (this.nativeToWrapperElementCollectionDictionary != null && this.nativeToWrapperElementCollectionDictionary.Count > 0)
            {
                // Release COM objects for all of our DOM element collection mappings.
                foreach (IHTMLElementCollection nativeElementCollection in this.nativeToWrapperElementCollectionDictionary.Keys)
                {
                    Marshal.ReleaseComObject(nativeElementCollection); 
                }                
                this.nativeToWrapperElementCollectionDictionary.Clear();
            }
            // Nested document wrappers created for frames own their own managers, which are not
            // disposed here; only their native documents are released.
            if (this.nativeToWrapperDocumentDictionary != null && this.nativeToWrapperDocumentDictionary.Count > 0)
            {
                // Release COM objects for all of our document mappings.
                foreach (IHTMLDocument nativeDocument in this.nativeToWrapperDocumentDictionary.Keys)
                {
                    Marshal.ReleaseComObject(nativeDocument); 
                }                
                this.nativeToWrapperDocumentDictionary.Clear();
            }
        }
    }
}
