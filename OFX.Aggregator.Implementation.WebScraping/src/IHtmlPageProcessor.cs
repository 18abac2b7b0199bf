/*
 * Defines the stage contract: TestAssumptions must throw for an unexpected page before ProcessPage
 * acts on it, and the last stage reports the captured HTML through Finish.
 */
using System.Windows.Forms;

namespace OFX.Aggregator.Implementation.WebScraping
{
    public interface IHtmlPageProcessor
    {
        void TestAssumptions(HtmlDocument document);
        void ProcessPage(HtmlDocument document, IHtmlPageProcessorFinished finished);
    }

    public interface IHtmlPageProcessorFinished
    {
        void Finish(string html);
    }
}
