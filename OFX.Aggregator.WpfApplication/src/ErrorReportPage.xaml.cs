/*
 * Shows the message of an exception's innermost cause. On OK it returns to the statement source
 * list and trims the navigation history so Back does not lead to the error or the page that raised
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
    public partial class ErrorReportPage : Page
    {
        private readonly IIocContainerAbstraction container;

        public ErrorReportPage(Exception exception, IIocContainerAbstraction container)
        {
            this.container = container;
            ErrorMessage = getInnermostException(exception).Message;
            InitializeComponent();
        }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Follows InnerException to the last link in the chain; a null input comes back as null,
        /// and an exception with no inner exception is returned unchanged.
        /// </summary>
        private static Exception getInnermostException(Exception ex)
        {
            if (ex != null)
            {
                for (; ex.InnerException != null; ex = ex.InnerException)
                { }
            }

            return ex;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Drops the entry behind this page now; the Navigated handler drops this page's own
            // entry once the list has loaded, then unsubscribes so it runs once.
            NavigationService.RemoveBackEntry();
            var view = container.Resolve<Page>("StatementSourceListPage");
            NavigationService.Navigate(view);
            NavigationService.Navigated += NavigationService_Navigated;
        }

        private static void NavigationService_Navigated(object sender, NavigationEventArgs e)
        {
            var svc = ((Page) e.Content).NavigationService;
            svc.Navigated -= NavigationService_Navigated;
            svc.RemoveBackEntry();
        }       
    }
}
