/*
 * Runs the page processors that the container registers for the BelleVex web source against a
 * FakeBrowser that each test fills with elements, then checks the browser's log of script calls,
 * navigations and the finished HTML. xUnit builds a new instance for every test, so each test gets
 * its own ProgramContainer and a source with fixed parameters, and Dispose releases that
 * container. Process calls TestAssumptions before ProcessPage, so a processor acts only on a page
 * it has accepted. Two nested result classes stand in for the browser-driven async result, so a
 * retrieval can reach its finish or failure without a real browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.Tests.Support;
using OFX.Aggregator.WebScraping.Infrastructure;
using Xunit;

namespace OFX.Aggregator.Tests
{
    /// <summary>
    /// The web fetch of the BelleVex web templates, as config/Core.config joins it, through a
    /// browser over pages that the tests give.
    /// </summary>
    public class WebFetchTests : IDisposable
    {
        /// <summary>
        /// Owns the Windsor container that every processor, workflow and result below is resolved
        /// from. Dispose releases it.
        /// </summary>
        private readonly ProgramContainer program = new ProgramContainer();
        private readonly StatementSource source;

        public WebFetchTests()
        {
            // Creates the source from the template with this id. Its parameters are what the
            // processors read.
            source = program.CreateSource("BelleVex.Checking.Web");
            // The user name here has seven characters. The home page test and the last test
            // shorten it to six to make the home page assumption fail.
            source.SetParameters(new Dictionary<string, string>
            {
                { "AccountUserName", "mjsilva" }, { "AccountPassword", "3091" }, { "AccountNumber", "000123456789" }
            });
        }

        public void Dispose()
        {
            program.Dispose();
        }

        private IHtmlPageProcessor Processor(string id)
        {
            // Resolves the processor by its component name. The ids used below are the names of
            // the BelleVex page steps.
            return program.Container.Resolve<IHtmlPageProcessor>(id);
        }

        private void Process(string id, FakeBrowser browser)
        {
            var processor = Processor(id);
            processor.TestAssumptions(source, browser);
            // The same fake browser fills both of the last two arguments, so navigations and the
            // finished HTML land in one Log.
            processor.ProcessPage(source, browser, browser);
        }

        [Fact]
        public void HomePage_FillsTheUserNameAndRaisesItsKeyUp_OnlyForA7CharacterNameAndAPageWithFca()
        {
            var browser = new FakeBrowser();
            var fca = browser.Add("fca", "INPUT", "");
            Process("BelleVex.HomePage", browser);
            Assert.Equal("mjsilva", fca.InnerText);
            Assert.Equal(new[] { "besx_onkeyup()" }, browser.Log);

            // A page that has no fca element fails the home page assumption, even with a valid
            // user name.
            Assert.Throws<AssumptionFailedException>(() => Processor("BelleVex.HomePage").TestAssumptions(source, new FakeBrowser()));
            // Parameters can be changed after SetParameters. Six characters is enough to make the
            // check throw.
            source.Parameters["AccountUserName"] = "mjsilv";
            Assert.Throws<AssumptionFailedException>(() => Processor("BelleVex.HomePage").TestAssumptions(source, browser));
        }

        [Fact]
        public void PasswordPage_PressesTheShiftedKeyOfEachDigit_AndReportsThePageMessageWithoutAKeypad()
        {
            var browser = new FakeBrowser();
            browser.Add("bt0", "TD", "7");
            Process("BelleVex.PasswordPage", browser);
            // The log expects one pK call for each of the four digits of the password "3091", in
            // the same order.
            Assert.Equal(new[] { "pK(6)", "pK(3)", "pK(2)", "pK(4)" }, browser.Log);

            var refused = new FakeBrowser();
            refused.Add("printContent", "DIV", "  Acesso bloqueado. ");
            var error = Assert.Throws<AssumptionFailedException>(() => Processor("BelleVex.PasswordPage").TestAssumptions(source, refused));
            // The message quotes the trimmed text of the printContent element, without the
            // surrounding spaces.
            Assert.Contains("\"Acesso bloqueado.\"", error.Message);
        }

        [Fact]
        public void AccountHomePage_GoesToTheStatementOfTheAccount_OnlyFromAPageOf3Frames()
        {
            var browser = new FakeBrowser(3);
            Process("BelleVex.Checking.AccountHomePage", browser);
            Assert.Equal(new[] { "navigate tpl.asp?SRV=00301&CONTA=000123456789" }, browser.Log);

            // FakeBrowser(2) gives a page of two frames, and the credit card account home page
            // processor refuses it.
            Assert.Throws<AssumptionFailedException>(() => Processor("BelleVex.CreditCard.AccountHomePage").TestAssumptions(source, new FakeBrowser(2)));
        }

        [Fact]
        public void StatementPage_LeavesTheSiteThenHandsOnThePagina()
        {
            var browser = new FakeBrowser();
            // Only OuterHtml is set. The finish entry in the log must carry this exact markup.
            browser.Add("PAGINA", "DIV", "").OuterHtml = "<DIV id=PAGINA>statement</DIV>";
            Process("BelleVex.StatementPage", browser);
            Assert.Equal(new[] { "navigate tpl.asp?SRV=00801", "finish <DIV id=PAGINA>statement</DIV>" }, browser.Log);

            Assert.Throws<AssumptionFailedException>(() => Processor("BelleVex.StatementPage").TestAssumptions(source, new FakeBrowser()));
        }

        /// <summary>
        /// Stands in for the browser-driven result, which ends as a page processor finishes or fails.
        /// </summary>
        public sealed class PageResult : WebStatementRetrievalAsyncResult
        {
            /// <summary>
            /// Gives the base an empty processor array, so the result ends only when a test calls
            /// End.
            /// </summary>
            public PageResult(AsyncCallback callback, IStatementProcessingWorkflow workflow)
                : base(callback, workflow, new IHtmlPageProcessor[0])
            {
            }

            public void End(Exception exception, string html)
            {
                // A non-null exception goes to the failure path and the html is ignored. Otherwise
                // the html is passed to the finish interface as if the last page step had
                // completed.
                if (exception != null)
                    HandleException(exception);
                else
                    ((IHtmlPageProcessorFinished)this).Finish(html);
            }
        }

        private Statement EndFetch(Exception exception)
        {
            program.Windsor.Register(Component.For<WebStatementRetrievalAsyncResult>().ImplementedBy<PageResult>().Named("test.PageResult").LifestyleTransient());
            // The statement test expects DateStart to equal this cap and keeps only lines posted
            // on days 5, 10 and 12 of the sample.
            source.LowerCap = new DateTime(2026, 12, 5);
            // The source is supplied as the workflow's statementSource argument.
            var workflow = program.Container.Resolve<IStatementProcessingWorkflow>(new Dictionary<string, object> { { "statementSource", source } });
            var retrieval = new WebStatementRetrieval("test.PageResult", source.Interpreter);
            IAsyncResult ended = null;
            // The callback stores the result it receives, so the test can check that the callback
            // ran with that same object.
            var result = (PageResult)retrieval.BeginGetStatement(program.Container, workflow, r => ended = r);
            // The sample HTML is read even when a failure is being simulated. End then discards
            // it.
            result.End(exception, File.ReadAllText(ProgramContainer.Sample("BelleVexChecking.html")));
            Assert.Same(result, ended);
            return retrieval.EndGetStatement(result);
        }

        [Fact]
        public void EndGetStatement_InterpretsTheFinishedPageAndFiltersItToTheWorkflowDates()
        {
            var statement = EndFetch(null);
            Assert.Equal("000123456789", statement.Account.Number);
            Assert.Equal(new DateTime(2026, 12, 5), statement.DateStart);
            Assert.Equal(new[] { 5, 10, 12 }, statement.PaymentOriginators[0].StatementLines.Select(l => l.DatePosted.Day));
        }

        [Fact]
        public void EndGetStatement_OfAFailedFetch_ThrowsRetrievalFailedWithTheCause()
        {
            // The cause imitates a processor's failed assumption. The test checks that it survives
            // unchanged as the inner exception.
            var cause = new AssumptionFailedException(null, "Expected 'bt0' element not found in page!");
            var error = Assert.Throws<RetrievalFailedException>(() => EndFetch(cause));
            Assert.Same(cause, error.InnerException);
        }

        /// <summary>
        /// The program's browser-driven result, whose first page step fails as the home page
        /// processor tests the page that the source's user name was typed into.
        /// </summary>
        public sealed class FailedPageStepResult : WebScraping.Implementation.WebStatementRetrievalAsyncResult
        {
            /// <summary>
            /// Runs, while it is being constructed, the assumption test of the current processor on
            /// a page that has only fca. With a six-character user name this throws, and the
            /// exception goes to the base failure path.
            /// </summary>
            public FailedPageStepResult(AsyncCallback callback, IStatementProcessingWorkflow workflow, string initialAddress, IHtmlPageProcessor[] htmlProcessors, IProgressReport progressReport)
                : base(callback, workflow, initialAddress, htmlProcessors, progressReport)
            {
                var page = new FakeBrowser();
                page.Add("fca", "INPUT", "");
                try
                {
                    CurrentProcessor.TestAssumptions(workflow.StatementSource, page);
                }
                catch (AssumptionFailedException exception)
                {
                    HandleException(exception);
                }
            }
        }

        [Fact]
        public void AFailedPageStep_ReachesTheProgressPageAsAnError_WithTheProcessorsMessageInnermost()
        {
            // Fixes the start address and makes the home page processor the only page step. The
            // test.Web template points its retrieval at this result by name and has no
            // interpreter.
            program.Windsor.Register(
                Component.For<WebStatementRetrievalAsyncResult>().ImplementedBy<FailedPageStepResult>().Named("test.FailedPageStepResult").LifestyleTransient()
                    .DependsOn(Dependency.OnValue("initialAddress", "about:blank"), Dependency.OnValue("htmlProcessors", new[] { Processor("BelleVex.HomePage") })),
                Component.For<StatementSourceTemplate>().Named("test.Web").Instance(
                    new StatementSourceTemplate("test.Web", new WebStatementRetrieval("test.FailedPageStepResult", null), null, null, null, null)));
            var failing = program.CreateSource("test.Web");
            // Only the user name is set, and it is six characters long, so the first page step
            // fails.
            failing.SetParameters(new Dictionary<string, string> { { "AccountUserName", "mjsilv" } });
            program.Fetch(failing);
            // One progress report comes before the error, and the error carries the retrieval's
            // generic message.
            Assert.Equal(new[] { "progress 0/1", "error Failed to retrieve statement! See inner exception." }, program.Progress.Reports);
            var innermost = program.Progress.Error.InnerException;
            // The processor's own message is the innermost exception, with no cause beneath it.
            Assert.Equal("Username isn't 7-digits long, as expected.", innermost.Message);
            Assert.Null(innermost.InnerException);
        }
    }
}
