using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a statement line originator that is part of a supersession hierarchy.
   /// </summary>
   [Serializable]
   [DebuggerDisplay ("Id = {Id}, StatementLines.Count = {StatementLines.Count}")]
   public class PaymentOriginator
   {
      /// <summary>
      /// Gets or sets the ID.
      /// </summary>
      public String Id { get; set; }

      /// <summary>
      /// Gets the statement lines.
      /// </summary>
      public Collection<StatementLine> StatementLines
      {
         [DebuggerStepThrough]
         get { return this.statementLines; }
         [DebuggerStepThrough]
         set { this.statementLines = value; }
      }

      /// <summary>
      /// The list starts empty so StatementLines is never null on a fresh instance, but the setter
      /// accepts null and callers iterating it would then fail.
      /// </summary>
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private Collection<StatementLine> statementLines = new Collection<StatementLine>();
   }
}
