using System;
using System.Linq;
using OFX.Aggregator.Infrastructure;
using Xunit;

namespace OFX.Aggregator.Tests
{
    public class StatementFilterTests
    {
        private static Statement StatementOfDays(params int[] days)
        {
            var statement = new Statement { Date = new DateTime(2026, 12, 20), DateStart = new DateTime(2026, 12, 1), DateEnd = new DateTime(2026, 12, 15) };
            var originator = new PaymentOriginator { Id = "1" };
            foreach (var day in days)
                originator.StatementLines.Add(new StatementLine { DatePosted = new DateTime(2026, 12, day) });
            statement.PaymentOriginators.Add(originator);
            return statement;
        }

        [Fact]
        public void Filter_KeepsLinesWithinInclusiveBoundsAndOnlyNarrowsTheStatementDates()
        {
            var statement = StatementOfDays(1, 5, 10, 11);
            StatementFilter.Filter(statement, new DateTime(2026, 12, 5), new DateTime(2026, 12, 10));
            Assert.Equal(new[] { 5, 10 }, statement.PaymentOriginators[0].StatementLines.Select(l => l.DatePosted.Day));
            Assert.Equal(new DateTime(2026, 12, 5), statement.DateStart);
            Assert.Equal(new DateTime(2026, 12, 10), statement.DateEnd);

            var wide = StatementOfDays(1, 15);
            StatementFilter.Filter(wide, new DateTime(2026, 11, 1), new DateTime(2026, 12, 31));
            Assert.Equal(2, wide.PaymentOriginators[0].StatementLines.Count);
            Assert.Equal(new DateTime(2026, 12, 1), wide.DateStart);
            Assert.Equal(new DateTime(2026, 12, 15), wide.DateEnd);
        }

        [Fact]
        public void Filter_WithOnlyAStart_EndsAnAccurateDateStatementAtItsDate()
        {
            var statement = StatementOfDays(1);
            statement.Flags = StatementFlags.AccurateDate;
            StatementFilter.Filter(statement, new DateTime(2026, 12, 1), null);
            Assert.Equal(statement.Date, statement.DateEnd);

            var plain = StatementOfDays(1);
            StatementFilter.Filter(plain, new DateTime(2026, 12, 1), null);
            Assert.Equal(new DateTime(2026, 12, 15), plain.DateEnd);
        }
    }
}
