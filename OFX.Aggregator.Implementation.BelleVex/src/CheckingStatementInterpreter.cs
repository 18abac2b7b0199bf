using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation.BelleVex
{
    /// <summary>
    /// Reads the statement page of a BelleVex checking account: its header, then one table of
    /// movements.
    /// </summary>
    public class CheckingStatementInterpreter : StatementInterpreterBase
    {
        public CheckingStatementInterpreter(string culture, IRegexPatternProvider regexProvider)
            : base(culture, regexProvider)
        {
        }

        public override Statement InterpretStatement(string input)
        {
            var statement = CreateStatement(MatchHeader(input), AccountType.Checking);
            statement.PaymentOriginators.Add(InterpretMovements(statement.Account.Number, input));
            StatementInterpreterHelper.InferStatementDates(statement);
            return statement;
        }
    }
}
