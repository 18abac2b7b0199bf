/*
 * Narrows a statement to an optional date window. It first tightens the statement's own start and
 * end dates, then drops from each payment originator's line list every line posted outside the
 * window. DateRangePredicate carries the bounds for List.RemoveAll, and a null bound leaves that
 * side open.
 */
using System;

using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    public class StatementFilter
    {
        public static void Filter(Statement statement, DateTime? dateStart, DateTime? dateEnd)
        {
            if (dateStart != null)
            {
                // DateStart only moves later, so the range never widens.
                if (dateStart > statement.DateStart)
                {
                    statement.DateStart = (DateTime)dateStart;
                }

                // With only a start, an AccurateDate statement ends at its own date.
                if (dateEnd == null && (statement.Flags & StatementFlags.AccurateDate) == StatementFlags.AccurateDate)
                {
                    statement.DateEnd = statement.Date;
                }
            }

            // DateEnd only moves earlier, mirroring the start check above.
            if (dateEnd != null && dateEnd < statement.DateEnd)
            {
                statement.DateEnd = (DateTime)dateEnd;
            }

            foreach (PaymentOriginator paymentOriginator in statement.PaymentOriginators)
            {
                // RemoveAll deletes each line for which Evaluator returns true.
                paymentOriginator.StatementLines.RemoveAll(new DateRangePredicate(dateStart, dateEnd).Evaluator);
            }
        }

        public sealed class DateRangePredicate
        {
            private readonly DateTime? end;
            private readonly DateTime? start;

            public DateRangePredicate(DateTime? start, DateTime? end)
            {
                this.start = start;
                this.end = end;
            }

            /// <summary>
            /// Returns true, meaning remove, only for lines strictly before start or strictly after
            /// end, so bounds are inclusive: with start 5 Jan 00:00, a line posted then stays and
            /// one at 4 Jan 23:59 goes.
            /// </summary>
            public bool Evaluator(StatementLine transaction)
            {
                if (start != null)
                {
                    if (transaction.DatePosted < start)
                    {
                        return true;
                    }
                }

                if (end != null)
                {
                    if (transaction.DatePosted > end)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
