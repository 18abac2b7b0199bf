using System;
using System.Windows.Data;
using OFX.Aggregator.WpfApplication.Properties;

namespace OFX.Aggregator.WpfApplication
{
	/// <summary>
	/// Turns a last-retrieved time into a short relative text such as minutes, hours, days, months
	/// or years ago, using the formats in the resources. Conversion only works in this direction.
	/// </summary>
	[ValueConversion(typeof (DateTime), typeof (string))]
	public class TimeSpanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value becomes the "none" text. A value that is not a DateTime makes the cast
			// throw.
			DateTime? lastRetrieved = (DateTime?) value;
			if (!lastRetrieved.HasValue)
				return Resources.TimeSpan_None;

			// The span is measured from the local current time, so the text is only fresh when the
			// binding updates.
			TimeSpan timespan = DateTime.Now - lastRetrieved.Value;

			if (timespan <= TimeSpan.FromSeconds(60))
			{
				return string.Format(Resources.TimeSpan_Format_SecondsAgo, timespan.Seconds);
			}
			if (timespan <= TimeSpan.FromMinutes(60))
			{
				if (timespan.Minutes <= 1)
					return Resources.TimeSpan_MinuteAgo;
				return string.Format(Resources.TimeSpan_Format_MinutesAgo, timespan.Minutes);
			}
			if (timespan <= TimeSpan.FromHours(24))
			{
				if (timespan.Hours <= 1)
					return Resources.TimeSpan_HourAgo;
				return string.Format(Resources.TimeSpan_Format_HoursAgo, timespan.Hours);
			}
			if (timespan <= TimeSpan.FromDays(30))
			{
				if (timespan.Days <= 1)
					return Resources.TimeSpan_DayAgo;
				return string.Format(Resources.TimeSpan_Format_DaysAgo, timespan.Days);
			}
			if (timespan <= TimeSpan.FromDays(365))
			{
				// Months are counted as whole 30-day blocks. For example, 75 days gives 75/30 = 2,
				// so the text reads "2 months ago", while any span of 31 to 59 days gives 1 and
				// the single-month text.
				if (timespan.Days/30 <= 1)
					return Resources.TimeSpan_MonthAgo;
				return string.Format(Resources.TimeSpan_Format_MonthsAgo, timespan.Days/30);
			}
			// Years are counted as whole 365-day blocks. For example, 400 days gives 1 and the
			// single-year text, while 800 days gives 2.
			if (timespan.Days/365 <= 1)
				return Resources.TimeSpan_YearAgo;
			return string.Format(Resources.TimeSpan_Format_YearsAgo, timespan.Days/365);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
