/*
 * One page-handling stage: it checks that a page fits its expectations, then acts on it and may
 * report the final HTML through finished.
 */
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public interface IHtmlPageProcessor
	{
		void TestAssumptions(StatementSource source, IWebBrowser webBrowser);
		void ProcessPage(StatementSource source, IWebBrowser webBrowser, IHtmlPageProcessorFinished finished);
	}
}
