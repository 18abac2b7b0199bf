using System;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
	/// <summary>
	/// Hands progress on to the progress page that is shown. Once that page has finished or shown
	/// an error, it is let go, and later reports of the same fetch go nowhere.
	/// </summary>
	public class ProgressReportBridge : IProgressReport
	{
		private IProgressReport progressReport;

		#region IProgressReport Members

		public void OnProgress(double currentStep, double totalSteps)
		{
			if (this.progressReport != null)
				this.progressReport.OnProgress(currentStep, totalSteps);
		}

		public void OnFinish()
		{
			if (this.progressReport != null)
				this.progressReport.OnFinish();
			this.SetPage(null);
		}

		public void ReportError(Exception ex)
		{
			if (this.progressReport != null)
				this.progressReport.ReportError(ex);
			this.SetPage(null);
		}

		#endregion IProgressReport Members

		public void SetPage(IProgressReport page)
		{
			this.progressReport = page;
		}
	}
}
