using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents the type of a bank account.
   /// </summary>
   [Serializable]
   public enum AccountType
   {
      /// <summary>
      /// A checking account.
      /// </summary>
      Checking,

      /// <summary>
      /// Represents an account with a line of credit.
      /// </summary>
      CreditLine,

      /// <summary>
      /// A credit card account.
      /// </summary>
      CreditCard,

      /// <summary>
      /// A savings account.
      /// </summary>
      Savings,

      /// <summary>
      /// An account that is none of the above.
      /// </summary>
      Other,
   }

   /// <summary>
   /// Specifies special behavior.
   /// </summary>
   [Serializable, Flags]
   public enum StatementFlags
   {
      /// <summary>
      /// No flags (default behavior).
      /// </summary>
      None = 0x0000,

      /// <summary>
      /// Indicates that the balance should always be calculated from the entire set of transactions and that the <see cref="Statement.Date" /> property is the final transaction date.
      /// </summary>
      AccurateDate = 0x0001
   }

   /// <summary>
   /// The banking transaction type.
   /// </summary>
   public enum TransactionType
   {
      /// <summary>
      /// A generic debit.
      /// </summary>
      Debit,

      /// <summary>
      /// A generic credit.
      /// </summary>
      Credit,

      /// <summary>
      /// A point-of-sale purchase.
      /// </summary>
      POS,

      /// <summary>
      /// A payment for something.
      /// </summary>
      Payment,

      /// <summary>
      /// A service charge.
      /// </summary>
      ServiceCharge,

      /// <summary>
      /// A fee.
      /// </summary>
      Fee,

      /// <summary>
      /// A direct deposit.
      /// </summary>
      DirectDeposit,

      /// <summary>
      /// A transfer.
      /// </summary>
      Transfer
   }
}
