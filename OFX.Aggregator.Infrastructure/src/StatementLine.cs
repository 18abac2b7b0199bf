using System;
using System.ComponentModel;
using System.Diagnostics;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a statement line of a mutation on an account as described by a bank.
   /// </summary>
   [Serializable]
   [DebuggerDisplay ("TransactionId = {TransactionId}, Description = {Description}, Amount = {Amount}")]
   public class StatementLine
   {
      /// <summary>
      /// Gets or sets the transaction id.
      /// </summary>
      [DefaultValue ("")]
      public String TransactionId { get; set; }

      /// <summary>
      /// Gets or sets the type of the transaction.
      /// </summary>
      public TransactionType TransactionType { get; set; }

      /// <summary>
      /// Gets or sets the date that the transaction was posted.
      /// </summary>
      public DateTime DatePosted { get; set; }

      /// <summary>
      /// Gets or sets the date that the transaction was affected.
      /// </summary>
      public DateTime DateValue { get; set; }

      /// <summary>
      /// Gets or sets the description of the transaction.
      /// </summary>
      [DefaultValue ("")]
      public String Description { get; set; }

      /// <summary>
      /// Gets or sets the check number.
      /// </summary>
      [DefaultValue ("")]
      public String CheckNumber { get; set; }

      /// <summary>
      /// Gets the standard industry code.
      /// </summary>
      [DefaultValue (0)]
      public Int32 SIC { get; set; }

      /// <summary>
      /// Gets or sets the amount of the transaction.
      /// </summary>
      public Double Amount { get; set; }

      /// <summary>
      /// Gets or sets the original currency amount.
      /// </summary>
      [DefaultValue("")]
      public String OriginalCurrencyAmount { get; set; }

      /// <summary>
      /// Gets or sets the additional charges.
      /// </summary>
      [DefaultValue (0d)]
      public Double AdditionalCharges { get; set; }

      /// <summary>
      /// Gets or sets the memo.
      /// </summary>
      [DefaultValue ("")]
      public String Memo { get; set; }
   }
}
