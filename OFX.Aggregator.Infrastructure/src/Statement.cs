using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents an OFX statement.
   /// </summary>
   [Serializable]
   public class Statement
   {
      /// <summary>
      /// Gets or sets the account info.
      /// </summary>
      public AccountInfo Account
      {
         [DebuggerStepThrough]
         get { return this.accountInfo; }
         set { this.accountInfo = value; }
      }

      /// <summary>
      /// Gets or sets the payment originators.
      /// </summary>
      public Collection<PaymentOriginator> PaymentOriginators
      {
         [DebuggerStepThrough]
         get { return this.paymentOriginators; }
         [DebuggerStepThrough]
         set { this.paymentOriginators = value; }
      }

      /// <summary>
      /// Gets or sets the flags.
      /// </summary>
      public StatementFlags Flags
      {
         [DebuggerStepThrough]
         get { return this.flags; }
         [DebuggerStepThrough]
         set { this.flags = value; }
      }

      /// <summary>
      /// Gets or sets the date.
      /// </summary>
      public DateTime Date { get; set; }

      /// <summary>
      /// Gets or sets the date start.
      /// </summary>
      public DateTime DateStart { get; set; }

      /// <summary>
      /// Gets or sets the date end.
      /// </summary>
      public DateTime DateEnd { get; set; }

      /// <summary>
      /// Gets the currency code.
      /// </summary>
      public String Currency { get; set; }

      /// <summary>
      /// The account starts as an empty AccountInfo so Account is usable before any interpreter
      /// assigns it; the setter can still replace it with null.
      /// </summary>
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private AccountInfo accountInfo = new AccountInfo();

      /// <summary>
      /// Defaults to StatementFlags.None, which leaves StatementFilter from clamping DateEnd to
      /// Date.
      /// </summary>
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private StatementFlags flags;

      /// <summary>
      /// Starts empty so StatementFilter can iterate PaymentOriginators on a new statement without
      /// a null check.
      /// </summary>
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private Collection<PaymentOriginator> paymentOriginators = new Collection<PaymentOriginator>();
   }
}
