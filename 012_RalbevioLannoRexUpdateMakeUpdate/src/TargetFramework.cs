using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A .NET Framework that dynamic actions are compiled against: its compiler version and the
	/// directory of its assemblies. The framework this program runs on is the one available. Passed
	/// by value to the compiler in its own application domain.
	/// </summary>
	[Serializable]
	internal class TargetFramework
	{
		private static readonly List<TargetFramework> mAvailableFrameworks = new List<TargetFramework>
		{
			new TargetFramework(".NET Framework 4", "v4.0", RuntimeEnvironment.GetRuntimeDirectory())
		};

		private string mName;
		private string mCompilerVersion;
		private string mDirectory;

		private TargetFramework(string name, string compilerVersion, string directory)
		{
			mName = name;
			mCompilerVersion = compilerVersion;
			mDirectory = directory;
		}

		public static List<TargetFramework> AvailableFrameworks
		{
			get { return mAvailableFrameworks; }
		}

		/// <summary>
		/// Whether the code providers take the CompilerVersion option (every .NET 4 runtime does).
		/// </summary>
		public static bool CanSetTargetFramework
		{
			get { return typeof(Microsoft.CSharp.CSharpCodeProvider).GetConstructor(new Type[] { typeof(Dictionary<string, string>) }) != null; }
		}

		public string CompilerVersion
		{
			get { return mCompilerVersion; }
		}

		/// <summary>
		/// The folder of the framework's assemblies.
		/// </summary>
		public string Directory
		{
			get { return mDirectory; }
		}

		/// <summary>
		/// Whether the framework holds the assembly: by full name when matchVersion is set, else by simple name.
		/// </summary>
		public bool ContainsAssembly(string assemblyFullName, bool matchVersion)
		{
			AssemblyName name = new AssemblyName(assemblyFullName);
			string path = Path.Combine(mDirectory, name.Name + ".dll");
			if (!File.Exists(path))
				return false;
			return !matchVersion || name.Version == null || AssemblyName.GetAssemblyName(path).Version == name.Version;
		}

		/// <summary>
		/// The framework's file of the assembly, else the given path (null when there is neither).
		/// </summary>
		public string GetAssemblyFilePath(AssemblyName assemblyName, string path)
		{
			string frameworkPath = Path.Combine(mDirectory, assemblyName.Name + ".dll");
			return File.Exists(frameworkPath) ? frameworkPath : path;
		}

		public string GetAssemblyPath(Assembly assembly)
		{
			return GetAssemblyFilePath(assembly.GetName(), assembly.Location);
		}

		public override string ToString()
		{
			return mName;
		}
	}
}
