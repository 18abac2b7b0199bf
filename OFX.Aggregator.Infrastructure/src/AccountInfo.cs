using System;
using System.ComponentModel;
using System.Diagnostics;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// The OFX type of a bank account.
   /// </summary>
   [Serializable]
   [DebuggerDisplay ("Number = {Number}, Type = {Type}, Balance = {Balance}")]
   public class AccountInfo
   {
      /// <summary>
      /// Gets the bank id (aka <b>BankId</b>).
      /// </summary>
      [DefaultValue ("")]
      public String BankId { get; set; }

      /// <summary>
      /// Gets the account number.
      /// </summary>
      public String Number { get; set; }

      /// <summary>
      /// Gets the account type.
      /// </summary>
      public AccountType Type { get; set; }

      /// <summary>
      /// Gets the account holder.
      /// </summary>
      [DefaultValue ("")]
      public String Holder { get; set; }

      /// <summary>
      /// Gets the account balance.
      /// </summary>
      public Double Balance { get; set; }

      /// <summary>
      /// Gets the spending limit of the account holder when <see cref="Type"/> is <see cref="AccountType.CreditCard"/>.
      /// </summary>
      [DefaultValue (0d)]
      public Double SpendingLimit { get; set; }
   }
}
