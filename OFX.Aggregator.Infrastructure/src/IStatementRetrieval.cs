using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a class that can retrieve information from a bank.
   /// </summary>
   public interface IStatementRetrieval
   {
      /// <summary>
      /// Gets a value indicating whether all the necessary authentication info is present for retrieving a statement from a bank.
      /// </summary>
      bool CanRetrieveStatement { get; }

      /// <summary>
      /// Gets the statement.
      /// </summary>
      /// <param name="dateStart">The start date.</param>
      /// <param name="dateEnd">The end date.</param>
      /// <returns></returns>
      Statement GetStatement(DateTime? dateStart, DateTime? dateEnd);
   }
}
