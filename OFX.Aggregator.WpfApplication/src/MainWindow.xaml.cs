/*
 * Restores the window's last saved position and size from the application settings on start-up. It
 * stores them again when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using OFX.Aggregator.WpfApplication.Properties;

namespace OFX.Aggregator.WpfApplication
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : NavigationWindow
	{
		public MainWindow()
		{
			this.InitializeComponent();

			Rect position = Settings.Default.WindowPosition;
			// An all-zero Rect counts as nothing saved, so the window keeps its default placement.
			if (position != new Rect(0, 0, 0, 0))
			{
				Top = position.Top;
				Left = position.Left;
				// Width and height are restored only when the window does not size itself to its
				// content.
				if (SizeToContent == SizeToContent.Manual)
				{
					Width = position.Width;
					Height = position.Height;
				}
			}
		}

		/// <summary>
		/// When the window is maximized or minimized, RestoreBounds is stored instead, so the
		/// normal-state bounds are kept.
		/// </summary>
		private void NavigationWindow_Closed(object sender, EventArgs e)
		{
			// Remember our window position
			if (WindowState == WindowState.Normal)
				Settings.Default.WindowPosition = new Rect(Left, Top, Width, Height);
			else
				Settings.Default.WindowPosition = RestoreBounds;
		}
	}
}
