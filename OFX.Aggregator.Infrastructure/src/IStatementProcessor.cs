namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a class that can preprocess or postprocess a statement.
   /// </summary>
   public interface IStatementProcessor
   {
      /// <summary>
      /// Processes the specified statement.
      /// </summary>
      /// <param name="statement">The statement.</param>
      void Process(Statement statement);
   }
}
