/*
 * Exception thrown by page processors when a loaded page does not have the structure they expect;
 * it keeps the processor that raised it in Processor.
 */
using System;

namespace OFX.Aggregator.Implementation.WebScraping
{
    public class AssumptionFailedException : Exception
    {
        public AssumptionFailedException(IHtmlPageProcessor processor, string message) : base(message)
        {
            this.Processor = processor;
        }

        public AssumptionFailedException(IHtmlPageProcessor processor, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Processor = processor;
        }

        public IHtmlPageProcessor Processor { get; set; }
    }
}
