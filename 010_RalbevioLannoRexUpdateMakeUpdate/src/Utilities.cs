/*
 * Holds shared UI helpers for the update-making tool: a lazily loaded user-preferences instance
 * and a main-form reference kept in static fields, plus stateless helpers. The message-box helpers
 * take right-to-left layout from the owner control or the UI culture, and the text helpers turn
 * byte counts, elapsed times and action load errors into localized resource strings.
 */
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal static class Utilities
	{
		// static properties ////////////////////////////////////////////////////

		private static UserPreferences mUserPreferences;
		/// <summary>
		/// Loads preferences on first access and caches them; if loading throws
		/// InvalidCastException the field stays null, so callers must handle null and each later
		/// access retries the load.
		/// </summary>
		internal static UserPreferences UserPreferences
		{
			get
			{
				if (mUserPreferences == null)
				{
					try
					{
						mUserPreferences = UserPreferences.GetUserPreferences();
					}
					catch (InvalidCastException)
					{
						// Do nothing; if the user preferences were changed, are no longer
						// compatible with the assembly, and can't be edited, we won't be able
						// to get the instance.
					}
				}
				return mUserPreferences;
			}
		}

		private static MainForm mMainForm;
		/// <summary>
		/// Plain static holder with no load logic; it stays null until some code assigns it.
		/// </summary>
		internal static MainForm MainForm
		{
			get
			{
				return mMainForm;
			}
			set
			{
				mMainForm = value;
			}
		}

		// static methods ///////////////////////////////////////////////////////

		internal static void ResizeListViewColumns(ListView lv)
		{
			for (int index = 0; index < lv.Columns.Count; index++)
			{
				// A width of -2 tells WinForms to size the column to its header text.
				lv.Columns[index].Width = -2;
			}
		}

		/// <summary>
		/// Adds right-aligned, right-to-left reading flags only when the owner is laid out right to
		/// left; otherwise the caller's options come back unchanged.
		/// </summary>
		internal static MessageBoxOptions MsgBoxOptions(IWin32Window owner, MessageBoxOptions options = 0)
		{
			if (IsRightToLeft(owner))
			{
				options |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
			}

			return options;
		}

		internal static bool IsRightToLeft(IWin32Window owner)
		{
			// A Control owner decides by its RightToLeft value; any other owner, including null,
			// falls back to the current UI culture.
			Control c = owner as Control;
			if (c != null)
			{
				return c.RightToLeft == RightToLeft.Yes;
			}
			else
			{
				return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
			}
		}

		internal static string GetReplacementErrorText(UpdateProject project, ActionLoadErrorInfo errorInfo)
		{
			// All the task action types could not be replaced

			StringBuilder message = new StringBuilder();

			message.AppendLine(Properties.Resources.ActionReplacementError_Header);

			// Adds one line per action builder, across every action list in order, for which the
			// error info returns text; builders it returns null for are skipped.
			foreach (ProjectActionList list in project.ActionLists)
			{
				for (int index = 0; index < list.ActionBuilders.Count; index++)
				{
					string replacementText = errorInfo.GetErrorText(list, index);

					if (replacementText != null)
					{
						message.Append(replacementText);
						message.AppendLine();
					}
				}
			}

			return message.ToString();
		}

		internal static string GetFileSizeText(long size)
		{
			string sizeText;
			// Units step by powers of 1024 and the value is scaled as a float: 1536 becomes 1.5
			// under the KB format, while 1023 still shows as bytes.
			if (size < 1024)
			{
				sizeText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.FileSizeFormat_Bytes, size);
			}
			else if (size < 1048576)
			{
				sizeText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.FileSizeFormat_KB, size / (float)1024);
			}
			else if (size < 1073741824)
			{
				sizeText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.FileSizeFormat_MB, size / (float)1048576);
			}
			else
			{
				sizeText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.FileSizeFormat_GB, size / (float)1073741824);
			}

			return sizeText;
		}

		internal static string GetRelativeTimeString(DateTime? fromTimeNullable)
		{
			// Null yields the never text; otherwise the span goes into the largest fitting unit
			// and is rounded, with the singular resource when the count is 1 or less.
			if (!fromTimeNullable.HasValue)
			{
				return Properties.Resources.RelativeTime_Never;
			}

			DateTime fromTime = fromTimeNullable.Value;
			DateTime now = DateTime.Now;
			TimeSpan span = now - fromTime;

			if (span.TotalMinutes < 1)
			{
				// Rounding can reach the next unit's count, so 59.6 seconds shows as 60 seconds; a
				// future time gives a negative span and lands here as 1 second.
				int seconds = (int)Math.Round(span.TotalSeconds);

				if (seconds > 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Properties.Resources.RelativeTime_Seconds, seconds);
				}
				else
				{
					return Properties.Resources.RelativeTime_1Second;
				}
			}
			else if (span.TotalHours < 1)
			{
				int minutes = (int)Math.Round(span.TotalMinutes);

				if (minutes > 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Properties.Resources.RelativeTime_Minutes, minutes);
				}
				else
				{
					return Properties.Resources.RelativeTime_1Minute;
				}
			}
			else if (span.TotalDays < 1)
			{
				int hours = (int)Math.Round(span.TotalHours);

				if (hours > 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Properties.Resources.RelativeTime_Hours, hours);
				}
				else
				{
					return Properties.Resources.RelativeTime_1Hour;
				}
			}
			else if (span.TotalDays < 6.5)
			{
				int days = (int)Math.Round(span.TotalDays);

				if (days > 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Properties.Resources.RelativeTime_Days, days);
				}
				else
				{
					return Properties.Resources.RelativeTime_1Day;
				}
			}
			else if (fromTime.AddMonths(1) > now)
			{
				int weeks = (int)Math.Round(span.TotalDays / 7);

				if (weeks > 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Properties.Resources.RelativeTime_Weeks, weeks);
				}
				else
				{
					return Properties.Resources.RelativeTime_1Week;
				}
			}
			else if (fromTime.AddYears(1) > now)
			{
				// Always 1 month... avg days in month... http://en.wikipedia.org/wiki/Month
				int months = (int)Math.Round(span.TotalDays / 30.41666666666666666666666666667);

				// Months are the calendar-month difference, adding 12 when the year changed: from
				// November to the following February gives (2 + 12) - 11 = 3.
				if (now.Year > fromTime.Year)
				{
					months = (now.Month + 12) - fromTime.Month;
				}
				else
				{
					months = now.Month - fromTime.Month;
				}


				if (months > 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Properties.Resources.RelativeTime_Months, months);
				}
				else
				{
					return Properties.Resources.RelativeTime_1Month;
				}
			}
			else
			{
				// Approximately use days per year - http://en.wikipedia.org/wiki/Year
				int years = (int)Math.Round(span.Ticks / 315569259936000.0);
				if (years > 1)
				{
					return string.Format(CultureInfo.CurrentCulture, Properties.Resources.RelativeTime_Years, years);
				}
				else
				{
					return Properties.Resources.RelativeTime_1Year;
				}
			}
		}
	}
}
