using System.Collections;

namespace OFX.Aggregator.Infrastructure
{
	/// <summary>
	/// The Panel Locator is an object responsible for resolving UIElement panels via the Container
	/// and maintaining an index for future access.
	/// </summary>
	public interface IStatementSourcePanelLocator
	{
		/// <summary>
		/// Non-generic index of panels already found, typed as object values.
		/// </summary>
		IDictionary Panels { get; set; }
		/// <summary>
		/// Returns a panel for the identifier, typed as object.
		/// </summary>
		object GetPanel(string panelId);
	}
}
