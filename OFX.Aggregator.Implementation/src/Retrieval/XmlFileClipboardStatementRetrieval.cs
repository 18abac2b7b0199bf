/*
 * Reads a statement from a single .xml file that sits on the clipboard as a file drop list, for
 * example after it was copied in the shell. The file text goes to the injected interpreter, and
 * the statement is dated by the file's last write time. It is then passed to StatementFilter with
 * the requested dates.
 */
using System.IO;
using System.Windows.Forms;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation.Retrieval
{
    public class XmlFileClipboardStatementRetrieval : IStatementRetrieval
    {
        private readonly IStatementInterpreter interpreter;

        public XmlFileClipboardStatementRetrieval(IStatementInterpreter interpreter)
        {
            this.interpreter = interpreter;
        }

        #region IStatementRetrieval Members

        public bool CanRetrieveStatement
        {
            get
            {
                if (Clipboard.ContainsFileDropList())
                {
                    var filePathList = Clipboard.GetFileDropList();
                    // Only one file with the exact lowercase extension .xml qualifies, so several
                    // files or a file ending in ".XML" are refused.
                    if (filePathList.Count == 1 && Path.GetExtension(filePathList[0]) == ".xml")
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region IStatementRetrieval Members

        public Statement GetStatement(System.Nullable<System.DateTime> dateStart, System.Nullable<System.DateTime> dateEnd)
        {
            Statement result = null;
            if (CanRetrieveStatement)
            {
                var filePathList = Clipboard.GetFileDropList();
                string filePath = filePathList[0];
                using (TextReader reader = new StreamReader(filePath))
                {
                    string xmlFileContents = reader.ReadToEnd();
                    result = interpreter.InterpretStatement(xmlFileContents);
                }
                // The date is set after interpretation and replaces any date the interpreter gave.
                result.Date = File.GetLastWriteTime(filePath);
                Infrastructure.StatementFilter.Filter(result, dateStart, dateEnd);
            }
            return result;
        }

        #endregion
    }
}
