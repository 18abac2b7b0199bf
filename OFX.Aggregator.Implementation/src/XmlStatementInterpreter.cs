using System.IO;
using System.Xml.Serialization;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    /// <summary>
    /// Reads a statement from the XML that the statement serializers write.
    /// </summary>
    public class XmlStatementInterpreter : IStatementInterpreter
    {
        public Statement InterpretStatement(string input)
        {
            using (var reader = new StringReader(input))
                return (Statement)new XmlSerializer(typeof(Statement)).Deserialize(reader);
        }
    }
}
