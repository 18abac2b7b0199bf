/*
 * Frame inside a page, exposing the document it holds.
 */
namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public interface IHtmlFrameWindow
	{
		IHtmlDocument Document { get; }
	}
}
