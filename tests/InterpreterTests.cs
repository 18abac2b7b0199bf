/*
 * Builds the checking and credit card interpreters directly, with the pt-PT culture and the TSV
 * pattern files from the config folder beside the test assembly. It then checks what they read
 * from the two HTML samples. The samples are read once into static fields shared by every test.
 * AssertLine holds the per-line rule that a negative amount is a debit and any other amount a
 * credit. The last test passes an interpreted statement through the file serializer and back
 * through the XML interpreter, to show the two agree.
 */
using System;
using System.IO;
using System.Linq;
using OFX.Aggregator.Implementation;
using OFX.Aggregator.Implementation.BelleVex;
using OFX.Aggregator.Implementation.Serializer;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.Tests.Support;
using Xunit;

namespace OFX.Aggregator.Tests
{
    /// <summary>
    /// The interpreters as the program builds them: pt-PT and the pattern files of the config folder.
    /// </summary>
    public class InterpreterTests
    {
        /// <summary>
        /// Static, so each sample is read once and reused by all tests of the class. A missing
        /// sample fails the type initializer, and with it every test here.
        /// </summary>
        private static readonly string Checking = File.ReadAllText(ProgramContainer.Sample("BelleVexChecking.html"));
        private static readonly string CreditCard = File.ReadAllText(ProgramContainer.Sample("BelleVexCreditCard.html"));

        /// <summary>
        /// Resolves the pattern file against the application base directory, independent of the
        /// current directory. Each call returns a new provider and a new interpreter, so the
        /// checking test's second interpretation shares no state with the first.
        /// </summary>
        private static IStatementInterpreter Interpreter(bool creditCard)
        {
            var patterns = new RegexPatternProviderFromTSV(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                creditCard ? "config/BelleVexCreditCard.tsv" : "config/BelleVexChecking.tsv"));
            return creditCard ? (IStatementInterpreter)new CreditCardStatementInterpreter("pt-PT", patterns) : new CheckingStatementInterpreter("pt-PT", patterns);
        }

        /// <summary>
        /// Both dates are days of the month the samples cover. Amounts are compared to six decimal
        /// places, which absorbs binary rounding of values such as -45.30. A zero amount would be
        /// expected as a credit.
        /// </summary>
        private static void AssertLine(StatementLine line, int posted, int value, string description, double amount)
        {
            Assert.Equal(new DateTime(2026, 12, posted), line.DatePosted);
            Assert.Equal(new DateTime(2026, 12, value), line.DateValue);
            Assert.Equal(description, line.Description);
            Assert.Equal(amount, line.Amount, 6);
            Assert.Equal(amount < 0 ? TransactionType.Debit : TransactionType.Credit, line.TransactionType);
        }

        [Fact]
        public void CheckingInterpreter_ReadsTheHeaderAndEveryMovement()
        {
            var statement = Interpreter(false).InterpretStatement(Checking);

            Assert.Equal("000123456789", statement.Account.Number);
            Assert.Equal(AccountType.Checking, statement.Account.Type);
            Assert.Equal("MARIA JOSE SILVA", statement.Account.Holder);
            Assert.Equal(2345.67, statement.Account.Balance, 6);
            Assert.Equal("EUR", statement.Currency);
            Assert.Equal(new DateTime(2026, 12, 15), statement.Date);
            Assert.Equal(new DateTime(2026, 12, 1), statement.DateStart);
            Assert.Equal(new DateTime(2026, 12, 12), statement.DateEnd);

            // A checking statement must have exactly one originator, and its id equals the account
            // number.
            var originator = Assert.Single(statement.PaymentOriginators);
            Assert.Equal("000123456789", originator.Id);
            var lines = originator.StatementLines;
            Assert.Equal(4, lines.Count);
            AssertLine(lines[0], 1, 1, "COMPRA 1234 CONTINENTE LISBOA", -45.30);
            AssertLine(lines[1], 5, 4, "TRF DE JOAO SILVA", 1250.00);
            AssertLine(lines[2], 10, 10, "COMISSAO MANUTENCAO CONTA", -5.20);
            AssertLine(lines[3], 12, 12, "LEVANTAMENTO ATM", -60.00);

            Assert.Equal(4, lines.Select(l => l.TransactionId).Distinct().Count());
            // A second, independent interpreter must give the same ids in the same order for the
            // same page, so the ids are reproducible across instances and fetches.
            Assert.Equal(lines.Select(l => l.TransactionId), Interpreter(false).InterpretStatement(Checking).PaymentOriginators[0].StatementLines.Select(l => l.TransactionId));
        }

