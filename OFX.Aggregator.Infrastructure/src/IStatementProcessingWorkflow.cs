using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a statement processing workflow
   /// </summary>
   public interface IStatementProcessingWorkflow
   {
      /// <summary>
      /// Starts the workflow.
      /// </summary>
      void PerformWorkflow();

      /// <summary>
      /// Occurs when the workflow is started.
      /// </summary>
      event EventHandler WorkflowStarted;

      /// <summary>
      /// Occurs when the workflow is finished.
      /// </summary>
      event EventHandler WorkflowFinished;

      /// <summary>
      /// Gets the statement source.
      /// </summary>
      StatementSource StatementSource { get; }

      /// <summary>
      /// Gets the statement action.
      /// </summary>
      IStatementAction Action { get; }

      /// <summary>
      /// Gets the start date.
      /// </summary>
      DateTime? DateStart { get; }

      /// <summary>
      /// Gets the end date.
      /// </summary>
      DateTime? DateEnd { get; }
   }
}
