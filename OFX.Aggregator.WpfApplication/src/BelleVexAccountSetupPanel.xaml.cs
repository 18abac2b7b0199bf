/*
 * Edits the login parameters of a BelleVex statement source: GetParameters reads the user name,
 * password and account number into a dictionary under fixed keys, and SetParameters fills the
 * boxes from those same keys.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
    /// <summary>
    /// Account setup panel of the BelleVex web templates: the parameters that the bank's page
    /// processors read.
    /// </summary>
    public partial class BelleVexAccountSetupPanel : UserControl, IStatementSourceParametersProvider
    {
        public BelleVexAccountSetupPanel()
        {
            InitializeComponent();
        }

        public IDictionary<string, string> GetParameters()
        {
            // Each call builds a new dictionary, so the caller's changes to it never reach the
            // panel.
            return new Dictionary<string, string>
            {
                { "AccountUserName", textBoxUserName.Text },
                { "AccountPassword", passwordBox.Password },
                { "AccountNumber", textBoxAccountNumber.Text }
            };
        }

        public void SetParameters(IDictionary<string, string> parameters)
        {
            // A null dictionary leaves every box unchanged, while a missing key clears its box to
            // an empty string.
            if (parameters == null)
                return;
            string value;
            textBoxUserName.Text = parameters.TryGetValue("AccountUserName", out value) ? value : "";
            passwordBox.Password = parameters.TryGetValue("AccountPassword", out value) ? value : "";
            textBoxAccountNumber.Text = parameters.TryGetValue("AccountNumber", out value) ? value : "";
        }
    }
}
