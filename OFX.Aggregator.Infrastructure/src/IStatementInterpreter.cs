namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents an interpreter capable of a returning a typed version of a raw statement.
   /// </summary>
   public interface IStatementInterpreter
   {
      /// <summary>
      /// Converts a string to a <see cref="Statement"/>.
      /// </summary>
      /// <param name="input">The input as a string.</param>
      /// <returns></returns>
      Statement InterpretStatement(string input);
   }
}
