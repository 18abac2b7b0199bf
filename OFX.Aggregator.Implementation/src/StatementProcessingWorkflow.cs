/*
 * Runs one statement source end to end. It raises WorkflowStarted, then fetches the statement
 * either synchronously or through the source's async retrieval. The statement is post-processed,
 * serialized to XML and converted to OFX, and the OFX stream is handed to the action. Afterwards
 * the source's LowerCap moves forward, so the next run starts near where this one ended. Failures
 * in retrieval or processing go to the resolved IProgressReport, and actOnStatement raises
 * WorkflowFinished whether the attempt succeeds or fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    public sealed class StatementProcessingWorkflow : IStatementProcessingWorkflow
    {
        private readonly IStatementAction action;
        private readonly IIocContainerAbstraction container;
        private readonly StatementSource statementSource;

        public StatementProcessingWorkflow(StatementSource statementSource, IStatementAction action, IIocContainerAbstraction container)
        {
            this.container = container;
            this.action = action;
            this.statementSource = statementSource;
        }

        public StatementSource StatementSource
        {
            get { return statementSource; }
        }

        public IStatementAction Action
        {
            get { return action; }
        }

        #region IStatementProcessingWorkflow Members

        public event EventHandler WorkflowStarted;

        public event EventHandler WorkflowFinished;

        public DateTime? DateStart
        {
            get { return statementSource.LowerCap; }
        }

        public DateTime? DateEnd
        {
            get
            {
                // This is always null, and the synchronous retrieval also passes null as its end
                // date.
                return null;
            }
        }

        public void PerformWorkflow()
        {
            if (WorkflowStarted != null)
                WorkflowStarted(this, EventArgs.Empty);
            retrieveStatement();
        }

        #endregion

        private void retrieveStatement()
        {
            DateTime? dateStart = statementSource.LowerCap;
            var asyncStatementRetrieval = statementSource.Retrieval as IAsyncStatementRetrieval;
            if (asyncStatementRetrieval != null)
            {
                // The async path returns at once and the callback finishes the work, so OnFinish
                // below is called only on the synchronous path.
                asyncStatementRetrieval.BeginGetStatement(container, this, onEndRetrieveStatement);
                return;
            }
            else
            {
                actOnStatement(() => statementSource.Retrieval.GetStatement(dateStart, null));
            }
            var reporter = container.Resolve<IProgressReport>();
            reporter.OnFinish();
        }

        private void onEndRetrieveStatement(IAsyncResult asyncResult)
        {
            actOnStatement(() => ((IAsyncStatementRetrieval) statementSource.Retrieval).EndGetStatement(asyncResult));
        }

        /// <summary>
        /// An error is reported to the progress report, which shows it. WorkflowFinished is raised
        /// either way.
        /// </summary>
        private void actOnStatement(Func<Statement> retrieveStatementFunc)
        {
            try
            {
                var statement = retrieveStatementFunc();
                interpretStatement(statement);
            }
            catch (Exception e)
            {
                var reporter = container.Resolve<IProgressReport>();
                reporter.ReportError(e);
            }
            finally
            {
                if (WorkflowFinished != null)
                    WorkflowFinished(this, EventArgs.Empty);
            }
        }

        private void interpretStatement(Statement statement)
        {
            if (statement != null)
            {
                if (statementSource.Postprocessor != null)
                    statementSource.Postprocessor.Process(statement);

                // The OFX stream is disposed before the XML stream it was made from, and both are
                // disposed after the action has run.
                using (var xmlStream = statementSource.Serializer.Serialize(statement))
                {
                    using (var ofxStream = statementSource.OfxConverter.ConvertToOfx(xmlStream))
                    {
                        action.DoAction(ofxStream);
                        // LowerCap advances only after the action succeeds. If any earlier step
                        // throws, it stays put and the next run retrieves the same range again.
                        statementSource.LowerCap = statement.DateEnd;
                        // A recent statement steps back by the lag, so the next retrieval overlaps
                        // this one. With a lag of 3 days and DateEnd 1 day ago, LowerCap becomes
                        // DateEnd minus 3 days; with DateEnd 10 days ago, it stays at DateEnd.
                        if (DateTime.Now - statement.DateEnd < statementSource.TransactionListingLag)
                            statementSource.LowerCap -= statementSource.TransactionListingLag;
                        statementSource.MarkUpdated();
                    }
                }
            }
        }
    }
}
