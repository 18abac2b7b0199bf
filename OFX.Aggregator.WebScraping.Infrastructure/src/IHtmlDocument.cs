/*
 * A loaded page as page stages see it: its frames, all of its elements, lookup by id, and script
 * invocation.
 */
using System.Collections.Generic;

namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public interface IHtmlDocument
	{
		IList<IHtmlFrameWindow> Frames { get; }
		IHtmlElementCollection All { get; }
		IHtmlElement GetElementById(string id);
		void InvokeScript(string scriptName, object[] args);
	}
}
