using System.Windows;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.WpfApplication.Properties;

namespace OFX.Aggregator.WpfApplication
{
	/// <summary>
	/// Sets up the container and the saved statement sources before MainWindow opens, and saves the
	/// settings on exit.
	/// </summary>
	public partial class App : Application
	{
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			var container = new WindsorContainerAbstraction();
			container.AddComponentInstance<IIocContainerAbstraction>(typeof(IIocContainerAbstraction), container);
			SingletonContainer.Setup(container);
			container.AddComponentInstance<IStatementSourceRepository>(typeof(IStatementSourceRepository), Settings.Default.StatementSourceRepository);
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
			Settings.Default.Save();
		}
	}
}
