/*
 * Callback that a page stage uses to hand back the final HTML.
 */
namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public interface IHtmlPageProcessorFinished
	{
		void Finish(string html);
	}
}
