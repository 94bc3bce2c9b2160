using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Ralbevio.LannoRex.Update.Engine.Conditionals;
using Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Applies an extracted update package: reads its update.xml (the main action list, the secondary
	/// action lists that actions may run, and the shared properties handed over by the controller),
	/// then prepares and executes the main list's actions and cleans up after them. When an action fails
	/// or the update is cancelled, what ran is rolled back in reverse order. Everything is written to a
	/// log file in sections.
	/// </summary>
	/// <remarks>
	/// Progress runs from 0 to 10000: preparing the actions takes the first 12%, executing them the
	/// next 80% and cleaning up the rest, each action an equal share of its phase. A condition on an
	/// action is evaluated just before the action executes, so it sees the shared properties that earlier
	/// actions set; when it is false the action does not execute.
	/// </remarks>
	public sealed class UpdateEngine : IDisposable
	{
		private const int ProgressMaximum = 10000;

		private readonly EngineLog mLog;
		private readonly object mLock = new object();
		private readonly Hashtable mSharedProperties = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private readonly List<ActionEntry> mActions = new List<ActionEntry>();
		private readonly Dictionary<string, List<ActionEntry>> mSecondaryActionLists = new Dictionary<string, List<ActionEntry>>(StringComparer.OrdinalIgnoreCase);
		private readonly List<ThreadStart> mPostUpdateTasks = new List<ThreadStart>();
		private WindowsIdentity mTargetApplicationIdentity;
		private Guid mReadApplicationId;
		private Version mReadUpdateVersion;
		private bool mPaused;
		private bool mCanceled;
		private bool mExecuted;
		private bool mCompleted;
		private bool mFailed;
		private bool mLoggedFailure;
		private UpdateState mState;
		private int mSliceStart;
		private int mSliceSpan;
		private int mLastProgressValue;
		private string mLastDescription;

		public UpdateEngine(ApplicationSettings settings)
		{
			string directory = (settings ?? ApplicationSettings.Default).LogDirectory;
			Directory.CreateDirectory(directory);
			mLog = new EngineLog(Path.Combine(directory, string.Format(CultureInfo.InvariantCulture,
				"Update.{0:yyyyMMdd-HHmmss}.{1:N}.log", DateTime.Now, Guid.NewGuid())));
		}

		public event EventHandler<UpdateEngineProgressEventArgs> ProgressChanged;

		public event EventHandler<YesNoRequestEventArgs> YesNoRequest;

		/// <summary>
		/// The folder of the application being updated.
		/// </summary>
		public string ApplicationPath { get; set; }

		/// <summary>
		/// The folder the package was extracted to; update.xml is read from it.
		/// </summary>
		public string UpdatePackageLocation { get; set; }

		/// <summary>
		/// The execution id given by LannoRex Manager when it started the update, else null.
		/// </summary>
		public string ManagerExecutionId { get; set; }

		public string LogFileName
		{
			get { return mLog.FileName; }
		}

		public Guid ReadApplicationId
		{
			get { return mReadApplicationId; }
		}

		public Version ReadUpdateVersion
		{
			get { return mReadUpdateVersion; }
		}

		public WindowsIdentity TargetApplicationIdentity
		{
			get { return mTargetApplicationIdentity; }
		}

		/// <summary>
		/// SUCCESS, CANCEL or FAIL once the update has ended; empty before.
		/// </summary>
		public string ResultText
		{
			get { return mFailed ? "FAIL" : IsCanceled ? "CANCEL" : mCompleted ? "SUCCESS" : string.Empty; }
		}

		/// <summary>
		/// True when the engine has written the failure of the update to the log itself.
		/// </summary>
		public bool LoggedFailure
		{
			get { return mLoggedFailure; }
		}

		/// <summary>
		/// True once a cancel has been asked for before the actions finished executing.
		/// </summary>
		public bool IsCanceled
		{
			get { lock (mLock) return mCanceled; }
		}

		/// <summary>
		/// True when an action asked that the application not be restarted after the update.
		/// </summary>
		public bool SuppressRestart { get; internal set; }

		/// <summary>
		/// While true, the update stops before the next action (or at the next progress report of the
		/// running action) until it is set back to false or the update is cancelled.
		/// </summary>
		public bool Paused
		{
			get
			{
				lock (mLock) return mPaused;
			}
			set
			{
				lock (mLock)
				{
					mPaused = value;
					Monitor.PulseAll(mLock);
				}
			}
		}

		public void SetTargetApplicationIdentity(WindowsIdentity identity)
		{
			mTargetApplicationIdentity = identity;
		}

		/// <summary>
		/// Asks the update to stop: it stops before the next action and rolls back what ran. Once the
		/// actions have all executed, the update can no longer be cancelled.
		/// </summary>
		public void CancelUpdate()
		{
			lock (mLock)
			{
				if (!mExecuted)
					mCanceled = true;
				Monitor.PulseAll(mLock);
			}
		}

		/// <summary>
		/// Reads update.xml from <see cref="UpdatePackageLocation"/> after checking that its SHA-1 is
		/// updateXmlHash (no check when null), and the shared properties from sharedPropertyFileName
		/// (none when null): <c>&lt;SharedProperties packageHash="base64 SHA-1 of the package"&gt;&lt;Property
		/// name="..."&gt;value&lt;/Property&gt;...</c>, refused when packageHash is given and differs.
		/// </summary>
		public void ReadConfig(byte[] updateXmlHash, byte[] packageHash, string sharedPropertyFileName)
		{
			byte[] data = File.ReadAllBytes(Path.Combine(UpdatePackageLocation, "update.xml"));
			using (SHA1 sha1 = SHA1.Create())
			{
				if (updateXmlHash != null && !sha1.ComputeHash(data).SequenceEqual(updateXmlHash))
					throw new InvalidOperationException("The update configuration (update.xml) does not match the update package.");
			}

			XElement root;
			using (MemoryStream stream = new MemoryStream(data))
			{
				root = XElement.Load(stream);
			}
			string id = (string)root.Attribute("applicationID");
			string version = (string)root.Attribute("version");
			mReadApplicationId = string.IsNullOrEmpty(id) ? Guid.Empty : new Guid(id);
			mReadUpdateVersion = string.IsNullOrEmpty(version) ? null : new Version(version);

			using (CreateLogSection("Actions", true))
			{
				ActionSerializer serializer = new ActionSerializer(null);
				mActions.AddRange(readActionList(serializer, root.Element("Actions")));
				XElement secondary = root.Element("SecondaryActionLists");
				if (secondary != null)
				{
					foreach (XElement list in secondary.Elements("ActionList"))
					{
						using (CreateLogSection(string.Format(CultureInfo.InvariantCulture, "Action list \"{0}\":", (string)list.Attribute("name")), false))
							mSecondaryActionLists[(string)list.Attribute("name") ?? string.Empty] = readActionList(serializer, list);
					}
				}
			}

			if (sharedPropertyFileName != null)
			{
				XElement properties = XElement.Load(sharedPropertyFileName);
				if (packageHash != null && (string)properties.Attribute("packageHash") != Convert.ToBase64String(packageHash))
					throw new InvalidOperationException("The shared property file does not belong to this update package.");

				using (CreateLogSection("Initial shared properties", true))
				{
					foreach (XElement property in properties.Elements("Property"))
					{
						mSharedProperties[(string)property.Attribute("name")] = property.Value;
						WriteToLog("{0} = {1}", (string)property.Attribute("name"), property.Value);
					}
				}
			}
		}

		private List<ActionEntry> readActionList(ActionSerializer serializer, XElement list)
		{
			List<ActionEntry> entries = new List<ActionEntry>();
			if (list == null)
				return entries;

			foreach (XElement element in list.Elements("Action"))
			{
				ActionSerializationInfo info;
				ActionEntry entry = new ActionEntry();
				entry.Action = serializer.Deserialize(element.CreateReader(), out info);
				entry.Name = string.IsNullOrEmpty(info.Description) ? entry.Action.GetType().Name : info.Description;
				if (info.UseCondition)
				{
					entry.ConditionText = info.Condition;
					entry.Condition = ExpressionBuilder.Build(new ParsingContext(), new Tokenizer(info.Condition));
				}
				WriteToLog(entry.Condition == null ? "{0}" : "{0} (if {1})", entry.Action.GetType().FullName, entry.ConditionText);
				entries.Add(entry);
			}
			return entries;
		}

		public IEnumerable<UpdateAction> GetAllActions()
		{
			return mActions.Concat(mSecondaryActionLists.Values.SelectMany(list => list)).Select(entry => entry.Action);
		}

		/// <summary>
		/// Runs the main action list. When an action fails, what ran is rolled back and the error is
		/// thrown again; when the update is cancelled, what ran is rolled back and the method returns
		/// with <see cref="IsCanceled"/> set.
		/// </summary>
		public void PerformUpdate()
		{
			ActionListRun run = new ActionListRun(mActions);
			using (CreateLogSection("Update", true))
			{
				try
				{
					prepareAndExecute(run, 0, ProgressMaximum * 92 / 100);
				}
				catch (Exception ex)
				{
					if (ex is UpdateCanceledException)
					{
						WriteToLog("The update was cancelled.");
					}
					else
					{
						WriteToLog("ERROR: {0}", ex);
						mFailed = true;
					}

					rollback(run);
					if (!mFailed)
					{
						WriteToLog("CANCEL");
						return;
					}

					WriteToLog("FAIL");
					mLoggedFailure = true;
					throw;
				}

				lock (mLock)
				{
					mExecuted = true;
					mCanceled = false;
				}
				cleanup(run, ProgressMaximum * 92 / 100, ProgressMaximum * 8 / 100);
				mCompleted = true;
				reportProgress(ProgressMaximum, "The update is complete.");
				WriteToLog("SUCCESS");
			}
		}

		/// <summary>
		/// Runs what actions left for after the update window has closed (such as restarting Windows),
		/// when the update succeeded.
		/// </summary>
		public void PerformPostUpdateTasks()
		{
			if (!mCompleted)
				return;

			foreach (ThreadStart task in mPostUpdateTasks)
			{
				try
				{
					task();
				}
				catch (Exception ex)
				{
					WriteToLog("ERROR: A task after the update failed: {0}", ex);
				}
			}
		}

		/// <summary>
		/// Starts a section of the log: the title, then everything written until the section is disposed,
		/// indented. A major section stands out with its title between "==".
		/// </summary>
		public IDisposable CreateLogSection(string title, bool major)
		{
			mLog.WriteLine(major ? "== " + title + " ==" : title);
			mLog.Indent();
			return new LogSection(mLog);
		}

		/// <summary>
		/// Writes a line to the log; with no args the text is written as it is, else it is a format.
		/// </summary>
		public void WriteToLog(string format, params object[] args)
		{
			mLog.WriteLine((args == null || args.Length == 0) ? format : string.Format(CultureInfo.InvariantCulture, format, args));
		}

		public void CloseLog()
		{
			mLog.Close();
		}

		public void Dispose()
		{
			CloseLog();
		}

		/// <summary>
		/// Action list names: letters, digits, spaces, '_', '-' and '.'; not empty.
		/// </summary>
		public static bool IsActionListNameValid(string name)
		{
			return !string.IsNullOrEmpty(name) && name.All(isActionListNameChar);
		}

		/// <summary>
		/// The name without the characters an action list name cannot have.
		/// </summary>
		public static string MakeActionListNameValid(string name)
		{
			return new string((name ?? string.Empty).Where(isActionListNameChar).ToArray());
		}

		private static bool isActionListNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.';
		}

		/// <summary>
		/// The engine running the actions of a context, for actions that need it.
		/// </summary>
		internal static UpdateEngine FromContext(UpdateContext context)
		{
			UpdateEngine engine = context.Engine as UpdateEngine;
			if (engine == null)
				throw new InvalidOperationException("This action can only run in the update engine.");
			return engine;
		}

		/// <summary>
		/// Asks the user a yes/no question; null when nobody answered.
		/// </summary>
		internal bool? RequestYesNo(string message)
		{
			YesNoRequestEventArgs e = new YesNoRequestEventArgs(message);
			EventHandler<YesNoRequestEventArgs> handler = YesNoRequest;
			if (handler != null)
				handler(this, e);
			return e.Response;
		}

		/// <summary>
		/// Leaves a task to <see cref="PerformPostUpdateTasks"/>.
		/// </summary>
		internal void AddPostUpdateTask(ThreadStart task)
		{
			mPostUpdateTasks.Add(task);
		}

		/// <summary>
		/// Prepares and executes a secondary action list inside the running action; on failure what ran
		/// of the list is rolled back before the error is thrown again. The run is rolled back with
		/// <see cref="RollbackActionList"/> and cleaned up with <see cref="CleanupActionList"/>.
		/// </summary>
		internal ActionListRun RunActionList(string name)
		{
			List<ActionEntry> list;
			if (name == null || !mSecondaryActionLists.TryGetValue(name, out list))
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The update has no action list named \"{0}\".", name));

			ActionListRun run = new ActionListRun(list);
			using (CreateLogSection(string.Format(CultureInfo.InvariantCulture, "Action list \"{0}\"", name), false))
			{
				try
				{
					prepareAndExecute(run, mSliceStart, mSliceSpan);
				}
				catch
				{
					rollback(run);
					throw;
				}
			}
			return run;
		}

		internal void RollbackActionList(ActionListRun run)
		{
			rollback(run);
		}

		internal void CleanupActionList(ActionListRun run)
		{
			cleanup(run, mSliceStart, mSliceSpan);
		}

		private void prepareAndExecute(ActionListRun run, int start, int span)
		{
			int count = Math.Max(run.Entries.Count, 1);
			int prepareSpan = span * 12 / 92;
			for (int i = 0; i < run.Entries.Count; i++)
			{
				checkPauseAndCancel();
				ActionEntry entry = run.Entries[i];
				runStep(entry, UpdateState.None, start + prepareSpan * i / count, prepareSpan / count, "Preparing", entry.Action.Prepare);
				run.Prepared.Add(entry);
			}

			for (int i = 0; i < run.Entries.Count; i++)
			{
				checkPauseAndCancel();
				ActionEntry entry = run.Entries[i];
				if (entry.Condition != null && !entry.Condition.Evaluate(new EvaluationContext(mSharedProperties)).IsTrue)
				{
					WriteToLog("Skipped {0}: the condition {1} is false.", entry.Name, entry.ConditionText);
					continue;
				}
				runStep(entry, UpdateState.ExecutingCritical, start + prepareSpan + (span - prepareSpan) * i / count, (span - prepareSpan) / count, "Executing", entry.Action.Execute);
				run.Executed.Add(entry);
			}
		}

		private void cleanup(ActionListRun run, int start, int span)
		{
			int count = Math.Max(run.Prepared.Count, 1);
			for (int i = 0; i < run.Prepared.Count; i++)
			{
				ActionEntry entry = run.Prepared[i];
				try
				{
					runStep(entry, UpdateState.ExecutingNonCritical, start + span * i / count, span / count, "Cleaning up", entry.Action.Cleanup);
				}
				catch (Exception ex)
				{
					WriteToLog("ERROR: Cleaning up after {0} failed: {1}", entry.Name, ex);
				}
			}
		}

		private void rollback(ActionListRun run)
		{
			using (CreateLogSection("Rollback", false))
			{
				for (int i = run.Executed.Count - 1; i >= 0; i--)
					rollbackStep(run.Executed[i], UpdateState.ExecutingRollback, "Rolling back", run.Executed[i].Action.RollbackExecute);
				for (int i = run.Prepared.Count - 1; i >= 0; i--)
					rollbackStep(run.Prepared[i], UpdateState.PreparingRollback, "Rolling back the preparation of", run.Prepared[i].Action.RollbackPrepare);
			}
			run.Executed.Clear();
			run.Prepared.Clear();
		}

		private void rollbackStep(ActionEntry entry, UpdateState state, string verb, Action<UpdateContext> step)
		{
			try
			{
				runStep(entry, state, mLastProgressValue, 0, verb, step);
			}
			catch (Exception ex)
			{
				WriteToLog("ERROR: Rolling back {0} failed: {1}", entry.Name, ex);
			}
		}

		/// <summary>
		/// Runs one step of an action with its progress mapped into [start, start + span].
		/// </summary>
		private void runStep(ActionEntry entry, UpdateState state, int start, int span, string verb, Action<UpdateContext> step)
		{
			UpdateState oldState = mState;
			int oldStart = mSliceStart;
			int oldSpan = mSliceSpan;
			mState = state;
			mSliceStart = start;
			mSliceSpan = span;
			UpdateContext context = new UpdateContext(state, mLog, ApplicationPath, UpdatePackageLocation, mTargetApplicationIdentity, mSharedProperties);
			context.Engine = this;
			EventHandler<UpdateProgressChangedEventArgs> handler = action_ProgressChanged;
			entry.Action.ProgressChanged += handler;
			try
			{
				using (CreateLogSection(verb + " " + entry.Name, false))
				{
					reportProgress(start, verb + ": " + entry.Name);
					step(context);
				}
			}
			finally
			{
				entry.Action.ProgressChanged -= handler;
				mState = oldState;
				mSliceStart = oldStart;
				mSliceSpan = oldSpan;
			}
		}

		private void action_ProgressChanged(object sender, UpdateProgressChangedEventArgs e)
		{
			long part = (e.MaximumValue > 0) ? (long)mSliceSpan * Math.Min(Math.Max(e.ProgressValue, 0), e.MaximumValue) / e.MaximumValue : 0;
			reportProgress(mSliceStart + (int)part, e.Description ?? mLastDescription);
			if (mState == UpdateState.None || mState == UpdateState.ExecutingCritical)
				waitWhilePaused();
		}

		private void reportProgress(int value, string description)
		{
			mLastProgressValue = value;
			mLastDescription = description;
			raiseProgress(PauseState.NoPause);
		}

		private void raiseProgress(PauseState pauseState)
		{
			EventHandler<UpdateEngineProgressEventArgs> handler = ProgressChanged;
			if (handler != null)
				handler(this, new UpdateEngineProgressEventArgs(mLastProgressValue, ProgressMaximum, mLastDescription, pauseState, mState));
		}

		private void checkPauseAndCancel()
		{
			waitWhilePaused();
			if (IsCanceled)
				throw new UpdateCanceledException();
		}

		private void waitWhilePaused()
		{
			lock (mLock)
			{
				if (!mPaused || mCanceled)
					return;
			}

			WriteToLog("Paused.");
			raiseProgress(PauseState.Paused);
			lock (mLock)
			{
				while (mPaused && !mCanceled)
					Monitor.Wait(mLock);
			}
			WriteToLog("Resumed.");
			raiseProgress(PauseState.Running);
		}

		internal sealed class ActionEntry
		{
			public UpdateAction Action;
			public string Name;
			public Expression Condition;
			public string ConditionText;
		}

		/// <summary>
		/// One run of an action list: which of its actions were prepared and which executed.
		/// </summary>
		internal sealed class ActionListRun
		{
			public readonly List<ActionEntry> Entries;
			public readonly List<ActionEntry> Prepared = new List<ActionEntry>();
			public readonly List<ActionEntry> Executed = new List<ActionEntry>();

			public ActionListRun(List<ActionEntry> entries)
			{
				Entries = entries;
			}
		}

		private sealed class UpdateCanceledException : Exception
		{
		}

		/// <summary>
		/// The log file: one line per entry, with the time and the indentation of its section.
		/// </summary>
		private sealed class EngineLog : IUpdateLog
		{
			private readonly string mFileName;
			private StreamWriter mWriter;
			private int mIndentLevel;

			public EngineLog(string fileName)
			{
				mFileName = fileName;
				mWriter = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete), Encoding.UTF8);
				mWriter.AutoFlush = true;
			}

			public string FileName
			{
				get { return mFileName; }
			}

			public void Indent()
			{
				lock (this) mIndentLevel++;
			}

			public void Unindent()
			{
				lock (this) mIndentLevel = Math.Max(mIndentLevel - 1, 0);
			}

			public void WriteLine(string message)
			{
				lock (this)
				{
					if (mWriter == null)
						return;
					foreach (string line in (message ?? string.Empty).Split('\n'))
						mWriter.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, new string(' ', mIndentLevel * 2), line.TrimEnd('\r'));
				}
			}

			public void Close()
			{
				lock (this)
				{
					if (mWriter != null)
						mWriter.Dispose();
					mWriter = null;
				}
			}
		}

		private sealed class LogSection : IDisposable
		{
			private IUpdateLog mLog;

			public LogSection(IUpdateLog log)
			{
				mLog = log;
			}

			public void Dispose()
			{
				if (mLog != null)
					mLog.Unindent();
				mLog = null;
			}
		}
	}
}
