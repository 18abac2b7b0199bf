using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a method that can filter a statement by date.
   /// </summary>
   public static class StatementFilter
   {
      /// <summary>
      /// Filters the specified statement data.
      /// </summary>
      /// <param name="statement">The statement.</param>
      /// <param name="dateStart">The date start.</param>
      /// <param name="dateEnd">The date end.</param>
      public static void Filter (Statement statement, DateTime? dateStart, DateTime? dateEnd)
      {
         if (dateStart != null)
         {
            // DateStart only moves later: a requested start before the statement's own start
            // leaves it as it was.
            if (dateStart > statement.DateStart)
            {
               statement.DateStart = dateStart.Value;
            }

            // With AccurateDate and an open-ended range, the end is pulled back to Statement.Date
            // since nothing beyond that date is known.
            if ((dateEnd == null) && ((statement.Flags & StatementFlags.AccurateDate) == StatementFlags.AccurateDate))
            {
               // in this scenario, the statement may be missing
               // elements that are past the current known date
               statement.DateEnd = statement.Date;
            }
         }

         if (dateEnd != null)
         {
            // DateEnd only moves earlier, so the range can narrow but never widen.
            if (dateEnd < statement.DateEnd)
            {
               statement.DateEnd = dateEnd.Value;
            }
         }

         foreach (var paymentOriginator in statement.PaymentOriginators)
         {
            // Lines are trimmed by DatePosted with inclusive bounds; a null bound is not applied,
            // so two nulls remove nothing.
            paymentOriginator.StatementLines.RemoveAll (new DateRangePredicate (dateStart, dateEnd).Evaluator);
         }
      }

      #region Nested type: DateRangePredicate

      internal sealed class DateRangePredicate
      {
         public DateRangePredicate(DateTime? start, DateTime? end)
         {
            this.start = start;
            this.end = end;
         }

         public Boolean Evaluator(StatementLine transaction)
         {
            // A line posted exactly at start is kept; only strictly earlier lines are removed.
            if ((this.start != null) && (transaction.DatePosted < this.start.Value))
            {
               return true;
            }

            if ((this.end != null) && (transaction.DatePosted > this.end.Value))
            {
               return true;
            }
            return false;
         }

         private readonly DateTime? end;
         private readonly DateTime? start;
      }

      #endregion
   }
}
