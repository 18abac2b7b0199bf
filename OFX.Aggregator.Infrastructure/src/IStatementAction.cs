using System.IO;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents an action that can be taken ono statement data.
   /// </summary>
   public interface IStatementAction
   {
      /// <summary>
      /// Does the action.
      /// </summary>
      /// <param name="statementStream">The statement stream.</param>
      void DoAction(Stream statementStream);
   }
}
