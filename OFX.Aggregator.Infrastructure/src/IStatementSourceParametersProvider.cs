using System.Collections.Generic;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents an interface for an object that parametrically serializes its state.
   /// </summary>
   public interface IStatementSourceParametersProvider
   {
      /// <summary>
      /// Gets the parameters.
      /// </summary>
      /// <returns></returns>
      IDictionary<string, string> GetParameters();

      /// <summary>
      /// Sets the parameters.
      /// </summary>
      /// <param name="parameters">The parameters.</param>
      void SetParameters(IDictionary<string, string> parameters);
   }
}
