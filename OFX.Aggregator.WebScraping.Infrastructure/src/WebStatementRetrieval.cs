/*
 * Starts web statement fetches and completes them. BeginGetStatement has the container build the
 * async result, which does the page work. EndGetStatement waits for that result, then interprets
 * its HTML and filters the statement to the requested dates. Fetching is offered only when the
 * system reports an internet connection, and the synchronous GetStatement is not supported.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public class WebStatementRetrieval : IAsyncStatementRetrieval
	{
		private readonly string asyncResultServiceId;
		private readonly IStatementInterpreter interpreter;

		[DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
		public static extern bool InternetGetConnectedState(
			ref uint connected,
			uint reserved);

		public WebStatementRetrieval(string asyncResultServiceId, IStatementInterpreter interpreter)
		{
			this.asyncResultServiceId = asyncResultServiceId;
			this.interpreter = interpreter;
		}

		public bool CanRetrieveStatement
		{
			get 
			{
				uint connected = 0;
                return InternetGetConnectedState(ref connected, 0);
			}
		}

		public Statement GetStatement(DateTime? dateStart, DateTime? dateEnd)
		{
			throw new NotSupportedException();
		}
		
		public IAsyncResult BeginGetStatement(IIocContainerAbstraction container, IStatementProcessingWorkflow workflow, AsyncCallback callback)
		{
			// The keys name the values that the container supplies when it builds the result
			// registered under asyncResultServiceId.
			IDictionary parameters = new Hashtable
			{
				{ "workflow", workflow }, 
				{ "callback", callback }
			};
			return container.Resolve<WebStatementRetrievalAsyncResult>(asyncResultServiceId, parameters);
		}

		public Statement EndGetStatement(IAsyncResult result)
		{
			var asyncResult = (WebStatementRetrievalAsyncResult)result;
			asyncResult.AsyncWaitHandle.WaitOne();
			Exception exception = asyncResult.Exception;
			// Exception is read before disposal. ResultHtml can still be read afterwards, because
			// disposal only closes the wait handle.
			asyncResult.Dispose();
			if (exception != null)
			{
				throw new RetrievalFailedException(this, "Failed to retrieve statement! See inner exception.", exception);
			}
			else
			{
				var statement = interpreter.InterpretStatement(asyncResult.ResultHtml);
				// A null statement from the interpreter is returned as it is, without filtering.
				if (statement != null)
				{
					StatementFilter.Filter(statement, asyncResult.DateStart, asyncResult.DateEnd);
				}
                return statement;
			}
		}
	}
}
