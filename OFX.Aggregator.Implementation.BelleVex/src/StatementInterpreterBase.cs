/*
 * Provides shared parsing helpers for concrete statement interpreters: the constructor fixes the
 * culture, and subclasses read each captured group through RetrieveMatchValue, or through
 * RetrieveMatchValueAsCurrency, which parses that text as an amount.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using OFX.Aggregator.Infrastructure;
using System.Web;
using System.Globalization;

namespace OFX.Aggregator.Implementation.BelleVex
{
    /// <summary>
    /// Base class for parsing statement input from the bank's online banking implementation
    /// </summary>
    public abstract class StatementInterpreterBase : IStatementInterpreter
    {
        protected IRegexPatternProvider regexProvider;
        protected CultureInfo cultureInfo = CultureInfo.CurrentCulture;
        protected StatementInterpreterBase(string culture, IRegexPatternProvider regexProvider)
        {
            this.regexProvider = regexProvider;
            // GetCultureInfo throws CultureNotFoundException for an unknown name, so construction
            // fails instead of keeping the current-culture default.
            cultureInfo = CultureInfo.GetCultureInfo(culture);
        }

        protected double RetrieveMatchValueAsCurrency(Match match, string captureName)
        {
            var nfi = cultureInfo.NumberFormat;
            // Trimming first lets a dash padded with whitespace still count as zero; in en-US,
            // "(1,234.50)" parses as -1234.5, and other non-numeric text makes double.Parse throw.
            var valueStringTrim = RetrieveMatchValue(match, captureName).Trim();
            // The bank uses a dash instead of a zero value, need to handle this special case here
            return valueStringTrim == "-" ? 0 : double.Parse(valueStringTrim, NumberStyles.Currency, nfi);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", Justification = "Not applicable to this class.")]
        protected static string RetrieveMatchValue(Match match, string captureName)
        {
            // Decoding runs before tag stripping, so entities such as &amp; become literal
            // characters first.
            string retval = HttpUtility.HtmlDecode(match.Groups[captureName].Value);
            // Unwraps one outer element whose closing name equals the opening tag's name,
            // e.g. "<b>12.50</b>" becomes "12.50"; other text is returned unchanged.
            retval = Regex.Replace(retval, @"<(?<tag>\w+).*?>(?<content>.*)</\k<tag>>","${content}",RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            return retval;
        }

        protected DateTime RetrieveMatchValueAsDate(Match match, string captureName)
        {
            return DateTime.Parse(RetrieveMatchValue(match, captureName), cultureInfo);
        }

        /// <summary>
        /// Matches the account header ("Header" pattern); input without one is not a statement of
        /// this kind.
        /// </summary>
        protected Match MatchHeader(string input)
        {
            var header = Regex.Match(input, regexProvider.GetMatchPattern("Header"), PatternOptions);
            if (!header.Success)
            {
                throw new InterpretationFailedException(this, "The account header of the statement was not found.");
            }
            return header;
        }

        protected Statement CreateStatement(Match header, AccountType accountType)
        {
            var statement = new Statement
            {
                Currency = RetrieveMatchValue(header, "Currency"),
                Date = RetrieveMatchValueAsDate(header, "Date")
            };
            statement.Account.Number = RetrieveMatchValue(header, "AccountNumber");
            statement.Account.Type = accountType;
            statement.Account.Holder = RetrieveMatchValue(header, "Holder");
            statement.Account.Balance = RetrieveMatchValueAsCurrency(header, "Balance");
            return statement;
        }

        /// <summary>
        /// Reads each movement ("Movement" pattern) into a line of an originator with the given id.
        /// The amount is the credit less the debit, so a debit is negative. The transaction id
        /// hashes the line's fields and how often the same fields came before, so it is the same
        /// on every fetch and differs between the lines of one statement.
        /// </summary>
        protected PaymentOriginator InterpretMovements(string originatorId, string movements)
        {
            var originator = new PaymentOriginator { Id = originatorId };
            var occurrences = new Dictionary<string, int>();
            using (var sha1 = SHA1.Create())
            foreach (Match movement in Regex.Matches(movements, regexProvider.GetMatchPattern("Movement"), PatternOptions))
            {
                var line = new StatementLine
                {
                    DatePosted = RetrieveMatchValueAsDate(movement, "DatePosted"),
                    DateValue = RetrieveMatchValueAsDate(movement, "DateValue"),
                    Description = RetrieveMatchValue(movement, "Description"),
                    Amount = RetrieveMatchValueAsCurrency(movement, "Credit") - RetrieveMatchValueAsCurrency(movement, "Debit")
                };
                line.TransactionType = line.Amount < 0 ? TransactionType.Debit : TransactionType.Credit;

                var key = string.Join("|", originatorId, line.DatePosted.ToString("yyyyMMdd"), line.DateValue.ToString("yyyyMMdd"),
                                      line.Description, line.Amount.ToString("R", CultureInfo.InvariantCulture));
                int occurrence;
                occurrences.TryGetValue(key, out occurrence);
                occurrences[key] = occurrence + 1;
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(key + "|" + occurrence));
                line.TransactionId = line.DatePosted.ToString("yyyyMMdd") + BitConverter.ToString(hash, 0, 8).Replace("-", "");
                originator.StatementLines.Add(line);
            }
            return originator;
        }

        protected const RegexOptions PatternOptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>
        /// Concrete interpreters will have to implement the interface and return a valid, parsed statement
        /// </summary>
        /// <param name="input">Raw input from the user</param>
        /// <returns>OFX.Aggregator.Infrastructure.Statement</returns>
        public abstract Statement InterpretStatement(string input);
    }
}
