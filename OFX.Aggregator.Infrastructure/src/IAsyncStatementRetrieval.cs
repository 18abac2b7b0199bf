using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a statement retrieval which can retrieve information asynchronously.
   /// </summary>
   public interface IAsyncStatementRetrieval : IStatementRetrieval
   {
      /// <summary>
      /// Begins an asynchronous operation to retrieve statement.
      /// </summary>
      /// <param name="container">The container.</param>
      /// <param name="workflow">The workflow.</param>
      /// <param name="callback">The callback.</param>
      IAsyncResult BeginGetStatement(IIocContainerAbstraction container, IStatementProcessingWorkflow workflow, AsyncCallback callback);

      /// <summary>
      /// Completes an asynchronous operation to retrieve statement.
      /// </summary>
      /// <param name="result">The result. This can be <see cref="IAsyncResult"/> or any object that derives from <see cref="IAsyncResult"/>.</param>
      /// <returns></returns>
      Statement EndGetStatement(IAsyncResult result);
   }
}
