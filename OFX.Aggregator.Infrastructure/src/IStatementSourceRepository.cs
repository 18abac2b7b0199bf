using System.Collections.Generic;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a repository for <see cref="StatementSource"/> objects.
   /// </summary>
   public interface IStatementSourceRepository
   {
      /// <summary>
      /// Gets the statement sources.
      /// </summary>
      IList<StatementSource> StatementSources {get;}
   }
}
