/*
 * Builds a lookup from match names to regex patterns from a tab-separated text file, read once in
 * the constructor, and then serves patterns by name. Each line holds a name, a tab and a pattern,
 * and names starting with an apostrophe are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    public class RegexPatternProviderFromTSV : IRegexPatternProvider
    {
        private readonly Dictionary<string, string> matchNameToRegExPattern = new Dictionary<string, string>();

        public RegexPatternProviderFromTSV(string regexFilePath)
        {
            var rowSeparator = new[] { '\t' };
            using(TextReader reader = new StreamReader(regexFilePath,true))
            {
                while (true)
                {
                    string row = reader.ReadLine();
                    if (row == null)
                        break;
                    // Splitting into at most two parts keeps any further tabs inside the pattern.
                    // A line with no tab throws, and that includes an empty line or an apostrophe
                    // line.
                    string[] tokens = row.Split(rowSeparator, 2);
                    if (tokens.Length != 2)
                        throw new ArgumentException("Line does not contain two tab-separated strings.", "regexFilePath");
                    string matchName = tokens[0].Trim();
                    if (!matchName.StartsWith("'"))
                    {
                        string pattern = tokens[1].Trim(rowSeparator);
                        // A repeated name throws from Add, so each name may appear only once.
                        matchNameToRegExPattern.Add(matchName, pattern);
                    }
                }
            }
        }

        #region IRegexPatternProvider Members

        public string GetMatchPattern(string matchName)
        {
            return matchNameToRegExPattern[matchName];
        }

        #endregion
    }

}
