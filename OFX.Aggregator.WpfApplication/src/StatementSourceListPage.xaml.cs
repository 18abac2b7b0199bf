/*
 * Shows the saved statement sources and runs the commands to fetch, create, configure and delete
 * them. A fetch asks the container for a workflow for the chosen source and hooks its started and
 * finished events before running it. The started event opens the progress page and sets
 * workflowRunning, which turns off the fetch, delete and configure commands until the finished
 * event clears it. Create and configure only navigate to other pages, one to choose a template and
 * one to edit a source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
	public partial class StatementSourceListPage : Page
	{
		public static RoutedCommand StatementSource_Config = new RoutedCommand("StatementSource_Config", typeof(StatementSourceListPage));
		public static RoutedCommand StatementSource_Create = new RoutedCommand("StatementSource_Create", typeof(StatementSourceListPage));
		public static RoutedCommand StatementSource_Delete = new RoutedCommand("StatementSource_Delete", typeof(StatementSourceListPage));
		public static RoutedCommand StatementSource_Fetch = new RoutedCommand("StatementSource_Fetch", typeof(StatementSourceListPage));

		public static readonly DependencyProperty StatementSourcesProperty =
			DependencyProperty.Register("StatementSources", typeof(IList<StatementSource>), typeof(StatementSourceListPage),
			                            new UIPropertyMetadata(null));

		/// <summary>
		/// True from WorkflowStarted until WorkflowFinished. While it is true, the command checks
		/// refuse to fetch, delete or configure.
		/// </summary>
		private bool workflowRunning;
		/// <summary>
		/// Resolved while fields are initialized, so it is available before the constructor body
		/// asks it for the repository.
		/// </summary>
		private readonly IIocContainerAbstraction container = SingletonContainer.Resolve<IIocContainerAbstraction>();

		public StatementSourceListPage()
		{
			IStatementSourceRepository repository = container.Resolve<IStatementSourceRepository>();
			this.StatementSources = repository.StatementSources;
			InitializeComponent();
		}

		public IList<StatementSource> StatementSources
		{
			get { return (IList<StatementSource>)GetValue(StatementSourcesProperty); }
			set { SetValue(StatementSourcesProperty, value); }
		}

		private void workflow_WorkflowStarted(object sender, EventArgs e)
		{
			IStatementProcessingWorkflow workflow = (IStatementProcessingWorkflow)sender;
			this.workflowRunning = true;
			Cursor = Cursors.Wait;
			ForceCursor = true;
			// Shows the wait cursor and opens the progress page for the source the workflow is
			// processing.
			Page nextPage = container.Resolve<Page>("FetchStatementProgressPage",
			                                        new Dictionary<string, object> { { "source", workflow.StatementSource } });
			NavigationService.Navigate(nextPage);
		}

		private void workflow_WorkflowFinished(object sender, EventArgs e)
		{
			IStatementProcessingWorkflow workflow = (IStatementProcessingWorkflow)sender;
			// Unhooks both handlers so the finished workflow no longer calls back into this page.
			workflow.WorkflowStarted -= workflow_WorkflowStarted;
			workflow.WorkflowFinished -= workflow_WorkflowFinished;
			this.workflowRunning = false;
			// Saves the application settings after each fetch, and restores the normal cursor.
			Properties.Settings.Default.Save();
			Cursor = Cursors.Arrow;
			ForceCursor = false;
		}

		#region statement source commands ---------

		private void CanFetchStatement(object sender, CanExecuteRoutedEventArgs e)
		{
			StatementSource statementSource = (StatementSource)e.Parameter;
			// Fetching needs a source that reports it can retrieve a statement, and no other
			// workflow may be running.
			e.CanExecute = statementSource != null
			               && statementSource.Retrieval.CanRetrieveStatement
			               && !this.workflowRunning;
		}

		private void FetchStatement(object sender, ExecutedRoutedEventArgs e)
		{
			StatementSource statementSource = (StatementSource)e.Parameter;
			if (statementSource != null)
			{
				IStatementProcessingWorkflow workflow =
					container.Resolve<IStatementProcessingWorkflow>(new Dictionary<string, object>{{"statementSource", statementSource}});
				// The handlers are attached before PerformWorkflow, so a started or finished event
				// raised during that call is not missed.
				workflow.WorkflowStarted += workflow_WorkflowStarted;
				workflow.WorkflowFinished += workflow_WorkflowFinished;
				workflow.PerformWorkflow();
			}
		}

		private void CanDeleteStatementSource(object sender, CanExecuteRoutedEventArgs e)
		{
			// The parameter is treated as a collection of selected sources, and an empty selection
			// disables delete.
			e.CanExecute = e.Parameter != null && ((ICollection)e.Parameter).Count != 0 && !this.workflowRunning;
		}

		private void DeleteStatementSource(object sender, ExecutedRoutedEventArgs e)
		{
			// The loop works on a copy, so it stays valid even if the passed collection changes as
			// items are removed from StatementSources.
			IList list = new ArrayList((ICollection)e.Parameter);
			foreach (object item in list)
			{
				StatementSources.Remove((StatementSource)item);
			}
		}

		private void CanConfigStatementSource(object sender, CanExecuteRoutedEventArgs e)
		{
			// Configuration needs exactly one StatementSource as the parameter, not a collection.
			e.CanExecute = e.Parameter != null && e.Parameter is StatementSource && !this.workflowRunning;
		}

		private void ConfigStatementSource(object sender, ExecutedRoutedEventArgs e)
		{
			StatementSource statementSource = (StatementSource)e.Parameter;
			// The source being edited reaches the setup page under the "statementSourceToEdit"
			// key.
			AccountSetupPage nextPage = container.Resolve<AccountSetupPage>(
				new Dictionary<string, object> {{"statementSourceToEdit", statementSource}});
			NavigationService.Navigate(nextPage);
		}

		private void CanCreateStatementSource(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void CreateStatementSource(object sender, ExecutedRoutedEventArgs e)
		{
			// Creating a source starts with choosing a template, and that page then leads on to
			// account setup.
			AccountTypeSelectionPage accountTypeSelectionPage = container.Resolve<AccountTypeSelectionPage>();
			NavigationService.Navigate(accountTypeSelectionPage);
		}

		#endregion statement source commands ---------
	}
}
