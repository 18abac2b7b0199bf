using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents an object that can report progress.
   /// </summary>
   public interface IProgressReport
   {
      /// <summary>
      /// Called when a certain amount of progress has been made.
      /// </summary>
      /// <param name="currentStep"></param>
      /// <param name="totalSteps"></param>
      void OnProgress(Double currentStep, Double totalSteps);

      /// <summary>
      /// Called when all work is completed.
      /// </summary>
      void OnFinish();

      /// <summary>
      /// Called when there was an error.
      /// </summary>
      /// <param name="ex">The exception object.</param>
      void ReportError(Exception ex);
   }
}
