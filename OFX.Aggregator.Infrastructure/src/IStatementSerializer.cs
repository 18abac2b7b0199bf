using System.IO;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a class that can serialize a statement.
   /// </summary>
   public interface IStatementSerializer
   {
      /// <summary>
      /// Serializes the specified statement.
      /// </summary>
      /// <param name="statement">The statement.</param>
      Stream Serialize(Statement statement);
   }
}
