using System;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// This exception is thrown when a <see cref="IStatementInterpreter"/> throws an exception.
   /// </summary>
   [Serializable]
   public class InterpretationFailedException : Exception
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="InterpretationFailedException"/> class.
      /// </summary>
      /// <param name="interpreter">The interpreter that generated this exception.</param>
      /// <param name="message">The message.</param>
      public InterpretationFailedException (IStatementInterpreter interpreter, String message)
         : base (message)
      {
         // The interpreter is kept so a handler can identify which source could not be parsed;
         // null is stored without a check.
         this.interpreter = interpreter;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="InterpretationFailedException"/> class.
      /// </summary>
      /// <param name="interpreter">The interpreter.</param>
      /// <param name="message">The message.</param>
      /// <param name="innerException">The inner exception.</param>
      public InterpretationFailedException (IStatementInterpreter interpreter, String message, Exception innerException)
         : base (message, innerException)
      {
         // Wraps the underlying parse error as the inner exception so its stack trace survives
         // alongside this message.
         this.interpreter = interpreter;
      }

      /// <summary>
      /// Gets the interpreter that thrown this exception.
      /// </summary>
      public IStatementInterpreter Interpreter
      {
         get { return this.interpreter; }
      }

      /// <summary>
      /// Readonly, so the interpreter reported by this exception is always the one given to the
      /// constructor.
      /// </summary>
      private readonly IStatementInterpreter interpreter;
   }
}
