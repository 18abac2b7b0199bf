/*
 * Applies editing rules from an XML file to every statement line of a statement. Each rule holds a
 * match element that names a StatementLine property and a regex. For each line whose property
 * value matches, every change-statement-line under then sets the named property to its text,
 * converted to that property's type. Properties are looked up by reflection and cached for the
 * call. Rules run in file order and read each line's current values, so a later rule sees what an
 * earlier one changed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    public class XmlBasedStatementPostProcessor : IStatementProcessor
    {
        private static readonly Type enumType = typeof(Enum);
        private static readonly Type statementLineType = typeof(StatementLine);
        private static readonly Type stringType = typeof(string);
        private readonly string rulesXmlPath;

        public XmlBasedStatementPostProcessor(string rulesXmlPath)
        {
            this.rulesXmlPath = rulesXmlPath;
        }

        #region IStatementProcessor Members

        public void Process(Statement statement)
        {
            // The rules file is read again on each call, so edits to it take effect on the next
            // statement without rebuilding this object.
            var xml = XElement.Load(rulesXmlPath);
            // Descendants finds rule elements at any depth, not only the direct children of the
            // root.
            var rules = xml.Descendants("rule");
            var propertyToInfoDictionary = new Dictionary<string, PropertyInfo>(); // Stops discovering the same PropertyInfo multiple times.
            foreach (var rule in rules)
            {
                var match = rule.Element("match");
                string matchFieldName = match.Attribute("field").Value;
                string matchPattern = match.Value;
                // Singleline lets "." match newlines too. The match is unanchored unless the
                // pattern itself uses ^ or $.
                var matcher = new Regex(matchPattern, RegexOptions.Singleline);
                PropertyInfo statementLinePropertyInfo = getPropertyInfo(propertyToInfoDictionary, matchFieldName);

                foreach (var paymentOriginator in statement.PaymentOriginators)
                {
                    foreach (var line in paymentOriginator.StatementLines)
                    {
                        // The match field must be a string property, and a null value makes Match
                        // throw ArgumentNullException.
                        string statementLineFieldValue = (string)statementLinePropertyInfo.GetValue(line, null);
                        var fieldMatch = matcher.Match(statementLineFieldValue);
                        if (fieldMatch.Success)
                        {
                            // Every change-statement-line under any then element of this rule is
                            // applied, in document order.
                            var changeRules = rule.Descendants("then").Descendants("change-statement-line");
                            foreach (var changeRule in changeRules)
                            {
                                string changeFieldName = changeRule.Attribute("field").Value;
                                object changeValue = changeRule.Value;
                                PropertyInfo changePropertyInfo = getPropertyInfo(propertyToInfoDictionary, changeFieldName);
                                // When the pattern has capture groups, the change value is a
                                // replacement template. For example, pattern "(\d+)" with value
                                // "Ref $1" gives "Ref 42". It is applied while the value is still a
                                // string.
                                if (fieldMatch.Groups.Count > 1)
                                {
                                    changeValue = fieldMatch.Result((string)changeValue);
                                }

                                // Enum targets are parsed by name, and other non-string targets go
                                // through Convert.ChangeType, after any substitution is applied.
                                if (changePropertyInfo.PropertyType.BaseType == enumType)
                                    changeValue = Enum.Parse(changePropertyInfo.PropertyType, (string)changeValue);
                                else if (changePropertyInfo.PropertyType != stringType)
                                    changeValue = Convert.ChangeType(changeValue, changePropertyInfo.PropertyType);
                                changePropertyInfo.SetValue(line, changeValue, null);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        private static PropertyInfo getPropertyInfo(IDictionary<string, PropertyInfo> propertyToInfoDictionary, string fieldName)
        {
            PropertyInfo result;
            if (!propertyToInfoDictionary.TryGetValue(fieldName, out result))
            {
                // GetProperty returns null for an unknown name, and that null is cached as well,
                // so a misspelled field fails at the point where it is used.
                result = statementLineType.GetProperty(fieldName);
                propertyToInfoDictionary.Add(fieldName, result);
            }
            return result;
        }

    }

}
