/*
 * Lets the user pick a statement source template and move on to setting up an account from it. The
 * constructor asks the container for the template repository and puts its list in
 * StatementSourceTemplates for the XAML to bind to. The create command opens the
 * "AccountSetupPage" page with the chosen template once a template is passed as the command
 * parameter.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
	public partial class AccountTypeSelectionPage : Page
	{
		/// <summary>
		/// Routed command that the XAML raises with a template as its parameter.
		/// CanCreateStatementSource and CreateStatementSource handle it.
		/// </summary>
		public static RoutedCommand StatementSourceTemplate_CreateStatementSource = new RoutedCommand("StatementSourceTemplate_CreateStatementSource", typeof(AccountTypeSelectionPage));

		public static readonly DependencyProperty StatementSourceTemplatesProperty = DependencyProperty.Register("StatementSourceTemplates", typeof(IList<StatementSourceTemplate>), typeof(AccountTypeSelectionPage), new UIPropertyMetadata(null));
		private readonly IIocContainerAbstraction container;

		public IList<StatementSourceTemplate> StatementSourceTemplates
		{
			get { return (IList<StatementSourceTemplate>)GetValue(StatementSourceTemplatesProperty); }
			set { SetValue(StatementSourceTemplatesProperty, value); }
		}

		public AccountTypeSelectionPage(IIocContainerAbstraction container)
		{
			this.container = container;
			IStatementSourceTemplateRepository templateRepository = container.Resolve<IStatementSourceTemplateRepository>();
			// The list is assigned before InitializeComponent, so it is already in place when the
			// XAML and its bindings load.
			this.StatementSourceTemplates = templateRepository.StatementSourceTemplates;
			InitializeComponent();
		}

		private void CanCreateStatementSource(object sender, CanExecuteRoutedEventArgs e)
		{
			// A null parameter disables the command, which means no template has been chosen yet.
			e.CanExecute = e.Parameter != null;
		}

		private void CreateStatementSource(object sender, ExecutedRoutedEventArgs e)
		{
			// The cast throws if the parameter is not null and not a StatementSourceTemplate.
			StatementSourceTemplate statementSourceTemplate = (StatementSourceTemplate)e.Parameter;
			if (statementSourceTemplate != null)
			{
				// The container supplies the next page by name and hands it the chosen template
				// under the "template" key.
				Page nextPage = container.Resolve<Page>("AccountSetupPage",
				                                        new Dictionary<string, object> { { "template", statementSourceTemplate } });
				NavigationService.Navigate(nextPage);
			}
		}
	}
}
