/*
 * Serializes a statement as XML into a new in-memory stream and hands it to the caller, who then
 * owns and disposes it. The position is left at the end, so readers must seek back first.
 */
using System.IO;
using System.Xml.Serialization;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation.Serializer
{

    public class XmlMemoryStreamStatementSerializer : IStatementSerializer
    {

        #region IStatementSerializer Members

        public Stream Serialize(Statement statement)
        {
            var memoryStream = new MemoryStream();
            try
            {
                var xmlFormatter = new XmlSerializer(typeof(Statement));
                xmlFormatter.Serialize(memoryStream, statement);
                var result = memoryStream;
                memoryStream = null;
                return result;
            }
            finally
            {
                if (memoryStream != null)
                    memoryStream.Dispose();
            }
        }

        #endregion

    }

}
