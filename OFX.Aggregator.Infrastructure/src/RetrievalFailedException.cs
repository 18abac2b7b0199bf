using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// This exception is thrown when <see cref="IStatementRetrieval"/> throws an exception of a general natrure.
   /// </summary>
   [Serializable]
   public class RetrievalFailedException : Exception
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="RetrievalFailedException"/> class.
      /// </summary>
      /// <param name="retrieval">The retrieval object.</param>
      /// <param name="message">The message.</param>
      public RetrievalFailedException (IStatementRetrieval retrieval, String message)
         : base (message)
      {
         // The failing retrieval is kept so callers can tell which source failed; it may be null
         // since it is not checked.
         this.retrieval = retrieval;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="RetrievalFailedException"/> class.
      /// </summary>
      /// <param name="retrieval">The retrieval object.</param>
      /// <param name="message">The message.</param>
      /// <param name="innerException">The inner exception.</param>
      public RetrievalFailedException (IStatementRetrieval retrieval, String message, Exception innerException)
         : base (message, innerException)
      {
         // The inner exception keeps the original error from the retrieval, while the message
         // describes the failure at this level.
         this.retrieval = retrieval;
      }

      /// <summary>
      /// The retrieval object that generated the exception.
      /// </summary>
      public IStatementRetrieval Retrieval
      {
         get { return this.retrieval; }
      }

      /// <summary>
      /// Readonly, so the retrieval recorded at construction cannot change while the exception
      /// propagates.
      /// </summary>
      private readonly IStatementRetrieval retrieval;
   }
}
