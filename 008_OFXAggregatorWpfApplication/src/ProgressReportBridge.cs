using System;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication
{
	public class ProgressReportBridge : IProgressReport
	{
		private IProgressReport progressReport;

		#region IProgressReport Members

		public void OnProgress(double currentStep, double totalSteps)
		{
			this.progressReport.OnProgress(currentStep, totalSteps);
		}

		public void OnFinish()
		{
			this.progressReport.OnFinish();
			this.SetPage(null);
		}

		public void ReportError(Exception ex)
		{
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
