/*
 * Presents a native element collection as a read-only collection of element wrappers. Every
 * element read goes through the shared document manager, which returns the wrapper it already
 * stores for a native element or creates and stores a new one. All those wrappers and their native
 * objects are then released together when that manager is disposed. Count and items are read live
 * from the native collection on each access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation
{
    /// <summary>
    /// An implementation of the <see cref="IHtmlElementCollection"/> interface which wraps a 
    /// <see cref="mshtml.IHTMLElementCollection"/> object.
    /// </summary>
    internal class HtmlElementCollectionWrapper : IHtmlElementCollection
    {
        /// <summary>
        /// The manager that stores the wrappers met through this collection; its Dispose releases
        /// their native objects.
        /// </summary>
        private readonly HtmlDocumentManager documentManager;
        private readonly mshtml.IHTMLElementCollection nativeCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlElementCollectionWrapper"/> class.
        /// </summary>
        /// <param name="nativeCollection">The native HTML tags collection.</param>
        /// <param name="documentManager">The document wrapper manager.</param>
        [DebuggerStepThrough]
        public HtmlElementCollectionWrapper(mshtml.IHTMLElementCollection nativeCollection, 
            HtmlDocumentManager documentManager)
        {
            this.nativeCollection = nativeCollection;
            this.documentManager = documentManager;
        }

        /// <see cref="IEnumerable&lt;T&gt;.GetEnumerator"/>
        public IEnumerator<IHtmlElement> GetEnumerator()
        {
            // Copies the current items into a list first, so the enumerator is a snapshot, and
            // Count is read from the native collection on each pass of the loop.
            var elements = new List<IHtmlElement>(this.Count);
            for (int i = 0; i < this.Count; ++i)
            {
                elements.Add(this[i]);
            }
            return elements.GetEnumerator();
        }

        /// <see cref="ICollection&lt;T&gt;.Add"/>
        [DebuggerStepThrough]
        public void Add(IHtmlElement item)
        {
            throw new NotSupportedException();
        }

        /// <see cref="ICollection&lt;T&gt;.Clear"/>
        [DebuggerStepThrough]
        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <see cref="ICollection&lt;T&gt;.Contains"/>
        [DebuggerStepThrough]
        public bool Contains(IHtmlElement item)
        {
            // Compares by reference, so an item is found only if it is the very wrapper the
            // manager hands out for that native element; a wrapper built separately around the
            // same element is not found.
            for (int i = 0; i < this.Count; ++i)
            {
                if (item == this[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <see cref="ICollection&lt;T&gt;.CopyTo"/>
        [DebuggerStepThrough]
        public void CopyTo(IHtmlElement[] array, int arrayIndex)
        {
            // No bounds check is made here: with Count 3 and arrayIndex 2, an array of length 4
            // throws IndexOutOfRangeException when index 4 is written.
            for (int i = 0; i < this.Count; ++i)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        /// <see cref="IEnumerable.GetEnumerator"/>
        [DebuggerStepThrough]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <see cref="ICollection&lt;T&gt;.Remove"/>
        [DebuggerStepThrough]
        public bool Remove(IHtmlElement item)
        {
            throw new NotSupportedException();
        }

        /// <see cref="IHtmlElementCollection.Count"/>
        public int Count
        {
            [DebuggerStepThrough]
            get { return this.nativeCollection.length; }
        }

        /// <see cref="IHtmlElementCollection.IsReadOnly"/>
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <see cref="IHtmlElementCollection.Tags(string)"/>
        [DebuggerStepThrough]
        public IHtmlElementCollection Tags(string tagName)
        {
            // The filtered result also goes through the manager, so it is stored and released with
            // the other wrappers.
            return this.documentManager.GetWrapper((mshtml.IHTMLElementCollection)this.nativeCollection.tags(tagName));
        }

        /// <see cref="IHtmlElementCollection.this[int]"/>
        public IHtmlElement this[int index]
        {
            [DebuggerStepThrough]
            get
            {
                // Passes the index as the first argument of item and 0 as the second; the object
                // overload of GetWrapper picks the wrapper by the native object's runtime type,
                // and the cast requires that type to be an element.
                return (IHtmlElement)this.documentManager.GetWrapper(this.nativeCollection.item(index, 0));
            }
        }
    }
}
