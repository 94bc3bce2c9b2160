/*
 * Keeps a list of assembly references for dynamic actions in step with an editor project resolver,
 * and compiles dynamic action source into an assembly whose action classes are then instantiated
 * and written out as XML fragments. The reference collection mirrors every insert, removal,
 * replacement and clear into the resolver, flags itself dirty, and keeps a side list of locked
 * references that survive Clear. The compiler stores the build folder and a fallback handler in
 * static fields of the resolver class, which Domain_AssemblyResolve reads to load assemblies from
 * that folder first. After a successful build it records the compiled assembly's name and path in
 * the same static fields and returns everything else in a serializable result object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using Csla;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	#region DynamicActionAssemblyReferenceCollection

	/// <summary>
	/// Equality of items comes from DynamicActionAssemblyReference.Equals, which compares assembly
	/// names, so Contains and IsLocked treat two references with matching names as the same entry
	/// even when their paths differ.
	/// </summary>
	internal class DynamicActionAssemblyReferenceCollection : BindingList<DynamicActionAssemblyReference>
	{
		[NonSerialized]
		private UpdateProject mProject;
		[NonSerialized]
		private ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom.DotNetProjectResolver mResolver;
		/// <summary>
		/// Set by each effective insert, removal, replacement and clear; only MarkClean resets it.
		/// </summary>
		private bool mIsDirty;
		/// <summary>
		/// References listed here are re-added after Clear and cannot be replaced through SetItem.
		/// </summary>
		private List<DynamicActionAssemblyReference> mLockedReferences;
		/// <summary>
		/// Only RemoveItem honours this flag; SetItem rejects locked items regardless, and
		/// ClearItems never checks locks.
		/// </summary>
		private bool mEnableLockedRemoval;

		internal DynamicActionAssemblyReferenceCollection(UpdateProject project, ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom.DotNetProjectResolver resolver)
		{
			if (project == null) throw new ArgumentNullException("project");
			if (resolver == null) throw new ArgumentNullException("resolver");

			mProject = project;
			mResolver = resolver;
			mLockedReferences = new List<DynamicActionAssemblyReference>();
		}

		internal bool IsDirty
		{
			get { return mIsDirty; }
		}

		internal bool EnableLockedRemoval
		{
			get { return mEnableLockedRemoval; }
			set { mEnableLockedRemoval = value; }
		}

		internal void MarkClean()
		{
			mIsDirty = false;
		}

		internal void AddFrameworkAssembly(TargetFramework framework, string assemblyName, bool isLocked)
		{
			// If the framework cannot map the name to a file, the call does nothing and raises no
			// error.
			string assemblyPath = framework.GetAssemblyFilePath(new AssemblyName(assemblyName), null);
			if (assemblyPath != null)
				AddFile(assemblyPath, isLocked);
		}

		internal void AddFile(string path)
		{
			AddFile(path, false);
		}

		internal void AddFile(string path, bool isLocked)
		{
			// The full name is read from the file's manifest, so the path must point at a real
			// assembly or GetAssemblyName throws. The lock is recorded even when Add skipped a
			// duplicate, and because IsLocked compares by name, the existing equal entry then
			// counts as locked.
			DynamicActionAssemblyReference item = new DynamicActionAssemblyReference(path, AssemblyName.GetAssemblyName(path).FullName);
			Add(item);
			if (isLocked)
				this.mLockedReferences.Add(item);
		}

		internal void AddAssembly(Assembly assembly)
		{
			AddAssembly(assembly, false);
		}

		internal void AddAssembly(Assembly assembly, bool isLocked)
		{
			DynamicActionAssemblyReference item;
			string assemblyFullName = assembly.GetName().FullName;
			// An assembly that the target framework also ships is referenced at the framework's
			// copy rather than at the loaded assembly's location.
			if (mProject.DynamicActionTargetFramework != null && mProject.DynamicActionTargetFramework.ContainsAssembly(assemblyFullName, true))
				item = new DynamicActionAssemblyReference(mProject.DynamicActionTargetFramework.GetAssemblyPath(assembly), assemblyFullName);
			else
				item = new DynamicActionAssemblyReference(assembly);
			Add(item);
			if (isLocked)
				this.mLockedReferences.Add(item);
		}

		internal void Insert(int index, DynamicActionAssemblyReference item, bool isLocked)
		{
			// base.Insert routes through the InsertItem override, so the null, duplicate and
			// resolver rules below apply here too.
			base.Insert(index, item);
			if (isLocked)
				this.mLockedReferences.Add(item);
		}

		internal bool IsLocked(DynamicActionAssemblyReference reference)
		{
			// List.Contains uses the overridden Equals, so any reference with a matching assembly
			// name is reported as locked, not just the same instance.
			return this.mLockedReferences.Contains(reference);
		}

		protected override void InsertItem(int index, DynamicActionAssemblyReference item)
		{
			// A duplicate is ignored silently, leaving the list, the resolver and the dirty flag
			// unchanged.
			if (item == null) throw new ArgumentNullException("item");
			if (Contains(item)) return;

			try
			{
				// A resolver failure does not stop the reference from being added, so the list can
				// hold entries the resolver could not load.
				mResolver.AddExternalReference(item.Path);
			}
			catch (Exception ex)
			{
				// Only these runtime-fatal exceptions are passed on; everything else from the
				// resolver is swallowed.
				if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
					throw;
			}

			base.InsertItem(index, item);

			mIsDirty = true;
		}

		protected override void RemoveItem(int index)
		{
			// The check reads base[index] before anything is removed, and the resolver and lock
			// list are updated while the item is still at that index.
			if (!mEnableLockedRemoval && IsLocked(base[index]))
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotRemoveLockedReference);

			mResolver.RemoveExternalReference(base[index].AssemblyName.FullName);

			// Dropping the item from the lock list means it will not come back on the next Clear.
			this.mLockedReferences.Remove(base[index]);

			base.RemoveItem(index);

			mIsDirty = true;
		}

		protected override void SetItem(int index, DynamicActionAssemblyReference item)
		{
			// A replacement that already appears anywhere in the list, including at this index, is
			// ignored without error.
			if (item == null) throw new ArgumentNullException("item");
			if (Contains(item)) return;

			// Unlike RemoveItem, this ignores EnableLockedRemoval, so a locked entry can only be
			// removed, never replaced.
			if (IsLocked(base[index]))
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotRemoveLockedReference);

			mResolver.RemoveExternalReference(base[index].AssemblyName.FullName);

			this.mLockedReferences.Remove(base[index]);

			base.SetItem(index, item);

			// Unlike InsertItem, a failure here is not caught and surfaces after the old entry has
			// already been replaced in the list.
			mResolver.AddExternalReference(item.Path);

			mIsDirty = true;
		}

		protected override void ClearItems()
		{
			// Resolver entries are removed while the items are still present, because
			// base.ClearItems empties the list being enumerated.
			foreach (DynamicActionAssemblyReference reference in this)
				mResolver.RemoveExternalReference(reference.AssemblyName.FullName);

			base.ClearItems();

			// Re-add locked items
			foreach (DynamicActionAssemblyReference reference in mLockedReferences)
				Add(reference);

			mIsDirty = true;
		}
	}

	#endregion
	#region DynamicActionAssemblyReference

	/// <summary>
	/// Equality and the hash code depend only on the assembly name; Path and CopyInUpdate play no
	/// part.
	/// </summary>
	[Serializable]
	internal class DynamicActionAssemblyReference
	{
		private string mPath;
		private AssemblyName mAssemblyName;
		/// <summary>
		/// Both constructors start this as true.
		/// </summary>
		private bool mCopyInUpdate;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public DynamicActionAssemblyReference(Assembly assembly)
		{
			if (assembly == null) throw new ArgumentNullException("assembly");

			// FileInfo turns the location into a full path.
			mPath = new FileInfo(assembly.Location).FullName;
			mAssemblyName = assembly.GetName();
			mCopyInUpdate = true;
		}

		public DynamicActionAssemblyReference(string path, string assemblyName)
		{
			mPath = path;
			// The name must be a valid assembly display name or the AssemblyName constructor
			// throws; the path is stored without any check.
			mAssemblyName = new AssemblyName(assemblyName);
			mCopyInUpdate = true;
		}

		public string Path
		{
			get { return mPath; }
		}

		public AssemblyName AssemblyName
		{
			get { return mAssemblyName; }
		}

		public bool CopyInUpdate
		{
			get { return mCopyInUpdate; }
			set { mCopyInUpdate = value; }
		}

		public override bool Equals(object obj)
		{
			DynamicActionAssemblyReference reference = obj as DynamicActionAssemblyReference;
			// Equality is decided by AssemblyName.ReferenceMatchesDefinition applied to the two
			// stored names; null or non-reference objects are never equal.
			return reference != null && AssemblyName.ReferenceMatchesDefinition(mAssemblyName, reference.mAssemblyName);
		}

		public override int GetHashCode()
		{
			// The hash is the full name's hash, or 0 when no name is stored.
			if (mAssemblyName != null)
				return mAssemblyName.FullName.GetHashCode();
			else
				return 0;
		}
	}

	#endregion
	#region DynamicActionAssemblyResolver

	/// <summary>
	/// This class provides a quick assembly resolver for the code compiler
	/// so that dynamic action assemblies don't get incorrectly linked to
	/// an assembly that's already loaded into the current app domain
	/// </summary>
	internal class DynamicActionAssemblyResolver
	{
		/// <summary>
		/// These statics are shared by every caller in the app domain; InitializeResolver sets the
		/// first two, and a successful compile sets the last two.
		/// </summary>
		public static string BuildPath;
		public static ResolveEventHandler ResolveHandler;
		public static string CompiledAssemblyName;
		public static string CompiledAssemblyPath;

		/// <summary>
		/// Thread-static, so the reentrancy guard in loadAssemblyByName is tracked separately on
		/// each thread.
		/// </summary>
		[ThreadStatic]
		private static AssemblyName mCurrentlyLoadingName;

		/// <summary>
		/// Because this is like a "delegate proxy" object that the
		/// App Domain actually works with, we need an event handler
		/// here to deal with the first request.
		/// </summary>
		public static Assembly Domain_AssemblyResolve(object sender, ResolveEventArgs e)
		{
			AssemblyName newAssemblyName = new AssemblyName(e.Name);
			string newFilename = Path.Combine(BuildPath, newAssemblyName.Name + ".dll");
			if (File.Exists(newFilename))
			{
				newAssemblyName.CodeBase = newFilename;
				return loadAssemblyByName(newAssemblyName);
			}
			else
			{
				newFilename = Path.Combine(BuildPath, newAssemblyName.Name + ".exe");
				if (File.Exists(newFilename))
				{
					newAssemblyName.CodeBase = newFilename;
					return loadAssemblyByName(newAssemblyName);
				}
			}

			// Call the resolve handler if we found one
			if (ResolveHandler != null)
				return ResolveHandler(sender, e);

			// Null tells the runtime this handler could not resolve the assembly.
			return null;
		}

		private static Assembly loadAssemblyByName(AssemblyName name)
		{
			// Assembly.Load can raise AssemblyResolve again for the same assembly on this thread,
			// and returning null for a matching name or CodeBase breaks that loop.
			Assembly ret;

			// Don't allow reloading if we're already in the process of loading this assembly
			if (mCurrentlyLoadingName != null &&
				(mCurrentlyLoadingName.FullName == name.FullName ||
				mCurrentlyLoadingName.CodeBase == name.CodeBase))
				return null;

			try
			{
				mCurrentlyLoadingName = name;
				ret = Assembly.Load(name);
			}
			finally
			{
				// Just to make sure
				mCurrentlyLoadingName = null;
			}

			return ret;
		}
	}

	#endregion

	#region DynamicActionCompiler

	// This class is used to load and compile the dynamic action code in a separate app domain.
	// In order to be part of a channel, the class must derive from MarshalByRefObject.
	internal class DynamicActionCompiler : MarshalByRefObject
	{
		public DynamicActionCompiler()
		{
		}

		/// <summary>
		/// Has to run before any assembly resolution that depends on BuildPath, because
		/// Domain_AssemblyResolve combines it with every requested name.
		/// </summary>
		public void InitializeResolver(string buildPath, ResolveEventHandler resolveHandler)
		{
			DynamicActionAssemblyResolver.BuildPath = buildPath;
			DynamicActionAssemblyResolver.ResolveHandler = resolveHandler;
		}

		public DynamicActionCompileResult CompileDynamicActionAssembly(TargetFramework targetFramework, DynamicActionLanguage language, string buildPath, string codePath, List<string> referenceLocations, DynamicActionInfo[] actionInfos, bool includeDebugInfo, bool includeSource)
		{
			// Failures are reported in two ways: Error for setup, language or action-type
			// problems, and CompileErrors with HasErrors for compiler diagnostics. An early return
			// leaves the remaining fields unset.
			DynamicActionCompileResult ret = new DynamicActionCompileResult();

			System.CodeDom.Compiler.CodeDomProvider codeProvider = createCodeProvider(targetFramework, language);
			if (codeProvider == null)
			{
				ret.Error = new InvalidOperationException(Properties.Resources.InvalidOperationException_InvalidDynamicActionLanguage);
				return ret;
			}

			System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters();
			parameters.IncludeDebugInformation = includeDebugInfo;

			// The output name depends only on the language, so each compile for the same language
			// writes to the same file in buildPath.
			parameters.OutputAssembly = Path.Combine(buildPath, ("Ralbevio.LannoRex.Update.DynamicActions." + language.ToString() + ".dll"));

			foreach (string path in referenceLocations)
				parameters.ReferencedAssemblies.Add(path);

			System.CodeDom.Compiler.CompilerResults results;
			if (includeSource)
			{
				// Each action goes to codePath\C#\{ActionListIndex}-{VisibleIndex}.cs or the VB
				// equivalent; action list 2 at visible index 5 becomes "2-5.cs", and two actions
				// sharing that pair write to the same file.
				string[] codeFiles = new string[actionInfos.Length];
				string fileExtension;
				if (language == DynamicActionLanguage.CSharp)
				{
					fileExtension = "cs";
					codePath = Path.Combine(codePath, "C#");
				}
				else if (language == DynamicActionLanguage.VBNet)
				{
					fileExtension = "vb";
					codePath = Path.Combine(codePath, "VB");
				}
				else
				{
					ret.Error = new InvalidOperationException(Properties.Resources.InvalidOperationException_InvalidDynamicActionLanguage);
					return ret;
				}

				if (!Directory.Exists(codePath))
					Directory.CreateDirectory(codePath);

				for (int i = 0; i < codeFiles.Length; i++)
				{
					codeFiles[i] = Path.Combine(codePath, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}.{2}",
						actionInfos[i].ActionListIndex, actionInfos[i].VisibleIndex, fileExtension));
					File.WriteAllText(codeFiles[i], actionInfos[i].SourceCode);
				}

				results = codeProvider.CompileAssemblyFromFile(parameters, codeFiles);
			}
			else
			{
				// Snippets are passed in the same order as actionInfos.
				string[] codeSnippets = new string[actionInfos.Length];
				for (int i = 0; i < codeSnippets.Length; i++)
					codeSnippets[i] = actionInfos[i].SourceCode;
				results = codeProvider.CompileAssemblyFromSource(parameters, codeSnippets);
			}

			List<string> compileErrors = new List<string>();
			// Warnings are formatted alongside errors; with source files, the file name without
			// extension identifies the action as "list-visible".
			foreach (System.CodeDom.Compiler.CompilerError err in results.Errors)
			{
				if (includeSource)
				{
					compileErrors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DynamicActionCompiler_CompilerErrorFormat,
						err.IsWarning ? Properties.Resources.DynamicActionCompiler_Warning : Properties.Resources.DynamicActionCompiler_Error, err.Line, err.Column,
						err.ErrorNumber, err.ErrorText, Path.GetFileNameWithoutExtension(err.FileName)));
				}
				else
				{
					// If the source code is embedded, there is no source code file, so don't mention a file
					compileErrors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DynamicActionCompiler_CompilerErrorFormat_NoAction,
						err.IsWarning ? Properties.Resources.DynamicActionCompiler_Warning : Properties.Resources.DynamicActionCompiler_Error, err.Line, err.Column,
						err.ErrorNumber, err.ErrorText));
				}

			}
			ret.CompileErrors = compileErrors;
			// Errors.HasErrors ignores warnings, so this can be false while CompileErrors still
			// lists warnings.
			ret.HasErrors = results.Errors.HasErrors;

			if (!ret.HasErrors)
			{
				ret.AssemblyPath = results.CompiledAssembly.Location;
				if (includeDebugInfo)
					ret.PdbPath = Path.Combine(Path.GetDirectoryName(ret.AssemblyPath), Path.GetFileNameWithoutExtension(ret.AssemblyPath) + ".pdb");

				if (results.CompiledAssembly != null)
				{
					DynamicActionAssemblyResolver.CompiledAssemblyName = results.CompiledAssembly.GetName().FullName;
					DynamicActionAssemblyResolver.CompiledAssemblyPath = parameters.OutputAssembly;
				}

				// Create XML for each action in the action list
				ret.ActionXmlFragments = new List<string>();
				// For each action the class is looked up, validated, instantiated and serialized;
				// the first failure sets Error and returns with only the fragments produced so
				// far.
				ActionSerializer serializer = new ActionSerializer(null);
				foreach (DynamicActionInfo info in actionInfos)
				{
					string fullClassName = info.ClassName;
					Type type;
					if (!string.IsNullOrEmpty(fullClassName))
						type = results.CompiledAssembly.GetType(fullClassName);
					else
						type = null;

					if (type == null)
					{
						// An empty class name gets its own message, distinct from a name that the
						// compiled assembly does not contain.
						if (string.IsNullOrEmpty(fullClassName))
							ret.Error = new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
								Properties.Resources.DynamicActionCompiler_Error_CannotFindActionTypeName, fullClassName));
						else
							ret.Error = new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
								Properties.Resources.DynamicActionCompiler_Error_CannotFindActionType, fullClassName));
						return ret;
					}

					// An action class must be public, non-abstract, derived from UpdateAction but
					// not UpdateAction itself, and have a public parameterless constructor.
					if (!type.IsPublic || (type == typeof(UpdateAction) || type.IsAbstract || !typeof(UpdateAction).IsAssignableFrom(type) ||
						 type.GetConstructor(Type.EmptyTypes) == null))
					{
						ret.Error = new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
							Properties.Resources.DynamicActionCompiler_Error_InvalidActionType, fullClassName));
						return ret;
					}

					// Running the constructor executes user code in whatever app domain this
					// compiler object lives in.
					UpdateAction instance = (UpdateAction)type.GetConstructor(Type.EmptyTypes).Invoke(null);

					// Serialize the action instance
					System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
					using (StringWriter wrt = new StringWriter(stringBuilder, System.Globalization.CultureInfo.InvariantCulture))
					{
						var settings = new System.Xml.XmlWriterSettings();
						// Leaving out the declaration lets each fragment be embedded inside a
						// larger XML document.
						settings.OmitXmlDeclaration = true;
						settings.Encoding = System.Text.Encoding.UTF8;
						settings.Indent = true;
						settings.IndentChars = "\t";

						using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(wrt, settings))
						{
							// The condition text is passed only when UseCondition is true,
							// otherwise null.
							ActionSerializationInfo serializationInfo = new ActionSerializationInfo(null, info.UseCondition, (info.UseCondition ? info.Condition : null));
							serializer.Serialize(writer, instance, "Action", serializationInfo);
						}
					}

					string xmlFragment = stringBuilder.ToString();

					ret.ActionXmlFragments.Add(xmlFragment);
				}
			}

			return ret;
		}

		#region Utility

		private static System.CodeDom.Compiler.CodeDomProvider createCodeProvider(TargetFramework targetFramework, DynamicActionLanguage language)
		{
			System.CodeDom.Compiler.CodeDomProvider ret = null;

			// The CompilerVersion option comes from the target framework and only takes effect on
			// the constructor path below.
			System.Collections.Generic.Dictionary<string, string> options = new System.Collections.Generic.Dictionary<string, string>();
			options.Add("CompilerVersion", targetFramework.CompilerVersion);

			if (TargetFramework.CanSetTargetFramework)
			{
				// Try to explicitly set the compiler's target framework version
				if (language == DynamicActionLanguage.CSharp)
					ret = (System.CodeDom.Compiler.CodeDomProvider)typeof(Microsoft.CSharp.CSharpCodeProvider).GetConstructor(new Type[] { typeof(Dictionary<string, string>) }).Invoke(new object[] { options });
				else if (language == DynamicActionLanguage.VBNet)
					ret = (System.CodeDom.Compiler.CodeDomProvider)typeof(Microsoft.VisualBasic.VBCodeProvider).GetConstructor(new Type[] { typeof(Dictionary<string, string>) }).Invoke(new object[] { options });
			}
			else
			{
				// Cannot set the compiler framework, just use the default code provider
				if (language == DynamicActionLanguage.CSharp)
					ret = new Microsoft.CSharp.CSharpCodeProvider();
				else if (language == DynamicActionLanguage.VBNet)
					ret = new Microsoft.VisualBasic.VBCodeProvider();
			}

			return ret;
		}

		#endregion
	}

	/// <summary>
	/// Marked serializable so a result can travel by value out of the compiler's app domain.
	/// </summary>
	[Serializable]
	internal class DynamicActionCompileResult
	{
		private Exception mError;
		private string mAssemblyPath;
		private string mPdbPath;
		/// <summary>
		/// Formatted messages for every compiler diagnostic, warnings included.
		/// </summary>
		private List<string> mCompileErrors;
		private bool mHasErrors;
		/// <summary>
		/// One XML fragment per compiled action, in actionInfos order, filled only after a compile
		/// without errors.
		/// </summary>
		private List<string> mActionXmlFragments;

		public DynamicActionCompileResult()
		{
		}

		public Exception Error
		{
			get { return mError; }
			set { mError = value; }
		}

		public string AssemblyPath
		{
			get { return mAssemblyPath; }
			set { mAssemblyPath = value; }
		}

		public string PdbPath
		{
			get { return mPdbPath; }
			set { mPdbPath = value; }
		}

		public List<string> CompileErrors
		{
			get { return mCompileErrors; }
			set { mCompileErrors = value; }
		}

		public bool HasErrors
		{
			get { return mHasErrors; }
			set { mHasErrors = value; }
		}

		public List<string> ActionXmlFragments
		{
			get { return mActionXmlFragments; }
			set { mActionXmlFragments = value; }
		}
	}

	/// <summary>
	/// Immutable description of one dynamic action to compile, serializable so it can be handed to
	/// the compiler.
	/// </summary>
	[Serializable]
	internal class DynamicActionInfo
	{
		/// <summary>
		/// Looked up with Assembly.GetType, so it must be the namespace-qualified class name.
		/// </summary>
		private readonly string mClassName;
		private readonly int mActionListIndex;
		private readonly int mAbsoluteIndex;
		private readonly int mVisibleIndex;
		private readonly string mSourceCode;
		private readonly bool mUseCondition;
		private readonly string mCondition;

		public DynamicActionInfo(string className, int actionListIndex, int absoluteIndex, int visibleIndex, string sourceCode, bool useCondition, string condition)
		{
			mClassName = className;
			mActionListIndex = actionListIndex;
			mAbsoluteIndex = absoluteIndex;
			mVisibleIndex = visibleIndex;
			mSourceCode = sourceCode;
			mUseCondition = useCondition;
			mCondition = condition;
		}

		public string ClassName { get { return mClassName; } }
		public int ActionListIndex { get { return mActionListIndex; } }
		public int AbsoluteIndex { get { return mAbsoluteIndex; } }
		public int VisibleIndex { get { return mVisibleIndex; } }
		public string SourceCode { get { return mSourceCode; } }
		public bool UseCondition { get { return mUseCondition; } }
		public string Condition { get { return mCondition; } }
	}

	#endregion
}
