/*
 * Exposes statement retrieval only through the asynchronous Begin/End pair. BeginGetStatement
 * resolves an async result from the container, and that result drives a hidden browser through the
 * scraping stages. EndGetStatement blocks on the result's wait handle and then hands the captured
 * HTML to the injected interpreter. Errors are shown in a message box and end as a null statement,
 * and the synchronous GetStatement is not supported.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation.WebScraping.BelleVexCC
{
    public class BelleVexCCStatementRetrieval : IAsyncStatementRetrieval, IStatementRetrieval
    {
        private readonly IStatementInterpreter interpreter;

        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(
            ref uint connected, uint reserved);

        #region Constructors

        public BelleVexCCStatementRetrieval(IStatementInterpreter interpreter)
        {
            this.interpreter = interpreter;
        }

        #endregion

        #region IStatementRetrieval Members

        public bool CanRetrieveStatement()
        {
            uint connected = 0;
            // Only the call's boolean result is used and the flags written to connected are
            // ignored, so this reports whether the machine has any connection, not whether the
            // site is reachable.
            bool result = InternetGetConnectedState(ref connected, 0);

            return result;
        }

        public Statement GetStatement(DateTime? dateStart, DateTime? dateEnd)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginGetStatement(DateTime? dateStart, DateTime? dateEnd, AsyncCallback callback, object state)
        {
            IDictionary parameters = new Hashtable
            {
                { "callback", callback },
                { "asyncState", state }
            };

            // Callback and state are passed to the container by parameter name, and the container
            // supplies the processor array. Building the result starts navigation, so retrieval
            // begins here.
            IAsyncResult result = Infrastructure.SingletonContainer.Resolve<BelleVexCCStatementRetrievalAsyncResult>(parameters);
            return result;
        }

        public Statement EndGetStatement(IAsyncResult result)
        {
            BelleVexCCStatementRetrievalAsyncResult retrievalAsyncResult = (BelleVexCCStatementRetrievalAsyncResult)result;
            // Blocks until Finish or the failure path in the async result sets the event.
            retrievalAsyncResult.AsyncWaitHandle.WaitOne();
            Exception exception = retrievalAsyncResult.Exception;
            // Exception is read before disposing, while CreditCardPageHtml is still read from the
            // disposed result afterwards.
            retrievalAsyncResult.Dispose();

            if (exception == null)
            {
                return interpreter.InterpretStatement(retrievalAsyncResult.CreditCardPageHtml);
            }
            else
            {
                // Failures do not propagate to the caller: the user sees the message and the
                // caller gets null.
                MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }
        #endregion
    }
}
