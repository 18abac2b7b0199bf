namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Provides an interface for an authority that keeps track of regular expression patterns.
   /// </summary>
   public interface IRegexPatternProvider
   {
      /// <summary>
      /// Gets the specified pattern.
      /// </summary>
      /// <param name="matchName">Name of the match.</param>
      /// <returns></returns>
      string GetMatchPattern(string matchName);
   }
}
