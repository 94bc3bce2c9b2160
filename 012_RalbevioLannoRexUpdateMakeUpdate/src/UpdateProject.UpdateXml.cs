/*
 * Builds the update.xml manifest and places the files an update needs in the build folder.
 * createUpdateXml first rejects recursive action-list calls and generates a UAC launcher if the
 * project has none. It then writes the header and copies files, and for the KJUpdate type it
 * serializes every in-use action list into the XML. For KJUpdate, copyActionListFiles copies the
 * engine, launcher, UI and action assemblies, and when dynamic actions exist prepareDynamicActions
 * compiles them in a separate AppDomain. That compile yields XML fragments keyed by ActionBuilder,
 * which writeUpdateActions writes verbatim in place of serializing those builders. Progress is
 * reported as slices of a caller-given start and amount, with checkAsyncCanceled called between
 * steps.
 */
using System;
using System.Configuration.Assemblies;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Csla;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal sealed partial class UpdateProject : BusinessBase<UpdateProject>, IActionProject, IDisposable
	{
		/// <summary>
		/// Progress runs from progressStart to progressStart + progressAmount: the first 2% covers
		/// the launcher and header, 80% goes to copying and the last 18% to writing actions. For
		/// example, with start 0 and amount 100, copying reports from 2 to 82 and action writing
		/// from 82 to 100.
		/// </summary>
		private void createUpdateXml(BuildLogger logger, Version updateVersion, string buildPath, ResolveEventHandler resolveHandler, bool skipTrialMessage, int progressStart, int progressAmount)
		{
			checkAsyncCanceled();

			// The recursion check runs before anything is written, so a project whose lists call
			// each other unconditionally fails before the build folder is touched.
			checkForRecursiveActionListCalls(logger);

			checkAsyncCanceled();

			logger.ExtraIndentLevel++;

			checkAsyncCanceled();

			// Create the UAC Launcher
			if (!HasUacLauncher)
			{
				// With no launcher data but a project that expects a custom launcher, there is
				// nothing to generate one from, so the build stops here.
				if (HasCustomUacLauncher)
					throw new InvalidOperationException(Resources.Build_MissingCustomUacLauncher);

				logger.WriteLine(Resources.Build_CreatingUacLauncher);
				OnAsyncProgressChanged(progressStart, Resources.Build_CreatingUacLauncher);
				byte[] consoleData, windowsData;
				// CompileLaunchers produces both a console and a windows launcher; only the
				// console bytes are stored, and copyActionListFiles later writes them out under
				// UacLauncherFileName.
				UacLauncherCreator.CompileLaunchers(this.PublicKey, null, out consoleData, out windowsData);
				setUacLauncherData(consoleData, false);
			}

			checkAsyncCanceled();

			// The XmlTextWriter owns the FileStream, so disposing the writer at the end of the
			// using block also closes the file.
			using (XmlTextWriter writer = new XmlTextWriter(new FileStream(Path.Combine(buildPath, "update.xml"), FileMode.OpenOrCreate), Encoding.UTF8))
			{
				writer.Formatting = Formatting.Indented;

				// writeUpdateHeader leaves the root UpdateEngine element open; WriteFullEndElement
				// further down closes it after Target and any action elements.
				writeUpdateHeader(updateVersion, writer);

				checkAsyncCanceled();

				logger.WriteLine(Resources.Build_Xml_CopyingUpdater);
				OnAsyncProgressChanged(progressStart + (progressAmount * 2 / 100), Resources.Build_Xml_CopyingUpdater);

				// copyPercent gives 80% of this method's progress range to the copy step.
				int copyPercent = 80;
				Dictionary<ActionBuilder, string> builderXmlFragments = new Dictionary<ActionBuilder, string>();
				if (this.mUpdateType != UpdateType.KJUpdate)
				{
					copyNonActionListFiles(logger, buildPath, progressStart + (progressAmount * 2 / 100), progressAmount * copyPercent / 100);
					builderXmlFragments = null;
				}
				else
				{
					// copyActionListFiles returns null when no dynamic actions exist;
					// writeUpdateActions then falls back to DefaultBuilderXmlFragmentsTable.
					builderXmlFragments = copyActionListFiles(logger, buildPath, resolveHandler, progressStart + (progressAmount * 2 / 100), progressAmount * copyPercent / 100);
				}

				checkAsyncCanceled();

				OnAsyncProgressChanged(progressStart + (82 * progressAmount / 100));

				// An empty Target element is written for every update type, before any action
				// elements.
				writer.WriteStartElement("Target");
				writer.WriteEndElement();

				if (this.mUpdateType == UpdateType.KJUpdate)
				{
					writeUpdateActions(logger, buildPath, writer, builderXmlFragments, progressStart + (82 * progressAmount / 100), 18 * progressAmount / 100);
				}

				checkAsyncCanceled();

				// Closes the UpdateEngine root opened in writeUpdateHeader.
				writer.WriteFullEndElement();

				writer.WriteEndDocument();
			}

			logger.ExtraIndentLevel--;
		}

		#region Validation Checks

		/// <summary>
		/// Walks the action-list calls depth-first, starting from the first list, using an explicit
		/// stack of ActionListCallState entries. Each entry holds a list, the next ActionIndex to
		/// read and a VisibleIndex count of non-skipped actions. The walk runs twice. The first
		/// pass ignores RunActionListAction calls guarded by a non-empty condition and throws on
		/// the first unconditional cycle. The second pass also follows conditional calls, logs a
		/// warning for each cycle found, and does not descend into the repeated list.
		/// </summary>
		private void checkForRecursiveActionListCalls(BuildLogger logger)
		{
			// Names compare case-insensitively, so the lookup for RunActionListAction.ListName
			// ignores case; Add throws if two lists share a name.
			var listsByName = new Dictionary<string, ProjectActionList>(StringComparer.OrdinalIgnoreCase);
			foreach (var list in this.mActionListSet)
				listsByName.Add(list.Name, list);

			foreach (var produceErrors in new bool[] { false, true })
			{
				Stack<ActionListCallState> callStack = new Stack<ActionListCallState>();

				// The walk starts at mActionListSet[0]; lists never reached from it, directly or
				// through other lists, are not visited.
				callStack.Push(new ActionListCallState(this.mActionListSet[0]));

				while (callStack.Count > 0)
				{
					var state = callStack.Peek();
					var list = callStack.Peek().List;
					// Once a list's actions are exhausted it is popped, so the walk resumes at the
					// caller's saved ActionIndex.
					if (state.ActionIndex >= list.ActionBuilders.Count)
					{
						callStack.Pop();
						continue;
					}

					// Reads actions until a call to another list is pushed; break then leaves the
					// do-loop so the new top of the stack is processed next, while
					// state.ActionIndex keeps the resume point.
					do
					{
						var ab = list.ActionBuilders[state.ActionIndex++];
						if (list.ActionBuilders.IsBuilderSkipped(ab))
							continue;

						// VisibleIndex counts every non-skipped action, calls or not, so it
						// matches the action number a user sees in the list and is shown in the
						// messages.
						state.VisibleIndex++;

						var runListAction = ab.Action as RunActionListAction;
						if (runListAction == null)
							continue;

						// On the first pass a conditional call might never run, so it is not
						// treated as a cycle. For example, a list with a conditional call to
						// itself passes the first pass and only gets a warning on the second.
						if (produceErrors == false && list.ActionBuilders.UseCondition(ab) && !String.IsNullOrEmpty(list.ActionBuilders.Condition(ab)))
							continue;

						ProjectActionList nextList = listsByName[runListAction.ListName];
						bool callIsRecursive = false;
						// A call is recursive when the target list is anywhere on the stack,
						// including the current list calling itself.
						foreach (var item in callStack)
						{
							if (item.List != nextList)
								continue;

							StringBuilder errorString;
							if (produceErrors)
							{
								errorString = null;

								logger.WriteLine(String.Format(CultureInfo.CurrentCulture, Resources.Project_BuilderLog_WarningFormat, Resources.Project_RecursiveWarning_Header));
							}
							else
							{
								errorString = new StringBuilder();
								errorString.Append(Resources.Project_RecursiveError_Header);
							}

							// Stack.ToArray returns the top first, so iterating from the end
							// prints the chain outermost first. For example, with A calling B and
							// B calling A, the stack array is [B, A]: A is printed at indent 0, B
							// at indent 1, then A again at indent 2 with no action number.
							var stack = callStack.ToArray();
							for (int stackIndex = stack.Length - 1; stackIndex >= 0; stackIndex--)
							{
								var priorState = stack[stackIndex];
								var priorList = priorState.List;

								// The bottom of the stack gets no indent, and each deeper call
								// gets one more space.
								int indentLevel = stack.Length - stackIndex - 1;
								if (produceErrors)
								{
									string indentString;
									if (indentLevel > 0)
										indentString = new string(' ', indentLevel);
									else
										indentString = String.Empty;

									logger.WriteLine(indentString + String.Format(CultureInfo.CurrentCulture, Resources.Project_RecursiveError_CallWithActionFormat, getActionListHeaderDisplayText(priorList), priorState.VisibleIndex));
								}
								else
								{
									errorString.AppendLine();
									if (indentLevel > 0)
										errorString.Append(' ', indentLevel);
									errorString.AppendFormat(CultureInfo.CurrentCulture, Resources.Project_RecursiveError_CallWithActionFormat, getActionListHeaderDisplayText(priorList), priorState.VisibleIndex);
								}
							}

							string currentListIndentString;
							if (produceErrors)
							{
								if (stack.Length > 0)
									currentListIndentString = new string(' ', stack.Length);
								else
									currentListIndentString = String.Empty;

								logger.WriteLine(currentListIndentString + String.Format(CultureInfo.CurrentCulture, Resources.Project_RecursiveError_CallWithoutActionFormat, getActionListHeaderDisplayText(nextList)));
							}
							else
							{
								errorString.AppendLine();
								errorString.Append(logger.GetIndentHeader());
								if (stack.Length > 0)
									errorString.Append(' ', stack.Length);
								errorString.AppendFormat(CultureInfo.CurrentCulture, Resources.Project_RecursiveError_CallWithoutActionFormat, getActionListHeaderDisplayText(nextList));
							}

							if (produceErrors)
							{
								// On the warning pass the recursive call is not pushed, so the
								// walk continues with the next action instead of cycling.
								callIsRecursive = true;
								break;
							}
							else
							{
								// The first pass throws at the first unconditional cycle it meets,
								// so the warning pass never runs in that case.
								throw new InvalidOperationException(errorString.ToString());
							}
						}

						if (!callIsRecursive)
						{
							// A non-recursive target is pushed with fresh counters; the same list
							// can be walked again through a different call path.
							callStack.Push(new ActionListCallState(nextList));
							break;
						}
					} while (state.ActionIndex < list.ActionBuilders.Count);
				}
			}
		}

		#endregion

		#region XML File Creation

		/// <summary>
		/// The first list's actions go in an Actions element, and every other list goes in an
		/// ActionList element named after it, all wrapped in one SecondaryActionLists element.
		/// Elements open lazily on a list's first non-skipped builder, so lists with nothing to
		/// write produce no element. Lists that are not IsInUse are skipped entirely.
		/// </summary>
		private void writeUpdateActions(BuildLogger logger, string buildPath, XmlTextWriter writer, Dictionary<ActionBuilder, string> builderXmlFragments, int progressStart, int progressAmount)
		{
			checkAsyncCanceled();

			if (builderXmlFragments == null)
				builderXmlFragments = DefaultBuilderXmlFragmentsTable;

			logger.WriteLine(String.Format(CultureInfo.CurrentCulture, Resources.Build_Xml_PreparingActionsFormat, this.getActionBaseDirectory()));
			OnAsyncProgressChanged(progressStart, Resources.Build_Xml_PreparingActions);

			BuildContext buildContext = new BuildContext(buildPath, logger);

			logger.ExtraIndentLevel++;

			int actionCount = 0;

			// totalActionCount counts exactly the builders the loop below writes, so actionCount
			// reaches it on the last action; progress is computed only after at least one action,
			// so the divisor is nonzero there.
			int totalActionCount = 0;
			foreach (ProjectActionList list in this.mActionListSet)
			{
				if (!list.IsInUse)
					continue;

				foreach (ActionBuilder builder in list.ActionBuilders)
				{
					if (!list.ActionBuilders.IsBuilderSkipped(builder))
						totalActionCount++;
				}
			}
			bool wroteListStart = false;

			for (int listIndex = 0; listIndex < this.mActionListSet.Count; listIndex++)
			{
				ProjectActionList list = this.mActionListSet[listIndex];
				if (!list.IsInUse)
					continue;

				logger.WriteLine(String.Format(CultureInfo.CurrentCulture, Resources.Build_Xml_ActionList, getActionListHeaderDisplayText(list)));
				try
				{
					logger.ExtraIndentLevel++;

					bool wroteListElement = false;

					foreach (ActionBuilder builder in list.ActionBuilders)
					{
						checkAsyncCanceled();

						if (list.ActionBuilders.IsBuilderSkipped(builder))
							continue;

						string builderName = string.Format(CultureInfo.CurrentCulture, Resources.Build_Xml_Action, getBuilderDisplayText(builder));
						logger.WriteLine(builderName);
						try
						{
							logger.ExtraIndentLevel++;

							if (!wroteListElement)
							{
								if (listIndex == 0)
								{
									writer.WriteStartElement("Actions");
								}
								else
								{
									if (!wroteListStart)
									{
										writer.WriteStartElement("SecondaryActionLists");
										wroteListStart = true;
									}
									writer.WriteStartElement("ActionList");
									writer.WriteAttributeString("name", list.Name);
								}

								wroteListElement = true;
							}

							// First, check to see if the builder has a cached build
							string builderXml;
							// Builders with a fragment from the dynamic-action compile are written
							// as raw XML; all others are serialized from their Action object.
							if (builderXmlFragments.TryGetValue(builder, out builderXml))
							{
								writer.WriteRaw(builderXml);
							}
							else
							{
								// Call the PrepareForBuild method before the build
								builder.PrepareForBuild(buildContext);
								// IndentLevel is reset to 0 after PrepareForBuild and again after
								// cleanup, so indentation changed by builder code does not carry
								// over to the next builder.
								logger.IndentLevel = 0;

								try
								{
									// The condition is passed only when UseCondition is true;
									// otherwise the condition argument is null.
									ActionSerializationInfo info = new ActionSerializationInfo(
										null,
										list.ActionBuilders.UseCondition(builder),
										list.ActionBuilders.UseCondition(builder)
										? list.ActionBuilders.Condition(builder)
										: null);
									RawSerializer.Serialize(writer, builder.Action, "Action", info);
								}
								finally
								{
									// CleanupAfterBuild sits in finally so it always pairs with
									// PrepareForBuild, even when serialization throws.
									builder.CleanupAfterBuild(buildContext);
									logger.IndentLevel = 0;
								}
							}
						}
						finally
						{
							logger.ExtraIndentLevel--;
						}

						actionCount += 1;
						// For example, with progressAmount 18 and 6 actions, after the third
						// action progress is progressStart + 18*3/6 = progressStart + 9.
						OnAsyncProgressChanged(progressStart + (progressAmount * actionCount / totalActionCount));
					}

					if (wroteListElement)
						writer.WriteEndElement(); // </Actions> or </ActionList>
				}
				finally
				{
					logger.ExtraIndentLevel--;
				}

			}

			// SecondaryActionLists is closed once, after all lists, and only if some secondary
			// list opened it.
			if (wroteListStart)
				writer.WriteEndElement();

			logger.ExtraIndentLevel--;
		}

		/// <summary>
		/// Progress is split into mExtraFileNames.Count + 1 equal steps: one for the updater and
		/// one per extra file. For example, with amount 80 and 3 extra files, each step is 80/4 =
		/// 20.
		/// </summary>
		private void copyNonActionListFiles(BuildLogger logger, string buildPath, int progressStart, int progressAmount)
		{
			OnAsyncProgressChanged(progressStart);

			// Copy the primary updater file
			File.Copy(mCustomUpdaterFileName, Path.Combine(buildPath, Path.GetFileName(mCustomUpdaterFileName)));
			// The updater copy passes no overwrite flag, so it throws if the file already exists
			// in the build folder; extra files below are copied with overwrite.
			OnAsyncProgressChanged(progressStart + (progressAmount / (mExtraFileNames.Count + 1)));

			// Copy any extra files to the build directory
			if (this.mExtraFileNames.Count > 0)
			{
				checkAsyncCanceled();
				logger.WriteLine(Resources.Build_Xml_CopyingExtraFiles);
				logger.IndentLevel++;

				int fileNumber = 0;
				foreach (string file in this.mExtraFileNames)
				{
					checkAsyncCanceled();
					string extraFileCopy = string.Format(CultureInfo.CurrentCulture, Resources.Build_Xml_CopyingExtraFile, file);
					logger.WriteLine(extraFileCopy);
					// Files are placed by file name only, so two extra files with the same name
					// from different folders end as one file, the later copy winning.
					File.Copy(file, Path.Combine(buildPath, Path.GetFileName(file)), true);

					fileNumber += 1;
					OnAsyncProgressChanged(progressStart + (progressAmount * fileNumber / (mExtraFileNames.Count + 1)));
				}

				logger.IndentLevel--;
			}
		}

		/// <summary>
		///  Copies the engine assemblies, the UAC launcher, the custom update UI and the action assemblies, and builds any dynamic actions
		/// </summary>
		/// <returns>A table that maps an ActionBuilder to a serialized Xml fragment (for caching)</returns>
		private Dictionary<ActionBuilder, string> copyActionListFiles(BuildLogger logger, string buildPath, ResolveEventHandler resolveHandler, int progressStart, int progressAmount)
		{
			checkAsyncCanceled();

			OnAsyncProgressChanged(progressStart);

			// Progress slices within this method: 0–5% engine assemblies, 5–8% launcher and UI,
			// 8–10% resource assemblies, 10–15% action assemblies, and 15–100% dynamic action
			// compilation.
			copyEngineAssemblies(buildPath);

			checkAsyncCanceled();
			OnAsyncProgressChanged(progressStart + (progressAmount * 5 / 100));

			// mUacLauncherData holds either the project's launcher or the one generated in
			// createUpdateXml.
			File.WriteAllBytes(Path.Combine(buildPath, UacLauncherFileName), mUacLauncherData);

			// Custom UI data takes precedence over the reporting UI; both are written to
			// CustomUpdateUIFileName, matching the condition writeUpdateHeader uses for the
			// customUpdateUIFilename attribute.
			if (mCustomUIData != null && this.UseCustomUpdateUI)
			{
				File.WriteAllBytes(Path.Combine(buildPath, CustomUpdateUIFileName), mCustomUIData);

				logger.WriteLine(Resources.Build_CustomUIHeader);
				logger.Indent();
				foreach (string dependency in mCustomUIDependencies)
				{
					File.Copy(dependency, Path.Combine(buildPath, Path.GetFileName(dependency)));
					logger.WriteLine(string.Format(CultureInfo.CurrentUICulture, Resources.Build_CustomUIDependencyItem, dependency));
				}
				logger.Unindent();
			}
			else if (this.UseAspNetReportingUI)
			{
				logger.WriteLine(Resources.Build_AspNetReportingUIHeader);

				using (Stream manifestStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Ralbevio.LannoRex.Update.MakeUpdate.AspNetReportingUI.dll"))
				{
					using (Stream fileStream = File.OpenWrite(Path.Combine(buildPath, CustomUpdateUIFileName)))
					{
						// The embedded resource is copied one byte at a time up to the stream's
						// Length, and the written file is then passed to validateCustomUpdateUI
						// with the caller's resolve handler.
						for (int index = 0; index < manifestStream.Length; index++)
						{
							fileStream.WriteByte((byte)manifestStream.ReadByte());
						}
						fileStream.Close();
					}
				}

				validateCustomUpdateUI(Path.Combine(buildPath, CustomUpdateUIFileName), resolveHandler);
			}

			checkAsyncCanceled();
			OnAsyncProgressChanged(progressStart + (progressAmount * 8 / 100));

			copyEngineResourceAssemblies(buildPath, logger, progressStart + (progressAmount * 8 / 100), progressAmount * 2 / 100);

			checkAsyncCanceled();
			logger.WriteLine(Resources.Build_Xml_CopyingActionAssemblies);
			OnAsyncProgressChanged(progressStart + (progressAmount * 10 / 100), Resources.Build_Xml_CopyingActionAssemblies);

			// Keys are full assembly names compared case-insensitively. The assemblies of
			// UpdateAction and UpdateEngine are pre-marked so ensureAssemblyCopied skips them for
			// actions defined there.
			Dictionary<string, bool> copiedAssemblies = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
			copiedAssemblies.Add(typeof(UpdateAction).Assembly.FullName, true);
			copiedAssemblies.Add(typeof(UpdateEngine).Assembly.FullName, true);
			logger.Indent();

			bool hasDynamicActions = false;

			int totalActionCount = 0;
			foreach (ProjectActionList list in this.mActionListSet)
			{
				if (!list.IsInUse)
					continue;

				foreach (ActionBuilder builder in list.ActionBuilders)
				{
					if (!list.ActionBuilders.IsBuilderSkipped(builder))
						totalActionCount++;
				}
			}

			int actionCount = 0;

			foreach (ProjectActionList list in this.mActionListSet)
			{
				if (!list.IsInUse)
					continue;

				foreach (ActionBuilder builder in list.ActionBuilders)
				{
					checkAsyncCanceled();

					if (list.ActionBuilders.IsBuilderSkipped(builder))
						continue;

					Assembly builderAssembly = builder.Action.GetType().Assembly;
					ensureAssemblyCopied(logger, buildPath, copiedAssemblies, builderAssembly.GetName().FullName, builderAssembly.Location);
					// A single DynamicAction among the non-skipped builders is enough to trigger
					// the compile step below.
					hasDynamicActions |= (builder.Action is DynamicAction);

					actionCount++;
					OnAsyncProgressChanged(progressStart + (progressAmount * 10 / 100) + ((progressAmount * 5 / 100) * actionCount / totalActionCount));
				}
			}

			logger.Unindent();

			checkAsyncCanceled();

			if (hasDynamicActions)
			{
				return prepareDynamicActions(logger, buildPath, resolveHandler, copiedAssemblies, progressStart + (progressAmount * 15 / 100), progressAmount * 85 / 100);
			}
			else
			{
				// Null means no prebuilt fragments, and the caller falls back to the default
				// table.
				return null;
			}
		}
		#endregion

		#region Build Dynamic Actions

		/// <summary>
		/// Copies the dynamic action references and compiles the C# and VB.NET Actions.
		/// </summary>
		private Dictionary<ActionBuilder, string> prepareDynamicActions(BuildLogger logger, string buildPath, ResolveEventHandler resolveHandler, Dictionary<string, bool> copiedAssemblies, int progressStart, int progressAmount)
		{
			// Compilation needs a target framework, so this is checked before any reference is
			// copied.
			if (this.mDynamicActionTargetFramework == null)
				throw new InvalidOperationException(Resources.Build_Error_NoTargetFramework);

			checkAsyncCanceled();

			Dictionary<ActionBuilder, string> builderXmlFragments = new Dictionary<ActionBuilder, string>();

			// We need to copy any referenced assemblies that weren't copied already.
			logger.WriteLine(Resources.Build_Xml_CopyingDynamicActionReferences);
			OnAsyncProgressChanged(progressStart, Resources.Build_Xml_CopyingDynamicActionReferences);
			List<string> references = new List<string>();
			logger.Indent();
			foreach (DynamicActionAssemblyReference reference in this.mDynamicActionAssemblyReferences)
			{
				// References marked CopyInUpdate that the target framework does not already
				// contain are copied and compiled from the build folder; all others are compiled
				// against their original path.
				if (reference.CopyInUpdate && !mDynamicActionTargetFramework.ContainsAssembly(reference.AssemblyName.FullName, true))
				{
					references.Add(ensureAssemblyCopied(logger, buildPath, copiedAssemblies, reference.AssemblyName.FullName, reference.Path));
				}
				else
				{
					references.Add(reference.Path);
				}
			}
			logger.Unindent();

			checkAsyncCanceled();
			OnAsyncProgressChanged(progressStart + (4 * progressAmount / 100));

			// Each language's infos become a separate compile call below.
			DynamicActionInfo[] csInfo = this.getDynamicActionInfos(DynamicActionLanguage.CSharp);
			DynamicActionInfo[] vbInfo = this.getDynamicActionInfos(DynamicActionLanguage.VBNet);

			AppDomain compilerAppDomain = null;
			try
			{
				// The compiler runs in its own AppDomain, and the finally block unloads that
				// domain so assemblies loaded during compilation are released.
				compilerAppDomain = AppDomain.CreateDomain("Dynamic Action Building");
				compilerAppDomain.AssemblyResolve += DynamicActionAssemblyResolver.Domain_AssemblyResolve;
				DynamicActionCompiler c = (DynamicActionCompiler)compilerAppDomain.CreateInstanceAndUnwrap(
					typeof(DynamicActionCompiler).Assembly.FullName,
					typeof(DynamicActionCompiler).FullName);

				c.InitializeResolver(buildPath, resolveHandler);

				string temporarySourceDirectory;
				// With debugging enabled the source is kept under local application data;
				// otherwise it goes under the temp folder and is deleted after compiling. Delete
				// failures are ignored, and the directory is recreated if it is still missing.
				if (mEnableDynamicActionDebugging)
					temporarySourceDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Example Vendor\LannoRex Update\Update Source Code");
				else
					temporarySourceDirectory = Path.Combine(Path.GetTempPath(), @"MakeUpdate\UpdateSource");

				if (Directory.Exists(temporarySourceDirectory))
				{
					try
					{
						Directory.Delete(temporarySourceDirectory, true);
					}
					catch (IOException)
					{
					}
					catch (NotSupportedException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
					catch (System.Security.SecurityException)
					{
					}
				}
				if (!Directory.Exists(temporarySourceDirectory))
					Directory.CreateDirectory(temporarySourceDirectory);

				checkAsyncCanceled();

				bool hasError = false;

				if (csInfo.Length > 0)
				{
					logger.WriteLine(Resources.Build_Xml_BuildingDynamicActions_CSharp);
					OnAsyncProgressChanged(progressStart + (6 * progressAmount / 100), Resources.Build_Xml_BuildingDynamicActions_CSharp);
					logger.Indent();

					DynamicActionCompileResult result = c.CompileDynamicActionAssembly(this.mDynamicActionTargetFramework, DynamicActionLanguage.CSharp, buildPath, temporarySourceDirectory, references, csInfo, mEnableDynamicActionDebugging, true);

					checkAsyncCanceled();
					OnAsyncProgressChanged(progressStart + (46 * progressAmount / 100));

					// result.Error is an exception raised in the compiler domain and is rethrown
					// here. Compile errors, by contrast, are only logged and recorded in hasError,
					// so VB.NET still compiles and its errors are logged before the final throw.
					if (result.Error != null)
						throw result.Error;

					foreach (string compileError in result.CompileErrors)
					{
						logger.WriteLine(compileError);
					}
					hasError |= result.HasErrors;

					if (!hasError)
					{
						for (int index = 0; index < csInfo.Length; index++)
						{
							checkAsyncCanceled();

							// ActionXmlFragments is in the same order as csInfo, and each info's
							// two indices pick the builder the fragment belongs to. Fragments are
							// added only while hasError is false.
							builderXmlFragments.Add(this.mActionListSet[csInfo[index].ActionListIndex].ActionBuilders[csInfo[index].AbsoluteIndex], result.ActionXmlFragments[index]);
							// Fragment collection fills the 46–52% slice; for example, with amount
							// 100 and 3 infos, index 1 reports progressStart + 46 + 6*1/3 =
							// progressStart + 48.
							OnAsyncProgressChanged(progressStart + (46 * progressAmount / 100) + (progressAmount * 6 / 100 * index / csInfo.Length));
						}
					}

					logger.Unindent();
				}

				checkAsyncCanceled();
				OnAsyncProgressChanged(progressStart + (52 * progressAmount / 100));

				if (vbInfo.Length > 0)
				{
					logger.WriteLine(Resources.Build_Xml_BuildingDynamicActions_VisualBasic);
					logger.Indent();

					DynamicActionCompileResult result = c.CompileDynamicActionAssembly(this.mDynamicActionTargetFramework, DynamicActionLanguage.VBNet, buildPath, temporarySourceDirectory, references, vbInfo, mEnableDynamicActionDebugging, true);
					OnAsyncProgressChanged(progressStart + (92 * progressAmount / 100));

					if (result.Error != null)
						throw result.Error;

					foreach (string compileError in result.CompileErrors)
					{
						logger.WriteLine(compileError);
					}
					// hasError is shared across both languages, so a C# failure also stops VB.NET
					// fragments from being collected.
					hasError |= result.HasErrors;

					if (!hasError)
					{
						for (int index = 0; index < vbInfo.Length; index++)
						{
							checkAsyncCanceled();

							builderXmlFragments.Add(this.mActionListSet[vbInfo[index].ActionListIndex].ActionBuilders[vbInfo[index].AbsoluteIndex], result.ActionXmlFragments[index]);
							OnAsyncProgressChanged(progressStart + (94 * progressAmount / 100) + (progressAmount * 6 / 100 * index / vbInfo.Length));
						}
					}

					logger.Unindent();
				}

				if (!mEnableDynamicActionDebugging)
				{
					try
					{
						Directory.Delete(temporarySourceDirectory, true);
					}
					catch (IOException)
					{
					}
					catch (NotSupportedException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
					catch (System.Security.SecurityException)
					{
					}
				}

				// This throw comes after the source cleanup, and the finally block still unloads
				// the domain.
				if (hasError)
				{
					throw new InvalidOperationException(Resources.Build_Error_DynamicActionBuildFailed);
				}
			}
			finally
			{
				if (compilerAppDomain != null)
				{
					// The resolver is detached before the domain is unloaded.
					compilerAppDomain.AssemblyResolve -= DynamicActionAssemblyResolver.Domain_AssemblyResolve;
					AppDomain.Unload(compilerAppDomain);
				}
			}

			return builderXmlFragments;
		}
		#endregion

		#region File Helpers

		/// <summary>
		/// Copies a fixed set of seven files from this program's folder. File.Copy is called
		/// without overwrite, so it throws if any of them already exists in the build folder.
		/// </summary>
		private static void copyEngineAssemblies(string buildPath)
		{
			string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			File.Copy(Path.Combine(assemblyPath, "Ralbevio.LannoRex.Update.Engine.UI.exe"), Path.Combine(buildPath, "Ralbevio.LannoRex.Update.Engine.UI.exe"));
			File.Copy(Path.Combine(assemblyPath, "Ralbevio.LannoRex.Update.Engine.UI.exe.config"), Path.Combine(buildPath, "Ralbevio.LannoRex.Update.Engine.UI.exe.config"));
			File.Copy(Path.Combine(assemblyPath, "Ralbevio.LannoRex.Update.Engine.dll"), Path.Combine(buildPath, "Ralbevio.LannoRex.Update.Engine.dll"));
			File.Copy(Path.Combine(assemblyPath, "Ralbevio.LannoRex.Update.Engine.Core.dll"), Path.Combine(buildPath, "Ralbevio.LannoRex.Update.Engine.Core.dll"));
			File.Copy(Path.Combine(assemblyPath, "System.Resources.Extensions.dll"), Path.Combine(buildPath, "System.Resources.Extensions.dll"));
			File.Copy(Path.Combine(assemblyPath, "System.Memory.dll"), Path.Combine(buildPath, "System.Memory.dll"));
			File.Copy(Path.Combine(assemblyPath, "System.Runtime.CompilerServices.Unsafe.dll"), Path.Combine(buildPath, "System.Runtime.CompilerServices.Unsafe.dll"));
		}

		/// <summary>
		/// Writes the XML declaration and opens UpdateEngine, leaving it open for the caller, then
		/// writes and closes UpdateExecutable. The updater file name is chosen by update type: the
		/// engine UI for KJUpdate, msiexec for WindowsInstaller, and the custom updater's file name
		/// otherwise.
		/// </summary>
		private void writeUpdateHeader(Version updateVersion, XmlTextWriter writer)
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("UpdateEngine");

			string updaterFileName;
			if (this.mUpdateType == UpdateType.KJUpdate)
				updaterFileName = "Ralbevio.LannoRex.Update.Engine.UI.exe";
			else if (this.mUpdateType == UpdateType.WindowsInstaller)
				updaterFileName = "msiexec";
			else
				updaterFileName = Path.GetFileName(mCustomUpdaterFileName);

			writer.WriteAttributeString("applicationName", this.mApplicationName);
			// Format "N" writes the Guid as 32 hex digits without hyphens.
			writer.WriteAttributeString("applicationID", this.mApplicationId.ToString("N"));
			writer.WriteAttributeString("version", updateVersion.ToString());
			writer.WriteStartElement("UpdateExecutable");
			writer.WriteAttributeString("filename", updaterFileName);
			if (mUpdateType != UpdateType.KJUpdate)
			{
				writer.WriteAttributeString("arguments", mCustomUpdaterArguments);
				if (mUpdateType == UpdateType.WindowsInstaller)
					writer.WriteAttributeString("msiFile", Path.GetFileName(mCustomUpdaterFileName));
			}
			else
			{
				if (this.mUpdateLogoImage != null)
					writer.WriteAttributeString("logoImage", getLogoImageString());
				if (!String.IsNullOrEmpty(this.mUpdateTitleText))
					writer.WriteAttributeString("titleText", this.mUpdateTitleText);
				writer.WriteAttributeString("uacLauncherFilename", UacLauncherFileName);
				// && binds tighter than ||, so the attribute is written when custom UI data exists
				// and is enabled, or when the reporting UI is on; this matches the branches in
				// copyActionListFiles that write the file.
				if (mCustomUIData != null && this.UseCustomUpdateUI || this.UseAspNetReportingUI)
					writer.WriteAttributeString("customUpdateUIFilename", CustomUpdateUIFileName);

				writer.WriteStartElement("CustomUIDependencies");
				foreach (string item in mCustomUIDependencies)
				{
					writer.WriteStartElement("File");
					writer.WriteAttributeString("name", Path.GetFileName(item));
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				writer.WriteStartElement("TranslatedTitleTexts");
				foreach (KeyValuePair<string, string> item in this.mTranslatedUpdateTitleTexts)
				{
					// Cultures with an empty translation are left out of the XML.
					if (!String.IsNullOrEmpty(item.Value))
					{
						writer.WriteStartElement("Item");
						writer.WriteAttributeString("culture", item.Key);
						writer.WriteString(item.Value);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Collects one DynamicActionInfo for each non-skipped dynamic builder of the given
		/// language, across all in-use lists. The local actionIndex counts every builder from 0,
		/// while the local actionListIndex counts only non-skipped builders and is raised before
		/// use, so it starts at 1. For example, with builders [skipped, dynamic], the dynamic one
		/// gets actionIndex 1 and actionListIndex 1. Both counters restart for each list.
		/// </summary>
		private DynamicActionInfo[] getDynamicActionInfos(DynamicActionLanguage language)
		{
			List<DynamicActionInfo> items = new List<DynamicActionInfo>();

			for (int listIndex = 0; listIndex < this.mActionListSet.Count; listIndex++)
			{
				int actionListIndex = 0, actionIndex = 0;
				ProjectActionList list = this.mActionListSet[listIndex];
				if (!list.IsInUse)
					continue;

				foreach (ActionBuilder builder in list.ActionBuilders)
				{
					DynamicActionBuilder dab = builder as DynamicActionBuilder;

					if (!list.ActionBuilders.IsBuilderSkipped(builder))
					{
						actionListIndex++;

						if (dab != null && dab.Action.Language == language)
							items.Add(new DynamicActionInfo(dab.GetActionClassName(), listIndex, actionIndex, actionListIndex, dab.Action.Code, list.ActionBuilders.UseCondition(dab), list.ActionBuilders.Condition(builder)));
					}

					actionIndex++;
				}
			}

			return items.ToArray();
		}

		/// <summary>
		/// Returns the assembly's path inside the build folder, even when it was already copied or
		/// pre-marked and nothing is copied here.
		/// </summary>
		private string ensureAssemblyCopied(BuildLogger logger, string buildPath, Dictionary<string, bool> copiedAssemblies, string assemblyName, string assemblyPath)
		{
			FileInfo info = new FileInfo(assemblyPath);
			string newAssemblyPath = Path.Combine(buildPath, info.Name);

			if (!copiedAssemblies.ContainsKey(assemblyName) || !copiedAssemblies[assemblyName])
			{
				logger.WriteLine(String.Format(CultureInfo.CurrentCulture, "Copying {0}", assemblyPath));
				File.Copy(assemblyPath, newAssemblyPath, true);

				string basePath = Path.GetDirectoryName(assemblyPath);
				// Each culture and its parents are copied once, also when languages share a parent.
				HashSet<CultureInfo> copiedCultures = new HashSet<CultureInfo>();
				foreach (CultureInfo culture in mExtraLanguages)
				{
					CultureInfo cultureToCopy = culture;
					// For example, with extra languages fr-CA and fr-FR: fr-CA and then fr are
					// copied, after which fr-FR is copied and its walk stops at fr because fr is
					// already in the set.
					while (cultureToCopy != CultureInfo.InvariantCulture && copiedCultures.Add(cultureToCopy))
					{
						copyAssemblyResources(assemblyName, cultureToCopy, basePath, buildPath);

						cultureToCopy = cultureToCopy.Parent;
					}
				}

				// Recording the name makes later calls for the same assembly skip the copy.
				copiedAssemblies.Add(assemblyName, true);
			}

			return newAssemblyPath;
		}
		#endregion
	}
}
