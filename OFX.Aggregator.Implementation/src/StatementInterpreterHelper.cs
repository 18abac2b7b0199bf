/*
 * Widens a statement's DateStart and DateEnd to cover the posting dates of every line across all
 * payment originators. DateTime.MinValue counts as unset.
 */
using System;
using System.Linq;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    public static class StatementInterpreterHelper
    {
        public static void InferStatementDates(Statement statement)
        {
            foreach (var paymentOriginator in statement.PaymentOriginators)
            {
                if (paymentOriginator.StatementLines.Count > 0)
                {
                    var minDate = paymentOriginator.StatementLines.Select(statementLine => statementLine.DatePosted).Min();
                    var maxDate = paymentOriginator.StatementLines.Select(statementLine => statementLine.DatePosted).Max();

                    // For example, with DateStart unset and lines posted on the 3rd and the 9th,
                    // the range becomes the 3rd to the 9th. A later originator with a line on the
                    // 1st then moves the start to the 1st.
                    if ((statement.DateStart == DateTime.MinValue) || (minDate < statement.DateStart))
                        statement.DateStart = minDate;

                    if ((statement.DateEnd == DateTime.MinValue) || (maxDate > statement.DateEnd))
                        statement.DateEnd = maxDate;
                }
            }
        }
    }
}
