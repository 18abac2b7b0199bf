using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using OFX.Aggregator.Infrastructure;
using System.Xml.Xsl;

namespace OFX.Aggregator.Implementation
{
    /// <summary>
    /// Applies an XSLT stylesheet to the statement XML and writes the OFX to a new temporary file,
    /// which is returned open for reading.
    /// </summary>
    public class StatementXmlToOFXConverter : IStatementOfxConverter
    {
        private readonly string ofxXsltFilePath;

        public StatementXmlToOFXConverter(string ofxXsltFilePath)
        {
            this.ofxXsltFilePath = ofxXsltFilePath;
        }

        #region IStatementOfxConverter Members

        public Stream ConvertToOfx(Stream inputStream)
        {

            // The serializer leaves the stream at its end, so it is rewound before parsing.
            inputStream.Seek(0, SeekOrigin.Begin);
            Stream outputStream = null;
            var xmlReader = new XmlTextReader(inputStream);
            // A null resolver stops the input document from loading external resources.
            xmlReader.XmlResolver = null;
            var xslTransform = new XslCompiledTransform();
            xslTransform.Load(ofxXsltFilePath);
            var xpathDocument = new XPathDocument(xmlReader);
            // The loop retries with a fresh random name while the one it picked is taken by
            // another file; any other IOException is passed on.
            while (true)
            {
                var tempFilename = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                tempFilename = Path.ChangeExtension(tempFilename, ".ofx");
                if (!File.Exists(tempFilename))
                {
                    try
                    {
                        // CreateNew fails if another process created the same name after the
                        // existence check, which sends the loop to a retry. Once the file is
                        // created, a failure to write it is not retried.
                        using (outputStream = new FileStream(tempFilename, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096, FileOptions.SequentialScan))
                        {
                            using (var writer = new StreamWriter(outputStream,Encoding.UTF8,4096))
                                xslTransform.Transform(xpathDocument, null, writer);
                        }
                        outputStream = new FileStream(tempFilename, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.SequentialScan);
                        break;
                    }
                    catch (IOException)
                    {
                        if (outputStream != null || !File.Exists(tempFilename)) throw;
                        continue;
                    }
                }
            }

            return outputStream;
        }

        #endregion
    }

}
