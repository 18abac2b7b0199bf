/*
 * Finds a panel object by string id in the Panels dictionary, which must be assigned before
 * GetPanel is called or it throws.
 */
using System.Windows.Forms;
using OFX.Aggregator.Infrastructure;
using System.Collections;

namespace OFX.Aggregator.Implementation
{
    public class StatementSourcePanelLocator : IStatementSourcePanelLocator
    {
        public IDictionary Panels { get; set; }

        #region Implementation of IStatementSourcePanelLocator

        public object GetPanel(string panelId)
        {
            return Panels[panelId];
        }

        #endregion
    }
}
