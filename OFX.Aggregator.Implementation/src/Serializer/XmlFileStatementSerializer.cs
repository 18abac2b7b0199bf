using System;
using System.IO;
using System.Xml.Serialization;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation.Serializer
{

    /// <summary>
    /// Writes the statement as XML to a fixed file path, in which environment variables such as
    /// %TEMP% are expanded. Each call overwrites the file, and the
    /// caller gets the stream still open.
    /// </summary>
    public class XmlFileStatementSerializer : IStatementSerializer
    {
        private readonly string xmlFilePath;

        public XmlFileStatementSerializer(string xmlFilePath)
        {
            this.xmlFilePath = Environment.ExpandEnvironmentVariables(xmlFilePath);
        }

        #region IStatementSerializer Members

        public Stream Serialize(Statement statement)
        {
            // ReadWrite access is needed because the caller reads the stream back after it has
            // been written.
            var fileStream = new FileStream(xmlFilePath, FileMode.Create, FileAccess.ReadWrite);
            try
            {
                var xmlFormatter = new XmlSerializer(typeof(Statement));
                xmlFormatter.Serialize(fileStream, statement);
                var result = fileStream;
                // Nulling the local hands ownership to the caller. The finally block then disposes
                // the file only when serialization throws.
                fileStream = null;
                return result;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Dispose();
            }
        }

        #endregion

    }

}
