/*
 * Element and element-collection views through which page stages read and change page content,
 * focus or click elements, and walk through children.
 */
using System.Collections.Generic;

namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public interface IHtmlElement
	{
		IHtmlDocument Document { get; }
		string TagName { get; }
		string InnerText { get; set; }
		string InnerHtml { get; set; }
		string OuterHtml { get; set; }
		IHtmlElementCollection Children { get; }
		void Focus();
		void Click();
		string GetAttribute(string name);
	}

	public interface IHtmlElementCollection : ICollection<IHtmlElement>
	{
		IHtmlElement this[int index] { get; }
		IHtmlElementCollection Tags(string tagName);
	}
}
