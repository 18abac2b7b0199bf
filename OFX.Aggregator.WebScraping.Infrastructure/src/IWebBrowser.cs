/*
 * Browser abstraction that page stages drive: they call Navigate, wait for DocumentCompleted and
 * then inspect Document. The event arguments carry only the URL of the completed document.
 */
using System;

namespace OFX.Aggregator.WebScraping.Infrastructure
{
	public interface IWebBrowser
	{
		IHtmlDocument Document { get; }
		Uri Url { get; }
		WebBrowserReadyState ReadyState { get; }

		void Navigate(string url);
		event EventHandler<WebBrowserDocumentCompletedEventArgs> DocumentCompleted;
	}

	public class WebBrowserDocumentCompletedEventArgs : EventArgs
	{
		private readonly Uri url;

		public WebBrowserDocumentCompletedEventArgs(Uri url)
		{
			this.url = url;
		}

		public Uri Url
		{
			get { return url; }
		}
	}

	public enum WebBrowserReadyState
	{
		Uninitialized,
		Loading,
		Loaded,
		Interactive,
		Complete
	}
}
