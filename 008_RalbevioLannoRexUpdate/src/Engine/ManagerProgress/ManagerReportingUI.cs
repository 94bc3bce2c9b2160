using System;
using System.Globalization;
using System.IO;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine.ManagerProgress
{
	/// <summary>
	/// The update UI when LannoRex Manager started the update: there is no window; the progress goes
	/// to a file that the Manager reads, named after its execution id (".progress") in the folder of the
	/// update log, one tab-separated line per report: the kind (Open, Progress, Finish), then the
	/// values. Nobody can answer a question, so prompts answer Yes.
	/// </summary>
	public class ManagerReportingUI : IUpdateUI
	{
		private string mProgressFileName;

		public event EventHandler Closed;

		public event EventHandler RequestCancel;

		public event EventHandler RequestPause;

		public event EventHandler RequestResume;

		public void Initialize(string executionId, string logFileName)
		{
			mProgressFileName = Path.Combine(Path.GetDirectoryName(logFileName), executionId + ".progress");
		}

		public void Open(UpdateUIContext context)
		{
			write("Open", context.ChainedUpdateIndex, context.ChainedUpdateCount);
		}

		public void Update(UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum)
		{
			write("Progress", uiState, updateState, progressValue, progressMaximum, description);
		}

		public void Finish(UpdateResult result, string description, Exception updateError)
		{
			write("Finish", result, description, (updateError == null) ? null : updateError.Message);
		}

		public YesNoResponse ShowYesNoPrompt(string message)
		{
			return YesNoResponse.Yes;
		}

		public void Close()
		{
			EventHandler handler = Closed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void write(params object[] values)
		{
			string[] texts = Array.ConvertAll(values, value => Convert.ToString(value, CultureInfo.InvariantCulture).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '));
			File.AppendAllText(mProgressFileName, string.Join("\t", texts) + Environment.NewLine);
		}
	}
}
