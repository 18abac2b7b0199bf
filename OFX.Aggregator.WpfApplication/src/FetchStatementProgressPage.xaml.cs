/*
 * Shows a progress bar while a statement is fetched, then moves to the source list or to an error
 * page. The constructor registers the page with the ProgressReportBridge, so progress, finish and
 * error callbacks arrive through IProgressReport. OnFinish and ReportError both remove the back
 * entry behind this page before navigating. After navigating, a one-shot Navigated handler removes
 * this page's own entry, so Back skips the progress screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
    public partial class FetchStatementProgressPage : Page, IProgressReport
    {
        private readonly IIocContainerAbstraction container;
        private readonly StatementSource source;

        public FetchStatementProgressPage(StatementSource source, ProgressReportBridge progressReportBridge, IIocContainerAbstraction container)
        {
            progressReportBridge.SetPage(this);

            this.source = source;
            this.container = container;

            InitializeComponent();
        }

        public StatementSource StatementSource
        {
            [DebuggerStepThrough]
            get { return source; }
        }

        #region IProgressReport Members

        /// <summary>
        /// With the minimum fixed at 0 the bar shows currentStep out of totalSteps, e.g. step 3 of
        /// 10 fills it to 30%.
        /// </summary>
        public void OnProgress(double currentStep, double totalSteps)
        {
            progressBar.Value = currentStep;
            progressBar.Minimum = 0;
            progressBar.Maximum = totalSteps;         
        }

        public void OnFinish()
        {
            NavigationService.RemoveBackEntry();

            var statementSourceListPage = container.Resolve<Page>("StatementSourceListPage");
            NavigationService.Navigate(statementSourceListPage);
            NavigationService.Navigated += NavigationService_Navigated;
        }

        public void ReportError(Exception ex)
        {
            NavigationService.RemoveBackEntry();

            // The exception is handed over under the argument name "exception", which matches the
            // parameter name of ErrorReportPage's constructor.
            var errorReportPage = container.Resolve<Page>("ErrorReportPage", new Dictionary<string, object> { { "exception", ex } });
            NavigationService.Navigate(errorReportPage);            
            NavigationService.Navigated += NavigationService_Navigated;
        }

        #endregion
        
        /// <summary>
        /// Runs on the page just navigated to, removes the progress page's entry from its back
        /// stack and detaches itself so later navigations are unaffected.
        /// </summary>
        private static void NavigationService_Navigated(object sender, NavigationEventArgs e)
        {
            var svc = ((Page)e.Content).NavigationService;
            svc.Navigated -= NavigationService_Navigated;
            svc.RemoveBackEntry();
        }

    }


}
