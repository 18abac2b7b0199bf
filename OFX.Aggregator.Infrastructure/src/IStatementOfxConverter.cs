using System.IO;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents a class that can convert a serialized statement to OFX.
   /// </summary>
   public interface IStatementOfxConverter
   {
      /// <summary>
      /// Converts the specified input stream.
      /// </summary>
      /// <param name="inputStream">The input stream.</param>
      Stream ConvertToOfx(Stream inputStream);
   }
}
