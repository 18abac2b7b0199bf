/*
 * Reads HTML that another program put on the Windows clipboard and hands the copied fragment to
 * the injected interpreter, then passes the statement to StatementFilter with the requested dates.
 * GetStatement checks that HTML is available and pulls the raw "HTML Format" bytes through user32
 * and kernel32 calls. It then cuts out the part between the fragment marker comments and passes it
 * on. It returns null when no HTML is on the clipboard or the read comes back empty.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation.Retrieval
{
    public class HtmlClipboardStatementRetrieval : IStatementRetrieval
    {
        private readonly IStatementInterpreter interpreter;

        public HtmlClipboardStatementRetrieval(IStatementInterpreter interpreter)
        {
            this.interpreter = interpreter;
        }

        #region IStatementRetrieval Members

        public bool CanRetrieveStatement
        {
            get { return Clipboard.ContainsText(TextDataFormat.Html); }
        }

        #endregion

        #region IStatementRetrieval Members

        public Statement GetStatement(System.Nullable<System.DateTime> dateStart, System.Nullable<System.DateTime> dateEnd)
        {
            Statement result = null;
            if (CanRetrieveStatement)
            {
                string htmlStatement = GetHtmlFromClipboard();
                if (!String.IsNullOrEmpty(htmlStatement))
                {
                    int startFragmentIndex = htmlStatement.IndexOf("<!--StartFragment-->");
                    int endFragmentIndex = htmlStatement.IndexOf("<!--EndFragment-->");
                    // The slice begins at the StartFragment marker itself and stops just before
                    // EndFragment, so the opening marker comment is part of what the interpreter
                    // sees.
                    htmlStatement = htmlStatement.Substring(startFragmentIndex, endFragmentIndex - startFragmentIndex);
                    result = interpreter.InterpretStatement(htmlStatement);
                    Infrastructure.StatementFilter.Filter(result, dateStart, dateEnd);
                }
            }
            return result;
        }

        #endregion

		#region Clipboard Objects
		[DllImport("user32")]
		private static extern IntPtr GetClipboardData(uint uFormat);

		[DllImport("user32", SetLastError = true)]
		private static extern bool OpenClipboard(IntPtr hWndNewOwner);

		[DllImport("user32", SetLastError = true)]
		private static extern bool CloseClipboard();

		[DllImport("user32", SetLastError = true)]
		private static extern uint RegisterClipboardFormatA(string lpszFormat);

		[DllImport("user32", SetLastError = true)]
		private static extern bool IsClipboardFormatAvailable(uint format);

		[DllImport("kernel32", SetLastError = true)]
		private static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32", SetLastError = true)]
		private static extern uint GlobalSize(IntPtr hMem);

		[DllImport("kernel32", SetLastError = true)]
		private static extern IntPtr GlobalUnlock(IntPtr hMem);

		private static string GetHtmlFromClipboard()
		{
            string html = string.Empty;
            // If the clipboard cannot be opened, the empty string is returned and GetStatement
            // returns null.
            if (OpenClipboard(IntPtr.Zero))
            {
                // Registering a format name that already exists returns its existing id, so this
                // finds the id other programs use for HTML.
                uint format = RegisterClipboardFormatA("HTML Format");
                IntPtr clipData = GetClipboardData(format);

                IntPtr lockedData = GlobalLock(clipData);
                uint size = GlobalSize(clipData);
                var data = new byte[size];
                Marshal.Copy(lockedData, data, 0, (int)size);
                // The whole global block, as sized by GlobalSize, is decoded as UTF-8, the
                // encoding this clipboard format uses.
                html = Encoding.UTF8.GetString(data);
                GlobalUnlock(clipData);
                CloseClipboard();
            }
			return html;
		}
		#endregion
    }

}
