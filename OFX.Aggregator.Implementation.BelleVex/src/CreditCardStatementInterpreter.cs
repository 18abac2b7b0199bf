using System.Text.RegularExpressions;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation.BelleVex
{
    /// <summary>
    /// Reads the statement page of a BelleVex credit card account: its header with the spending
    /// limit, then one block of movements per card ("Card" pattern).
    /// </summary>
    public class CreditCardStatementInterpreter : StatementInterpreterBase
    {
        public CreditCardStatementInterpreter(string culture, IRegexPatternProvider regexProvider)
            : base(culture, regexProvider)
        {
        }

        public override Statement InterpretStatement(string input)
        {
            var header = MatchHeader(input);
            var statement = CreateStatement(header, AccountType.CreditCard);
            statement.Account.SpendingLimit = RetrieveMatchValueAsCurrency(header, "SpendingLimit");
            foreach (Match card in Regex.Matches(input, regexProvider.GetMatchPattern("Card"), PatternOptions))
            {
                statement.PaymentOriginators.Add(InterpretMovements(RetrieveMatchValue(card, "CardNumber"), card.Groups["Movements"].Value));
            }
            StatementInterpreterHelper.InferStatementDates(statement);
            return statement;
        }
    }
}
