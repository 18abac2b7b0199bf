/*
 * Provides shared parsing helpers for concrete statement interpreters: the constructor fixes the
 * culture, and subclasses read each captured group through RetrieveMatchValue, or through
 * RetrieveMatchValueAsCurrency, which parses that text as an amount.
 */
using System;
using System.Text.RegularExpressions;
using OFX.Aggregator.Infrastructure;
using System.Web;
using System.Globalization;
using Microsoft.VisualBasic.FileIO;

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
            cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(culture);
        }

        protected double RetrieveMatchValueAsCurrency(Match match, string captureName)
        {
            var nfi = cultureInfo.NumberFormat;
            // Trimming first lets a dash padded with whitespace still count as zero; in en-US,
            // "(1,234.50)" parses as -1234.5, and other non-numeric text makes double.Parse throw.
            var valueStringTrim = RetrieveMatchValue(match, captureName).Trim();
            // The bank uses a dash instead of a zero value, need to handle this special case here
            var valueDouble = valueStringTrim == "-" ? 0 : double.Parse(valueStringTrim, NumberStyles.Currency, nfi);
            return valueDouble;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", Justification = "Not applicable to this class.")]
        protected static string RetrieveMatchValue(Match match, string captureName)
        {
            // Decoding runs before tag stripping, so entities such as &amp; become literal
            // characters first.
            string retval = HttpUtility.HtmlDecode(match.Groups[captureName].Value);
            // Unwraps one outer element whose closing name equals the opening tag's first
            // character, e.g. "<b>12.50</b>" becomes "12.50"; other text is returned unchanged.
            retval = Regex.Replace(retval, @"<(?<tag>\w).*?>(?<content>.*)</\k<tag>>","${content}",RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            return retval;
        }

        /// <summary>
        /// Concrete interpreters will have to implement the interface and return a valid, parsed statement
        /// </summary>
        /// <param name="input">Raw input from the user</param>
        /// <returns>OFX.Aggregator.Infrastructure.Statement</returns>
        public abstract Statement InterpretStatement(string input);
    }
}
