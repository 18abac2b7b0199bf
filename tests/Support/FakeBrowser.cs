/*
 * FakeBrowser acts as the browser, its document and the page processors' finish callback at once.
 * A processor given it reads elements and frames from what the test set up, and every navigation,
 * script call and finish lands in Log in call order. FakeElement carries only tag, text and HTML
 * fields; its other members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using OFX.Aggregator.WebScraping.Infrastructure;

namespace OFX.Aggregator.Tests.Support
{
    /// <summary>
    /// A browser over a page that the test gives: its elements by id and its frames. Scripts that
    /// the page processors invoke and addresses that they navigate to are written to Log.
    /// </summary>
    public sealed class FakeBrowser : IWebBrowser, IHtmlDocument, IHtmlPageProcessorFinished
    {
        /// <summary>
        /// Entries read "navigate &lt;url&gt;", "&lt;script&gt;(&lt;args&gt;)" or "finish
        /// &lt;html&gt;", so a test can assert the exact sequence of calls.
        /// </summary>
        public readonly List<string> Log = new List<string>();
        public readonly Dictionary<string, IHtmlElement> Elements = new Dictionary<string, IHtmlElement>();

        /// <summary>
        /// Frames is a fixed array of the given length with null entries, so a processor can count
        /// frames but gets no frame objects.
        /// </summary>
        public FakeBrowser(int frames = 0)
        {
            Frames = new IHtmlFrameWindow[frames];
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated id, so each id can be added only once.
        /// </summary>
        public FakeElement Add(string id, string tagName, string innerText)
        {
            var element = new FakeElement { TagName = tagName, InnerText = innerText };
            Elements.Add(id, element);
            return element;
        }

        /// <summary>
        /// Returns the browser itself, so browser and document share one element table.
        /// </summary>
        public IHtmlDocument Document { get { return this; } }
        public Uri Url { get { return null; } }
        /// <summary>
        /// The state is always Complete and DocumentCompleted never fires, since its handlers are
        /// discarded.
        /// </summary>
        public WebBrowserReadyState ReadyState { get { return WebBrowserReadyState.Complete; } }
        public event EventHandler<WebBrowserDocumentCompletedEventArgs> DocumentCompleted { add { } remove { } }

        public void Navigate(string url)
        {
            Log.Add("navigate " + url);
        }

        public IList<IHtmlFrameWindow> Frames { get; private set; }
        public IHtmlElementCollection All { get { throw new NotSupportedException(); } }

        public IHtmlElement GetElementById(string id)
        {
            IHtmlElement element;
            // An unknown id gives null rather than throwing.
            return Elements.TryGetValue(id, out element) ? element : null;
        }

        public void InvokeScript(string scriptName, object[] args)
        {
            // Null args log as empty parentheses; other arguments are joined with commas and no
            // spaces.
            Log.Add(scriptName + "(" + string.Join(",", args ?? new object[0]) + ")");
        }

        public void Finish(string html)
        {
            Log.Add("finish " + html);
        }
    }

    public sealed class FakeElement : IHtmlElement
    {
        public IHtmlDocument Document { get { throw new NotSupportedException(); } }
        public string TagName { get; set; }
        public string InnerText { get; set; }
        public string InnerHtml { get; set; }
        public string OuterHtml { get; set; }
        public IHtmlElementCollection Children { get { throw new NotSupportedException(); } }
        public void Focus() { throw new NotSupportedException(); }
        public void Click() { throw new NotSupportedException(); }
        public string GetAttribute(string name) { throw new NotSupportedException(); }
    }
}
