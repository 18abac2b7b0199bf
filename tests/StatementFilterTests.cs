/*
 * Runs the same two theories against both StatementFilter.Filter methods, choosing each by index
 * from Filters. StatementOfDays builds a statement with fixed statement, start and end dates and a
 * single originator whose lines are posted on the given days.
 */
using System;
using System.Linq;
using OFX.Aggregator.Infrastructure;
using Xunit;

namespace OFX.Aggregator.Tests
{
    public class StatementFilterTests
    {
        /// <summary>
        /// Date is day 20, DateStart day 1 and DateEnd day 15, so a test can see a filter narrow or
        /// keep each of them.
        /// </summary>
        private static Statement StatementOfDays(params int[] days)
        {
            var statement = new Statement { Date = new DateTime(2026, 12, 20), DateStart = new DateTime(2026, 12, 1), DateEnd = new DateTime(2026, 12, 15) };
            var originator = new PaymentOriginator { Id = "1" };
            foreach (var day in days)
                originator.StatementLines.Add(new StatementLine { DatePosted = new DateTime(2026, 12, day) });
            statement.PaymentOriginators.Add(originator);
            return statement;
        }

        // The filter that the retrievals call, and its copy in namespace OFX.Aggregator.Implementation.
        private static readonly Action<Statement, DateTime?, DateTime?>[] Filters = { StatementFilter.Filter, Implementation.StatementFilter.Filter };

        [Theory, InlineData(0), InlineData(1)]
        public void Filter_KeepsLinesWithinInclusiveBoundsAndOnlyNarrowsTheStatementDates(int filterIndex)
        {
            var filter = Filters[filterIndex];
            var statement = StatementOfDays(1, 5, 10, 11);
            // Bounds 5 and 10 keep the lines of days 5 and 10 out of 1, 5, 10 and 11. They also
            // raise DateStart from 1 to 5 and lower DateEnd from 15 to 10.
            filter(statement, new DateTime(2026, 12, 5), new DateTime(2026, 12, 10));
            Assert.Equal(new[] { 5, 10 }, statement.PaymentOriginators[0].StatementLines.Select(l => l.DatePosted.Day));
            Assert.Equal(new DateTime(2026, 12, 5), statement.DateStart);
            Assert.Equal(new DateTime(2026, 12, 10), statement.DateEnd);

            var wide = StatementOfDays(1, 15);
            // Bounds wider than the statement keep both lines and leave DateStart and DateEnd as
            // they were: bounds never widen them.
            filter(wide, new DateTime(2026, 11, 1), new DateTime(2026, 12, 31));
            Assert.Equal(2, wide.PaymentOriginators[0].StatementLines.Count);
            Assert.Equal(new DateTime(2026, 12, 1), wide.DateStart);
            Assert.Equal(new DateTime(2026, 12, 15), wide.DateEnd);
        }

        [Theory, InlineData(0), InlineData(1)]
        public void Filter_WithOnlyAStart_EndsAnAccurateDateStatementAtItsDate(int filterIndex)
        {
            var filter = Filters[filterIndex];
            var statement = StatementOfDays(1);
            // With AccurateDate and no end bound, DateEnd moves from day 15 to the statement date,
            // day 20. Without the flag it stays at 15.
            statement.Flags = StatementFlags.AccurateDate;
            filter(statement, new DateTime(2026, 12, 1), null);
            Assert.Equal(statement.Date, statement.DateEnd);

            var plain = StatementOfDays(1);
            filter(plain, new DateTime(2026, 12, 1), null);
            Assert.Equal(new DateTime(2026, 12, 15), plain.DateEnd);
        }
    }
}
