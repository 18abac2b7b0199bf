/*
 * Lets the user name a statement source and fill in template-specific settings, either editing an
 * existing source or creating one from a template, then returns to the source list. Each
 * constructor resolves an optional setup panel from the container by the template's panel id and
 * adds it to the grid. The OK handler reads the name box and, when the panel implements
 * IStatementSourceParametersProvider, the panel's parameters. Which constructor ran decides which
 * of statementSourceToEdit and template is set, and the OK handler uses that to choose between
 * updating in place and adding a new source to the repository.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
    public partial class AccountSetupPage : Page
    {
        private readonly UserControl accountSetupPanel;
        private readonly IIocContainerAbstraction container;
        /// <summary>
        /// Set only by the edit constructor; a null value tells buttonOK_Click to create a new
        /// source from template instead.
        /// </summary>
        private readonly StatementSource statementSourceToEdit;
        /// <summary>
        /// Set only by the create constructor; buttonOK_Click reads its Id when
        /// statementSourceToEdit is null.
        /// </summary>
        private readonly StatementSourceTemplate template;

        public AccountSetupPage(StatementSource statementSourceToEdit, IIocContainerAbstraction container)
        {
            this.statementSourceToEdit = statementSourceToEdit;
            this.container = container;

            InitializeComponent();

            Title = statementSourceToEdit.DisplayName;
            textBoxAccountName.Text = statementSourceToEdit.DisplayName;

            // A null or empty panel id means the template needs no extra settings, so no panel is
            // added.
            accountSetupPanel = string.IsNullOrEmpty(statementSourceToEdit.Template.AccountSetupPanelId)
                                    ? null
                                    : container.Resolve<UserControl>(statementSourceToEdit.Template.AccountSetupPanelId);
            
            if (accountSetupPanel != null)
            {
                // A panel that does not implement the provider interface is still shown, but it
                // neither receives nor returns parameters.
                var asProvider = accountSetupPanel as IStatementSourceParametersProvider;
                if (asProvider != null)
                {
                    asProvider.SetParameters(statementSourceToEdit.Parameters);
                }
                topLevelGrid.Children.Add(accountSetupPanel);
            }
        }

        public AccountSetupPage(StatementSourceTemplate template, IIocContainerAbstraction container)
        {
            this.template = template;
            this.container = container;

            InitializeComponent();

            Title = template.DisplayName;
            textBoxAccountName.Text = template.DisplayName;

            accountSetupPanel = string.IsNullOrEmpty(template.AccountSetupPanelId)
                                    ? null
                                    : container.Resolve<UserControl>(template.AccountSetupPanelId);

            if (accountSetupPanel != null)
            {
                topLevelGrid.Children.Add(accountSetupPanel);
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {      
            var parametersProvider = accountSetupPanel as IStatementSourceParametersProvider;

            IStatementSourceRepository repository = null;
            StatementSource newStatementSource = statementSourceToEdit;
            
            // On the creation path the source is resolved with the template id as the "templateId"
            // argument, and it is added to the repository only after its name and parameters are
            // set.
            if (newStatementSource == null)
            {
                repository = container.Resolve<IStatementSourceRepository>();      
                newStatementSource = container.Resolve<StatementSource>(new Dictionary<string, object> { { "templateId", template.Id } });
            }
            
            newStatementSource.DisplayName = textBoxAccountName.Text;
            if (parametersProvider != null)
            {
                newStatementSource.SetParameters(parametersProvider.GetParameters());
            }

            if (repository != null)
            {
                repository.StatementSources.Add(newStatementSource);
            }

            // Both the edit and create paths return to the same list page.
            Page statementSourceListPage = container.Resolve<Page>("StatementSourceListPage");
            NavigationService.Navigate(statementSourceListPage);
        }
    }
}
