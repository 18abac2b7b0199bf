using System.Collections.Generic;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a repository for <see cref="StatementSourceTemplate"/> objects.
   /// </summary>
   public interface IStatementSourceTemplateRepository
   {
      /// <summary>
      /// Gets the statement source templates.
      /// </summary>
      IList<StatementSourceTemplate> StatementSourceTemplates {get;}
   }
}
