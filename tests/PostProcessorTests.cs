/*
 * Writes a two-rule XML file to a temp path, runs XmlBasedStatementPostProcessor over three debit
 * lines, and checks which fields each rule set. The rules show both kinds of value: plain text
 * converted to the field's type, and a template whose $1 takes the first regex group.
 */
using System.IO;
using OFX.Aggregator.Implementation;
using OFX.Aggregator.Infrastructure;
using Xunit;

namespace OFX.Aggregator.Tests
{
    public class PostProcessorTests
    {
        /// <summary>
        /// The first pattern is anchored with ^ and ends at a word boundary, so "OTHER FEE" matches
        /// neither rule. The second captures the digits after CHEQUE for use in both fields.
        /// </summary>
        private const string Rules = @"<rules>
  <rule>
    <match field=""Description"">^FEE\b</match>
    <then>
      <change-statement-line field=""TransactionType"">Fee</change-statement-line>
      <change-statement-line field=""SIC"">6012</change-statement-line>
    </then>
  </rule>
  <rule>
    <match field=""Description"">^CHEQUE (\d+)</match>
    <then>
      <change-statement-line field=""CheckNumber"">N.$1</change-statement-line>
      <change-statement-line field=""SIC"">$1</change-statement-line>
    </then>
  </rule>
</rules>";

        [Fact]
        public void Rules_RewriteMatchingLines_TypedValuesWithoutGroupsAndTemplatesWithGroups()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, Rules);
            var originator = new PaymentOriginator();
            originator.StatementLines.Add(new StatementLine { Description = "FEE MONTHLY", TransactionType = TransactionType.Debit });
            originator.StatementLines.Add(new StatementLine { Description = "CHEQUE 4711 PAID", TransactionType = TransactionType.Debit });
            originator.StatementLines.Add(new StatementLine { Description = "OTHER FEE", TransactionType = TransactionType.Debit });
            var statement = new Statement();
            statement.PaymentOriginators.Add(originator);

            new XmlBasedStatementPostProcessor(path).Process(statement);
            File.Delete(path);

            var lines = originator.StatementLines;
            Assert.Equal(TransactionType.Fee, lines[0].TransactionType);
            Assert.Equal(6012, lines[0].SIC);
            // The group 4711 becomes the text "N.4711" in CheckNumber and the integer 4711 in SIC.
            // The line's type stays Debit, because only the first rule changes types.
            Assert.Equal("N.4711", lines[1].CheckNumber);
            Assert.Equal(4711, lines[1].SIC);
            Assert.Equal(TransactionType.Debit, lines[1].TransactionType);
            Assert.Equal(TransactionType.Debit, lines[2].TransactionType);
            // An unmatched line keeps its defaults: type Debit, SIC 0 and a null check number.
            Assert.Equal(0, lines[2].SIC);
            Assert.Null(lines[2].CheckNumber);
        }
    }
}