        [Fact]
        public void CreditCardInterpreter_ReadsTheSpendingLimitAndOneOriginatorPerCard()
        {
            var statement = Interpreter(true).InterpretStatement(CreditCard);

            Assert.Equal("4000123412341234", statement.Account.Number);
            Assert.Equal(AccountType.CreditCard, statement.Account.Type);
            Assert.Equal("MARIA JOSE SILVA", statement.Account.Holder);
            // The card balance is negative and is read separately from the spending limit, which
            // has its own field.
            Assert.Equal(-1032.40, statement.Account.Balance, 6);
            Assert.Equal(2500.00, statement.Account.SpendingLimit, 6);
            Assert.Equal(new DateTime(2026, 12, 20), statement.Date);
            Assert.Equal(new DateTime(2026, 12, 2), statement.DateStart);
            Assert.Equal(new DateTime(2026, 12, 8), statement.DateEnd);

            // Originator ids are masked card numbers in page order, while Account.Number holds an
            // unmasked number.
            Assert.Equal(new[] { "4000 **** **** 1234", "4000 **** **** 5678" }, statement.PaymentOriginators.Select(o => o.Id));
            var first = statement.PaymentOriginators[0].StatementLines;
            Assert.Equal(2, first.Count);
            AssertLine(first[0], 2, 3, "COMPRA FNAC COLOMBO", -1020.00);
            AssertLine(first[1], 8, 8, "PAGAMENTO CARTAO", 300.00);
            var second = statement.PaymentOriginators[1].StatementLines;
            Assert.Equal(2, second.Count);
            AssertLine(second[0], 4, 5, "COMPRA PINGO DOCE", -12.40);
            AssertLine(second[1], 4, 5, "COMPRA PINGO DOCE", -12.40);

            // The same purchase twice on one day is two transactions.
            Assert.Equal(4, statement.PaymentOriginators.SelectMany(o => o.StatementLines).Select(l => l.TransactionId).Distinct().Count());
        }

        [Fact]
        public void Interpreters_RefuseAStatementOfAnotherKind()
        {
            // Each interpreter must throw InterpretationFailedException on the other kind's page
            // rather than return a statement.
            Assert.Throws<InterpretationFailedException>(() => Interpreter(false).InterpretStatement(CreditCard));
            Assert.Throws<InterpretationFailedException>(() => Interpreter(true).InterpretStatement(Checking));
        }

        [Fact]
        public void XmlStatementInterpreter_ReadsBackWhatTheFileSerializerWrote()
        {
            // The credit card statement is used because one round trip then covers the spending
            // limit, several originators and duplicate lines.
            var written = Interpreter(true).InterpretStatement(CreditCard);
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            // Dispose is called at once and the file is read only afterwards, so the serializer's
            // output must be complete on disk by then.
            new XmlFileStatementSerializer(path).Serialize(written).Dispose();

            var read = new XmlStatementInterpreter().InterpretStatement(File.ReadAllText(path));
            File.Delete(path);

            Assert.Equal(written.Account.Number, read.Account.Number);
            Assert.Equal(AccountType.CreditCard, read.Account.Type);
            Assert.Equal(written.Account.SpendingLimit, read.Account.SpendingLimit);
            Assert.Equal(written.DateEnd, read.DateEnd);
            Assert.Equal(written.PaymentOriginators.Select(o => o.Id), read.PaymentOriginators.Select(o => o.Id));
            var lines = read.PaymentOriginators.SelectMany(o => o.StatementLines).ToList();
            // Ids and their order must survive the round trip, so the reader takes each line's
            // transaction id from the file.
            Assert.Equal(written.PaymentOriginators.SelectMany(o => o.StatementLines).Select(l => l.TransactionId), lines.Select(l => l.TransactionId));
            AssertLine(lines[0], 2, 3, "COMPRA FNAC COLOMBO", -1020.00);
        }
    }
}
