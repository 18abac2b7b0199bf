/*
 * Tracks one asynchronous statement fetch: it holds the ordered page stages, the workflow that
 * supplies the date range, and a manual-reset event that signals completion. A stage reports
 * success through Finish, which stores the HTML, and a failure goes through HandleException, which
 * stores the exception. In both cases the event is set before the callback runs, so a callback
 * that waits on the handle returns at once. Subclasses step through the stages by advancing
 * CurrentStageIndex.
 */
using System;
using System.Threading;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public abstract class WebStatementRetrievalAsyncResult : IAsyncResult, IHtmlPageProcessorFinished, IDisposable
	{
		private readonly AsyncCallback callback;
		private readonly IHtmlPageProcessor[] htmlProcessors;
		private readonly IStatementProcessingWorkflow workflow;
		private Exception exception;
		private ManualResetEvent statementRetrievalCompletedEvent = new ManualResetEvent(false);

		protected WebStatementRetrievalAsyncResult(AsyncCallback callback, IStatementProcessingWorkflow workflow, IHtmlPageProcessor[] htmlProcessors)
		{
			this.htmlProcessors = htmlProcessors;
			this.callback = callback;
			this.workflow = workflow;
		}

		~WebStatementRetrievalAsyncResult()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && statementRetrievalCompletedEvent != null)
			{
				statementRetrievalCompletedEvent.Close();
				statementRetrievalCompletedEvent = null;
			}
		}

		public IHtmlPageProcessor[] HtmlProcessors
		{
			get { return htmlProcessors; }
		}

		public string ResultHtml { get; private set; }

		public virtual Exception Exception
		{
			get { return exception; }
			protected set
			{
				// A null value would make a failed fetch look successful, because EndGetStatement
				// treats a null Exception as success.
				if (value == null) throw new ArgumentNullException("value");
				exception = value;
			}
		}

		public DateTime? DateStart
		{
			get { return workflow.DateStart; }
		}

		public DateTime? DateEnd
		{
			get { return workflow.DateEnd; }
		}

		protected int CurrentStageIndex { get; set; }
		protected IHtmlPageProcessor CurrentProcessor
		{
			get
			{
				// Returns null once the index passes the last stage, so callers can tell that
				// every stage has run. For example, with 3 stages an index of 3 yields null.
				if (CurrentStageIndex >= HtmlProcessors.Length) return null;
				return HtmlProcessors[CurrentStageIndex];
			} 
		}

		protected void HandleException(Exception ex)
		{
			Exception = ex;
			statementRetrievalCompletedEvent.Set();
			callback(this);
		}

		void IHtmlPageProcessorFinished.Finish(string html)
		{
			ResultHtml = html;
			statementRetrievalCompletedEvent.Set();
			callback(this);
		}

		public bool IsCompleted
		{
			get { return statementRetrievalCompletedEvent.WaitOne(0, false); }
		}

		public WaitHandle AsyncWaitHandle
		{
			get { return statementRetrievalCompletedEvent; }
		}

		public object AsyncState
		{
			get { return workflow; }
		}

		public bool CompletedSynchronously
		{
			get { return false; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
