/*
 * Runs whole fetches through the program's container. Each test puts HTML or a file drop on the
 * desktop clipboard, makes a new source of a clipboard template and performs the workflow, then
 * parses the OFX that the recording action captured. FetchFromClipboard fixes the source's lower
 * cap before the fetch and asserts the single progress report. This lets each test check both the
 * OFX content and how the source's dates moved. The clipboard is shared desktop state, and
 * parallel runs are off for the assembly, so each test sets the clipboard just before its fetch.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using OFX.Aggregator.Implementation;
using OFX.Aggregator.Implementation.Serializer;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.Tests.Support;
using Xunit;

namespace OFX.Aggregator.Tests
{
    /// <summary>
    /// A fetch from the clipboard, from the container of config/Core.config to the OFX file.
    /// </summary>
    public class ClipboardFetchTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh container, because xUnit builds a new class instance per test and
        /// calls Dispose after it. Registrations and the recorded OFX never carry over from one
        /// test to the next.
        /// </summary>
        private readonly ProgramContainer program = new ProgramContainer();

        public void Dispose()
        {
            program.Dispose();
        }

        /// <summary>
        /// The default "finish" is what RecordingProgressReport writes on OnFinish. A test that
        /// expects failure passes "error " plus the exception message instead. Comparing against a
        /// one-element array means no progress entry and no second report may occur during the
        /// fetch.
        /// </summary>
        private StatementSource FetchFromClipboard(string templateId, string report = "finish")
        {
            var source = program.CreateSource(templateId);
            // The cap is set before the fetch so a test can tell whether the fetch moved it. It
            // stays unchanged on an empty or wrong clipboard and is recomputed from LastUpdate
            // after a success.
            source.LowerCap = new DateTime(2026, 11, 1);
            program.Fetch(source);
            Assert.Equal(new[] { report }, program.Progress.Reports);
            return source;
        }

        /// <summary>
        /// After a successful fetch the source must have a LastUpdate from within the last minute.
        /// Its lower cap must equal that time less TransactionListingLag: for example, a 10-day lag
        /// and an update at noon on day 20 put the cap at noon on day 10.
        /// </summary>
        private static void AssertFetched(StatementSource source)
        {
            Assert.NotNull(source.LastUpdate);
            Assert.True(DateTime.Now - source.LastUpdate.Value < TimeSpan.FromMinutes(1));
            Assert.Equal(source.LastUpdate.Value - source.TransactionListingLag, source.LowerCap);
        }

        /// <summary>
        /// Reads one child of every STMTTRN in document order, across all originators. A missing
        /// child gives null through the explicit string conversion, which is how the MEMO check
        /// sees lines with no memo.
        /// </summary>
        private static string[] Values(XElement ofx, string name)
        {
            return ofx.Descendants("STMTTRN").Select(t => (string)t.Element(name)).ToArray();
        }

        [Fact]
        public void CheckingHtmlOnTheClipboard_BecomesABankStatementOfx()
        {
            ProgramContainer.PutHtmlOnClipboard(ProgramContainer.Sample("BelleVexChecking.html"));
            var source = FetchFromClipboard("BelleVex.Checking.HtmlClipboard");

            // XDocument.Parse throws unless the recorded output is well-formed XML, so this line
            // also checks the output's form before its root name is compared.
            var ofx = XDocument.Parse(program.Action.Ofx).Root;
            Assert.Equal("OFX", ofx.Name.LocalName);
            var statement = ofx.Descendants("STMTRS").Single();
            Assert.Equal("EUR", (string)statement.Element("CURDEF"));
            Assert.Equal("000123456789", (string)statement.Element("BANKACCTFROM").Element("ACCTID"));
            Assert.Equal("CHECKING", (string)statement.Element("BANKACCTFROM").Element("ACCTTYPE"));
            Assert.Equal("20261201000000", (string)statement.Element("BANKTRANLIST").Element("DTSTART"));
            Assert.Equal("20261212000000", (string)statement.Element("BANKTRANLIST").Element("DTEND"));
            // The rules: a purchase, a transfer with its name in the memo, a bank charge.
            Assert.Equal(new[] { "POS", "XFER", "SRVCHG", "DEBIT" }, Values(ofx, "TRNTYPE"));
            // Only the transfer has different posted and value days (5 against 4), which shows
            // that a line's value date becomes DTUSER.
            Assert.Equal(new[] { "20261201000000", "20261205000000", "20261210000000", "20261212000000" }, Values(ofx, "DTPOSTED"));
            Assert.Equal(new[] { "20261201000000", "20261204000000", "20261210000000", "20261212000000" }, Values(ofx, "DTUSER"));
            // Amounts are written without trailing zeros: -45.30 becomes -45.3 and 1250.00 becomes
            // 1250.
            Assert.Equal(new[] { "-45.3", "1250", "-5.2", "-60" }, Values(ofx, "TRNAMT"));
            Assert.Equal(new[] { "COMPRA 1234 CONTINENTE LISBOA", "TRF DE JOAO SILVA", "COMISSAO MANUTENCAO CONTA", "LEVANTAMENTO ATM" }, Values(ofx, "NAME"));
            Assert.Equal(new[] { null, "Transferência: JOAO SILVA", null, null }, Values(ofx, "MEMO"));
            // Counts distinct non-empty ids only, so four lines must give four different FITIDs,
            // whatever their values.
            Assert.Equal(4, Values(ofx, "FITID").Where(id => !string.IsNullOrEmpty(id)).Distinct().Count());
            Assert.Equal("2345.67", (string)statement.Element("LEDGERBAL").Element("BALAMT"));
            // DTASOF comes from the statement date, day 15, which lies after DTEND on day 12.
            Assert.Equal("20261215000000", (string)statement.Element("LEDGERBAL").Element("DTASOF"));
            AssertFetched(source);

            // The template's serializer wrote the statement into the temp folder.
            var written = new XmlStatementInterpreter().InterpretStatement(File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "Statement.xml")));
            Assert.Equal("000123456789", written.Account.Number);
        }

        [Fact]
        public void CreditCardHtmlOnTheClipboard_BecomesACreditCardStatementOfx()
        {
            ProgramContainer.PutHtmlOnClipboard(ProgramContainer.Sample("BelleVexCreditCard.html"));
            var source = FetchFromClipboard("BelleVex.CreditCard.HtmlClipboard");

            var ofx = XDocument.Parse(program.Action.Ofx).Root;
            // The credit card template must give CCSTMTRS instead of STMTRS, with CCACCTFROM
            // holding the unmasked card number.
            Assert.Empty(ofx.Descendants("STMTRS"));
            var statement = ofx.Descendants("CCSTMTRS").Single();
            Assert.Equal("4000123412341234", (string)statement.Element("CCACCTFROM").Element("ACCTID"));
            Assert.Equal("20261202000000", (string)statement.Element("BANKTRANLIST").Element("DTSTART"));
            Assert.Equal("20261208000000", (string)statement.Element("BANKTRANLIST").Element("DTEND"));
            // The lines of both cards come in one list, the first card's lines before the
            // second's. The two identical purchases stay separate entries.
            Assert.Equal(new[] { "POS", "PAYMENT", "POS", "POS" }, Values(ofx, "TRNTYPE"));
            Assert.Equal(new[] { "-1020", "300", "-12.4", "-12.4" }, Values(ofx, "TRNAMT"));
            Assert.Equal(new[] { "20261203000000", "20261208000000", "20261205000000", "20261205000000" }, Values(ofx, "DTUSER"));
            Assert.Equal(4, Values(ofx, "FITID").Distinct().Count());
            // BALAMT is the balance read from the page header, not the sum of the listed amounts,
            // which would be -744.8.
            Assert.Equal("-1032.4", (string)statement.Element("LEDGERBAL").Element("BALAMT"));
            Assert.Equal("20261220000000", (string)statement.Element("LEDGERBAL").Element("DTASOF"));
            AssertFetched(source);
        }

        [Fact]
        public void StatementXmlFileOnTheClipboard_BecomesAnOfxDatedByTheFile()
        {
            // The statement is interpreted straight from the checking HTML sample, without the
            // clipboard. It is then written to a random temp file, so the clipboard carries a file
            // drop rather than HTML.
            var statement = program.CreateSource("BelleVex.Checking.HtmlClipboard").Interpreter.InterpretStatement(File.ReadAllText(ProgramContainer.Sample("BelleVexChecking.html")));
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            new XmlFileStatementSerializer(path).Serialize(statement).Dispose();
            // A known last-write time lets the DTASOF check show that the OFX is dated by the
            // file's timestamp: 09:30:05 appears as the time part 093005.
            File.SetLastWriteTime(path, new DateTime(2026, 12, 16, 9, 30, 5));
            Clipboard.SetFileDropList(new StringCollection { path });

            var source = FetchFromClipboard("StatementXmlFile.Clipboard");
            // The file is deleted right after the fetch and before any assertion, so a failing
            // assertion does not leave it behind.
            File.Delete(path);

            var ofx = XDocument.Parse(program.Action.Ofx).Root;
            Assert.Equal("000123456789", (string)ofx.Descendants("ACCTID").Single());
            Assert.Equal("20261216093005", (string)ofx.Descendants("DTASOF").Single());
            Assert.Equal(new[] { "-45.3", "1250", "-5.2", "-60" }, Values(ofx, "TRNAMT"));
            // The ids written into the XML file must pass unchanged into FITID, in the same order.
            Assert.Equal(statement.PaymentOriginators[0].StatementLines.Select(l => l.TransactionId), Values(ofx, "FITID"));
            AssertFetched(source);
        }

        [Fact]
        public void NothingOnTheClipboard_FetchesNothingAndLeavesTheSourceAsItWas()
        {
            // An empty clipboard still ends with "finish" rather than an error. No OFX reaches the
            // action, and the source keeps its lower cap and its null LastUpdate.
            Clipboard.Clear();
            var source = FetchFromClipboard("BelleVex.Checking.HtmlClipboard");

            Assert.Null(program.Action.Ofx);
            Assert.Null(source.LastUpdate);
            Assert.Equal(new DateTime(2026, 11, 1), source.LowerCap);
        }

        [Fact]
        public void AnotherPageOnTheClipboard_IsReportedAsAnErrorAndLeavesTheSourceAsItWas()
        {
            ProgramContainer.PutHtmlOnClipboard(ProgramContainer.Sample("BelleVexCreditCard.html"));
            // The credit card page given to the checking template fails interpretation. The
            // exception message reaches the progress report, and the source's dates stay
            // untouched.
            var source = FetchFromClipboard("BelleVex.Checking.HtmlClipboard", "error The account header of the statement was not found.");

            Assert.Null(program.Action.Ofx);
            Assert.Null(source.LastUpdate);
            Assert.Equal(new DateTime(2026, 11, 1), source.LowerCap);
        }
    }
}
