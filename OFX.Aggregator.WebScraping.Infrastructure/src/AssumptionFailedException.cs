/*
 * Exception that records which page processor found a page not as expected, so callers can tell
 * which stage failed.
 */
using System;

namespace OFX.Aggregator.WebScraping.Infrastructure
{
	[Serializable]
	public class AssumptionFailedException : Exception
	{
		/// <summary>
		/// May be null, because neither constructor checks it.
		/// </summary>
		private readonly IHtmlPageProcessor processor;

		public AssumptionFailedException(IHtmlPageProcessor processor, string message) : base(message)
		{
			this.processor = processor;
		}

		public AssumptionFailedException(IHtmlPageProcessor processor, string message, Exception innerException) : base(message, innerException)
		{
			this.processor = processor;
		}

		public IHtmlPageProcessor Processor
		{
			get { return processor; }
		}
	}
}
