using System;
using System.Diagnostics;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// A template for a bank or equivalent facility that can be turned into a <see cref="StatementSource"/>.
   /// </summary>
   public sealed class StatementSourceTemplate
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="StatementSourceTemplate"/> class.
      /// </summary>
      /// <param name="id">The ID.</param>
      /// <param name="retrieval">The retrieval.</param>
      /// <param name="interpreter">The interpreter.</param>
      /// <param name="postprocessor">The postprocessor.</param>
      /// <param name="serializer">The serializer.</param>
      /// <param name="ofxConverter">The OFX converter.</param>
      public StatementSourceTemplate (String id, IStatementRetrieval retrieval, IStatementInterpreter interpreter, IStatementProcessor postprocessor, IStatementSerializer serializer, IStatementOfxConverter ofxConverter)
      {
         // The collaborators are stored as given; none is checked for null, so a missing service
         // fails only when its property is used.
         this.id = id;
         this.retrieval = retrieval;
         this.interpreter = interpreter;
         this.postprocessor = postprocessor;
         this.serializer = serializer;
         this.ofxConverter = ofxConverter;
         // A new template lags transaction listing by one day until the setter or
         // TransactionListingLagInDays overrides it.
         this.TransactionListingLag = new TimeSpan (1, 0, 0, 0);
      }

      /// <summary>
      /// Gets the ID of the statement source template.
      /// </summary>
      public String Id
      {
         [DebuggerStepThrough]
         get { return this.id; }
      }

      /// <summary>
      /// Gets the statement retrieval service.
      /// </summary>
      public IStatementRetrieval Retrieval
      {
         [DebuggerStepThrough]
         get { return this.retrieval; }
      }

      /// <summary>
      /// Gets the statement interpretation service.
      /// </summary>
      public IStatementInterpreter Interpreter
      {
         [DebuggerStepThrough]
         get { return this.interpreter; }
      }

      /// <summary>
      /// Gets the statement postprocessing service.
      /// </summary>
      public IStatementProcessor Postprocessor
      {
         [DebuggerStepThrough]
         get { return this.postprocessor; }
      }

      /// <summary>
      /// Gets the statement serialization service.
      /// </summary>
      public IStatementSerializer Serializer
      {
         [DebuggerStepThrough]
         get { return this.serializer; }
      }

      /// <summary>
      /// Gets the statement OFX conversion service.
      /// </summary>
      public IStatementOfxConverter OfxConverter
      {
         [DebuggerStepThrough]
         get { return this.ofxConverter; }
      }

      /// <summary>
      /// Gets or sets the ID of the panel that is most suitable for the display of the Account Setup user interface.
      /// </summary>
      public String AccountSetupPanelId { get; set; }

      /// <summary>
      /// Gets or sets the display name.
      /// </summary>
      public String DisplayName { get; set; }

      /// <summary>
      /// Gets or sets the time span to lag the reporting of transactions.
      /// </summary>
      public TimeSpan TransactionListingLag { get; set; }

      /// <summary>
      /// Gets or sets the lag in <see cref="TransactionListingLag"/> in days.
      /// </summary>
      public Double TransactionListingLagInDays
      {
         // Fractional days are kept both ways: a lag of 1.5 days reads back as 1.5.
         get { return this.TransactionListingLag.TotalDays; }
         set { this.TransactionListingLag = TimeSpan.FromDays (value); }
      }

      /// <summary>
      /// The backing fields are hidden from the debugger so that only the public properties appear
      /// when inspecting a template.
      /// </summary>
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private readonly String id;

      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private readonly IStatementInterpreter interpreter;

      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private readonly IStatementOfxConverter ofxConverter;

      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private readonly IStatementProcessor postprocessor;

      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private readonly IStatementRetrieval retrieval;

      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      private readonly IStatementSerializer serializer;
   }
}
