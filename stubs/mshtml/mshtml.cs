/*
 * Stand-in for the mshtml interop assembly of Internet Explorer (Microsoft.mshtml), which no
 * package registry serves. It declares only the types and members that
 * OFX.Aggregator.WebScraping.Implementation calls, so that project compiles; it has no behaviour.
 * On Windows the real interop assembly, with Internet Explorer's engine behind it, takes its place.
 */
namespace mshtml
{
    public interface IHTMLDocument
    {
    }

    public interface IHTMLElement
    {
        object document { get; }
        string tagName { get; }
        string innerText { get; set; }
        string innerHTML { get; set; }
        string outerHTML { get; set; }
        object children { get; }
        void click();
        object getAttribute(string strAttributeName, int lFlags);
    }

    public interface IHTMLElement2
    {
        void focus();
    }

    public interface IHTMLElementCollection
    {
        int length { get; }
        object tags(object tagName);
        object item(object name, object index);
    }

    public interface IHTMLFramesCollection2
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    public interface IHTMLWindow2
    {
        void navigate(string url);
    }

    public abstract class HTMLWindow2Class : IHTMLWindow2
    {
        public abstract object document { get; }
        public abstract void navigate(string url);
    }

    public abstract class HTMLDocumentClass : IHTMLDocument
    {
        public abstract IHTMLFramesCollection2 frames { get; }
        public abstract IHTMLElementCollection all { get; }
        public abstract IHTMLWindow2 parentWindow { get; }
        public abstract IHTMLElement getElementById(string v);
    }
}
