/*
 * Keeps the set of assemblies that supply update actions, split into three lists: global (found by
 * scanning directories, plus the engine assembly), temporary (references of the current project)
 * and inactive (temporary ones switched off). LoadGlobalReferences scans a directory and adds only
 * assemblies that IsolatedAssemblyTester reports as having usable actions. SetCurrentProject and
 * AddTemporaryReferencesFromProject load the project's references by name, record failures as
 * missing, and then replace placeholder action builders that the newly loaded assemblies can now
 * satisfy. The first LoadGlobalReferences call hooks the app domain's AssemblyResolve event, and
 * from then on the handler searches all these lists and their directories. Identity is compared on
 * name, culture and public key token; "at least version" also requires the loaded version to be no
 * lower than the one asked for.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Security;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal static class ActionAssemblyManager
    {
        #region Events

        /// <summary>
        /// Raised with a null sender after fixProjectItems replaces at least one placeholder, or
        /// when another class calls RaiseReferencesChanged.
        /// </summary>
        public static event EventHandler ReferencesChanged;

        /// <summary>
        /// Full paths given to LoadGlobalReferences. While empty, the engine assembly has not been
        /// added and the resolve handler is not hooked. The handler also probes these directories.
        /// </summary>
        private static List<string> mGlobalReferencePaths = new List<string>();

        private static List<LoadedAssemblyReference> mGlobalReferences = new List<LoadedAssemblyReference>();

        /// <summary>
        /// Project references that are currently active; ClearTemporaryReferences and
        /// DeactivateTemporaryReference move entries from here to mInactiveReferences.
        /// </summary>
        private static List<LoadedAssemblyReference> mTemporaryReferences = new List<LoadedAssemblyReference>();

        /// <summary>
        /// Switched-off temporary references; GetAllReferences still yields them, so the resolve
        /// handler and shouldSkipLoadingAssembly still see them.
        /// </summary>
        private static List<LoadedAssemblyReference> mInactiveReferences = new List<LoadedAssemblyReference>();

        /// <summary>
        /// Read-only wrappers over the live lists, so callers see later changes but cannot modify
        /// them.
        /// </summary>
        private static ReadOnlyCollection<LoadedAssemblyReference> mReadOnlyGlobalReferences =
            new ReadOnlyCollection<LoadedAssemblyReference>(mGlobalReferences);

        private static ReadOnlyCollection<LoadedAssemblyReference> mReadOnlyTemporaryReferences =
            new ReadOnlyCollection<LoadedAssemblyReference>(mTemporaryReferences);

        private static ReadOnlyCollection<LoadedAssemblyReference> mReadOnlyInactiveReferences =
            new ReadOnlyCollection<LoadedAssemblyReference>(mInactiveReferences);

        /// <summary>
        /// Project references that could not be loaded, kept with their directory and full name. An
        /// entry is removed when a matching assembly is later loaded by
        /// AddTemporaryReferenceFromFile or by the resolve handler.
        /// </summary>
        static List<AssemblyReference> mNotLoadedTemporaryReferences = new List<AssemblyReference>();

        #endregion // Fields

        #region Properties

        public static ReadOnlyCollection<LoadedAssemblyReference> GlobalReferences
        {
            get { return mReadOnlyGlobalReferences; }
        }

        public static ReadOnlyCollection<LoadedAssemblyReference> TemporaryReferences
        {
            get { return mReadOnlyTemporaryReferences; }
        }

        public static ReadOnlyCollection<LoadedAssemblyReference> InactiveReferences
        {
            get { return mReadOnlyInactiveReferences; }
        }

        #endregion // Properties

        #region Refereces Methods

        /// <summary>
        /// Lazy iterator over the live lists, global first, then temporary; changing either list
        /// while a caller is still enumerating throws InvalidOperationException.
        /// </summary>
        public static IEnumerable<LoadedAssemblyReference> GetCurrentReferences()
        {
            foreach (var global in mGlobalReferences)
                yield return global;

            foreach (var temporary in mTemporaryReferences)
                yield return temporary;
        }

        /// <summary>
        /// Global, temporary, inactive in that order; the resolve handler takes the first match, so
        /// a global reference wins over a temporary one with the same identity.
        /// </summary>
        public static IEnumerable<LoadedAssemblyReference> GetAllReferences()
        {
            foreach (var global in mGlobalReferences)
                yield return global;

            foreach (var temporary in mTemporaryReferences)
                yield return temporary;

            foreach (var inactive in mInactiveReferences)
                yield return inactive;
        }

        public static IEnumerable<AssemblyReference> GetMissingReferences()
        {
            // Hands out the live list itself, so callers see removals made later.
            return mNotLoadedTemporaryReferences;
        }

        #endregion // Refereces Methods

        #region Loading Global References

        public static void LoadGlobalReferences(string directoryName,ResolveEventHandler assemblyResolveHandler)
        {
            // Normalised so the case-insensitive duplicate check below sees relative and absolute
            // forms of one folder as the same entry.
            directoryName = Path.GetFullPath(directoryName);

            if (mGlobalReferencePaths.Count == 0)
            {
                // First call only: registers the assembly that defines FolderAction, with the
                // application base directory as its directory, and subscribes the resolve handler
                // exactly once.
                var updateEngineAssemblyReference =
                    new LoadedAssemblyReference(new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).FullName,
                                                typeof (FolderAction).Assembly.FullName,
                                                typeof (FolderAction).Assembly);
                mGlobalReferences.Add(updateEngineAssemblyReference);
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            }
            else
            {
                // Directory already loaded.
                if (mGlobalReferencePaths.Find(path => string.Compare(path, directoryName, StringComparison.OrdinalIgnoreCase) == 0) != null)
                    return;
            }

            // Recorded before scanning, so a directory that does not exist is still remembered,
            // and a second call for it returns early.
            mGlobalReferencePaths.Add(directoryName);

            DirectoryInfo dir = new DirectoryInfo(directoryName);
            // The tester is disposed when the block ends, including on the early returns below.
            using (IsolatedAssemblyTester tester = new IsolatedAssemblyTester(assemblyResolveHandler))
            {
                FileInfo[] files;

                // A missing directory ends the scan with nothing added.
                try { files = dir.GetFiles("*.dll"); }
                catch (DirectoryNotFoundException) { return; }

                foreach (FileInfo file in files)
                    testAndAddGlobalReference(file, tester);

                // Executables are scanned after DLLs, so when a .dll and a .exe share an identity
                // the .dll is kept and the .exe is skipped as already global.
                try { files = dir.GetFiles("*.exe"); }
                catch (DirectoryNotFoundException) { return; }

                foreach (FileInfo file in files)
                    testAndAddGlobalReference(file, tester);
            }
        }

        #endregion

        #region Fixing Placeholders

        /// <summary>
        /// Replaces placeholders that an assembly with this name can satisfy; errorInfo is always a
        /// new collector, and the result is true if any placeholder was replaced.
        /// </summary>
        public static bool FixProjectItems(UpdateProject project, AssemblyName newAssemblyName, out ActionLoadErrorInfo errorInfo)
        {
            errorInfo = null;
            return fixProjectItems(project, newAssemblyName, ref errorInfo);
        }

        public static bool FixProjectItems(UpdateProject project, Assembly newAssembly, out ActionLoadErrorInfo errorInfo)
        {
            errorInfo = null;
            return fixProjectItems(project, newAssembly == null ? null : newAssembly.GetName(), ref errorInfo);
        }

        /// <summary>
        /// Shared worker. For each action list it looks for placeholder builders whose original
        /// assembly has the same identity as newAssemblyName at an equal or lower version, and asks
        /// the list to swap each one for the real builder. ReferencesChanged is raised once, and
        /// only if at least one swap succeeded.
        /// </summary>
        static bool fixProjectItems(UpdateProject project, AssemblyName newAssemblyName, ref ActionLoadErrorInfo errorInfo)
        {
            bool success = false;

            // A collector passed in by the caller is reused, so AddTemporaryReferencesFromProject
            // gathers errors for all its assemblies in one object.
            if (errorInfo == null) errorInfo = new ActionLoadErrorInfo(project);

            foreach (ProjectActionList actionList in project.ActionLists)
            {
                // Walks from the last index to the first, so if a replacement changes the list
                // length, indices not yet visited stay valid.
                for (int actionIndex = (actionList.ActionBuilders.Count - 1); actionIndex >= 0; actionIndex--)
                {
                    PlaceholderActionBuilder placeholder = actionList.ActionBuilders[actionIndex] as PlaceholderActionBuilder;

                    // Example: a placeholder recorded against version 2.0 is replaced by an
                    // assembly of version 2.1, but not by one of version 1.9.
                    if (placeholder != null && AssemblyNamesMatchAtLeastVersion(newAssemblyName, placeholder.OriginalActionAssemblyName))
                    {
                        try
                        {
                            if (actionList.ActionBuilders.TryReplacePlaceholderAt(actionIndex))
                                success = true;
                        }
                        catch (Exception ex)
                        {
                            // A failing replacement is recorded with its list and index, and the
                            // loop goes on with the remaining actions.
                            errorInfo.AddError(actionList, actionIndex, ex);
                        }
                    }
                }
            }

            if (success) OnReferencesChanged(EventArgs.Empty);

            return success;
        }

        #endregion //Fixing Placeholders

        #region Temporary Reference Management


        /// <summary>
        /// Adds an additional assembly.
        /// </summary>
        public static LoadedAssemblyReference AddTemporaryReferenceFromFile(string fileName)
        {
            // Returns null on a malformed path, on a file that is not a readable assembly, or when
            // an assembly with the same identity (any version) is already in any of the three
            // lists.
            FileInfo fileInfo = null;
            try { fileInfo = new FileInfo(fileName); }
            catch (ArgumentException) { }
            catch (PathTooLongException) { }
            catch (NotSupportedException) { }

            if (fileInfo == null) return null;

            if (shouldSkipLoadingAssembly(fileInfo.FullName)) return null;

            Assembly asm = tryLoadAssemblyFromFile(fileInfo.FullName);

            if (asm != null)
            {
                // The reference directory is taken from the loaded assembly's Location.
                LoadedAssemblyReference reference = new LoadedAssemblyReference(getReferencePath(asm), asm.FullName, asm);

                // Clears the first missing entry with the same identity. The break is required
                // because removing from a list inside its foreach would throw on the next step.
                foreach (AssemblyReference missingReference in mNotLoadedTemporaryReferences)
                {
                    if (assemblyNamesMatchNoVersion(missingReference.AssemblyName, reference.AssemblyName))
                    {
                        mNotLoadedTemporaryReferences.Remove(missingReference);
                        break;
                    }
                }

                // Uses LoadedAssemblyReference's own equality to avoid a second entry.
                if (!mTemporaryReferences.Contains(reference))
                    mTemporaryReferences.Add(reference);

                return reference;
            }

            return null;
        }

        #endregion // Temporary Reference Management

        #region Project Support

        /// <summary>
        /// Used by the resolve handler to turn stored project-relative directories into real paths
        /// with ReconstructPath; it is null when no project is open.
        /// </summary>
        static UpdateProject mCurrentProject;

        public static void SetCurrentProject(UpdateProject project, out ActionLoadErrorInfo errorInfo)
        {
            // Set before loading, so a resolve event raised while the references load already
            // resolves paths against this project.
            mCurrentProject = project;
            AddTemporaryReferencesFromProject(project, out errorInfo);
        }

        /// <summary>
        /// Forgets the project and moves all temporary references to the inactive list.
        /// </summary>
        public static void ClearCurrentProject()
        {
            mCurrentProject = null;

            ClearTemporaryReferences();
        }

        /// <summary>
        /// Reuses assemblies already loaded in the app domain when possible, and otherwise loads
        /// each project reference from its directory relative to the project. Failures are added to
        /// the missing list. Each newly added reference is moved out of inactive into temporary,
        /// and afterwards placeholders are fixed for those assemblies only.
        /// </summary>
        public static void AddTemporaryReferencesFromProject(UpdateProject project, out ActionLoadErrorInfo errorInfo)
        {
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            // The key comparer ignores version, so an already loaded 1.0 satisfies a project
            // reference to 2.0 here.
            var loadedAssemblyDictionary = new Dictionary<AssemblyName, Assembly>(loadedAssemblies.Length,
                                                                                  new VersionlessAssemblyNameComparer());

            foreach (Assembly asm in loadedAssemblies)
            {
                AssemblyName key = asm.GetName();

                // When two loaded assemblies share an identity but differ in version, the one
                // listed first by GetAssemblies is kept.
                if (!loadedAssemblyDictionary.ContainsKey(key))
                    loadedAssemblyDictionary.Add(key, asm);
            }

            List<Assembly> succeededAssemblies = new List<Assembly>(project.AssemblyReferences.Count);

            foreach (AssemblyReference projReference in project.AssemblyReferences)
            {
                LoadedAssemblyReference adding = null;
                Assembly refAssembly;
                AssemblyName refAssemblyName = projReference.AssemblyName;
                string relativeDirectory = projReference.Directory.Trim();

                if (!loadedAssemblyDictionary.TryGetValue(refAssemblyName, out refAssembly))
                {
                    refAssembly = tryLoadAssemblyByName(relativeDirectory, refAssemblyName, project);

                    if (refAssembly != null)
                    {
                        // Avoids storing the same assembly under a second key.
                        if (!loadedAssemblyDictionary.ContainsValue(refAssembly))
                            loadedAssemblyDictionary.Add(refAssemblyName, refAssembly);
                    }
                    else
                    {
                        mNotLoadedTemporaryReferences.Add(new AssemblyReference(relativeDirectory, refAssemblyName.FullName));
                    }
                }

                if (refAssembly != null)
                    adding = new LoadedAssemblyReference(getReferencePath(refAssembly), refAssembly.FullName, refAssembly);

                // A reference that is already global or temporary is not added again, and its
                // placeholders are not fixed here.
                if (adding != null && !mGlobalReferences.Contains(adding) && !mTemporaryReferences.Contains(adding))
                {
                    mInactiveReferences.Remove(adding);
                    mTemporaryReferences.Add(adding);
                    succeededAssemblies.Add(adding.Assembly);
                }
            }

            // Created even when nothing was loaded, so errorInfo is never null on return.
            errorInfo = new ActionLoadErrorInfo(project);

            foreach (Assembly succeededAssembly in succeededAssemblies)
            {
                fixProjectItems(project, (succeededAssembly == null ? null : succeededAssembly.GetName()),
                                ref errorInfo);
            }
        }

        /// <summary>
        /// Only moves a reference that is currently inactive; otherwise returns false and changes
        /// nothing.
        /// </summary>
        public static bool ActivateTemporaryReference(LoadedAssemblyReference reference)
        {
            if (mInactiveReferences.Remove(reference))
            {
                mTemporaryReferences.Add(reference);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The reverse of ActivateTemporaryReference: only a currently temporary reference moves,
        /// and the result says whether it did.
        /// </summary>
        public static bool DeactivateTemporaryReference(LoadedAssemblyReference reference)
        {
            if (mTemporaryReferences.Remove(reference))
            {
                mInactiveReferences.Add(reference);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves every temporary reference to inactive without duplicating ones already there, then
        /// empties the temporary list.
        /// </summary>
        public static void ClearTemporaryReferences()
        {
            foreach (LoadedAssemblyReference reference in mTemporaryReferences)
            {
                if (!mInactiveReferences.Contains(reference))
                    mInactiveReferences.Add(reference);
            }

            mTemporaryReferences.Clear();
        }

        #endregion // Project Support

        #region Domain Events & Handling

        /// <summary>
        /// Tries sources in order. First, any known reference with the same identity and an equal
        /// or higher version. Next, the first missing reference with that identity, loaded from its
        /// own directory. Then each global directory, then the directory of every known reference,
        /// then the directory of every missing reference. Returns null if all fail, so the
        /// runtime's load fails as usual.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs e)
        {
            var resolvingAssemblyName = new AssemblyName(e.Name);
            Assembly resolvedAssembly = null;
            // Directories already probed in this call, compared case-insensitively, so none is
            // tried twice; the values are unused.
            var checkedLocations = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            foreach (var reference in GetAllReferences())
            {
                if (AssemblyNamesMatchAtLeastVersion(reference.AssemblyName, resolvingAssemblyName))
                {
                    resolvedAssembly = reference.Assembly;
                    break;
                }
            }

            if (resolvedAssembly == null)
            {
                foreach (AssemblyReference reference in mNotLoadedTemporaryReferences)
                {
                    if (assemblyNamesMatchNoVersion(reference.AssemblyName, resolvingAssemblyName))
                    {
                        resolvedAssembly = tryLoadAssemblyByName(reference.Directory, resolvingAssemblyName, mCurrentProject);

                        if (resolvedAssembly != null)
                        {
                            // A dependency loaded on demand joins the temporary list and leaves
                            // the missing list; this is safe inside the foreach only because the
                            // loop breaks right after.
                            mTemporaryReferences.Add(new LoadedAssemblyReference(getReferencePath(resolvedAssembly), resolvedAssembly.FullName, resolvedAssembly));
                            mNotLoadedTemporaryReferences.Remove(reference);
                        }
                        else
                        {
                            string directory;
                            if (mCurrentProject != null)
                                directory = mCurrentProject.ReconstructPath(reference.Directory);
                            else
                                directory = reference.Directory;

                            if (checkedLocations.ContainsKey(directory))
                                break;

                            checkedLocations.Add(directory, null);
                        }

                        break;
                    }
                }
            }

            if (resolvedAssembly == null)
            {
                foreach (string dir in mGlobalReferencePaths)
                {
                    if (!checkedLocations.ContainsKey(dir))
                    {
                        // Global directories are full paths, so no project is used to rebuild
                        // them.
                        resolvedAssembly = tryLoadAssemblyByName(dir, resolvingAssemblyName, null);

                        if (resolvedAssembly != null)
                            break;

                        checkedLocations.Add(dir, null);
                    }
                }
            }

            if (resolvedAssembly == null)
            {
                foreach (LoadedAssemblyReference reference in GetAllReferences())
                {
                    if (!checkedLocations.ContainsKey(reference.Directory))
                    {
                        resolvedAssembly = tryLoadAssemblyByName(reference.Directory, resolvingAssemblyName, mCurrentProject);

                        if (resolvedAssembly != null)
                            break;

                        checkedLocations.Add(reference.Directory, null);
                    }
                }

                if (resolvedAssembly == null)
                {
                    foreach (AssemblyReference reference in mNotLoadedTemporaryReferences)
                    {
                        string directory;
                        if (mCurrentProject != null)
                            directory = mCurrentProject.ReconstructPath(reference.Directory);
                        else
                            directory = reference.Directory;

                        // The checked key is the rebuilt path, while the load call gets the stored
                        // directory together with the project and rebuilds the path itself.
                        if (!checkedLocations.ContainsKey(directory))
                        {
                            resolvedAssembly = tryLoadAssemblyByName(reference.Directory, resolvingAssemblyName, mCurrentProject);

                            if (resolvedAssembly != null)
                                break;

                            checkedLocations.Add(directory, null);
                        }
                    }
                }
            }

            return resolvedAssembly;
        }

        #endregion // Domain Events & Handling

        #region Utilities

        internal static bool AssemblyNamesMatchAtLeastVersion(AssemblyName loadedName, AssemblyName testName)
        {
            if (!assemblyNamesMatchNoVersion(loadedName, testName)) return false;
            if (testName.Version > loadedName.Version) return false;

            return true;
        }

        /// <summary>
        /// Same simple name (case-sensitive), same culture LCID with a missing culture treated as
        /// invariant, and a public key token that is either absent on both or equal byte for byte.
        /// </summary>
        static bool assemblyNamesMatchNoVersion(AssemblyName name1, AssemblyName name2)
        {
            if (name1.Name != name2.Name) return false;
            if ((name1.CultureInfo ?? System.Globalization.CultureInfo.InvariantCulture).LCID !=
                (name2.CultureInfo ?? System.Globalization.CultureInfo.InvariantCulture).LCID) return false;

            byte[] name1KeyToken = name1.GetPublicKeyToken();
            byte[] name2KeyToken = name2.GetPublicKeyToken();

            if (name1KeyToken == null != (name2KeyToken == null)) return false;

            if (name1KeyToken == null) return true;
            if (name1KeyToken.Length != name2KeyToken.Length) return false;

            for (int index = 0; index < name1KeyToken.Length; index++)
            {
                if (name1KeyToken[index] != name2KeyToken[index])
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Rejects bad path or file name characters, then builds location\name, resolved against
        /// the project when one is given. It tries name.dll, then name.exe, then the bare name.
        /// Each file's metadata is read without loading it and must match the identity at an equal
        /// or higher version before LoadFrom is called. Example: "Foo" in "Lib" probes Lib\Foo.dll,
        /// Lib\Foo.exe, Lib\Foo.
        /// </summary>
        static Assembly tryLoadAssemblyByName(string location, AssemblyName name, UpdateProject project)
        {
            if (location.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return null;

            string fileName = name.Name;
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;

            string fileNameWithLocation;

            if (project != null)
                fileNameWithLocation = Path.Combine(project.ReconstructPath(location), fileName);
            else
                fileNameWithLocation = Path.Combine(location, fileName);

            string fileNameWithDll = fileNameWithLocation + ".dll";

            if (File.Exists(fileNameWithDll) && assemblyFileMatchesNameAtLeastVersion(name, fileNameWithDll))
                return tryLoadAssemblyFromFile(fileNameWithDll);

            string fileNameWithExe = fileNameWithLocation + ".exe";

            if (File.Exists(fileNameWithExe) && assemblyFileMatchesNameAtLeastVersion(name, fileNameWithExe))
                return tryLoadAssemblyFromFile(fileNameWithExe);

            string fileNameNoExtension = fileNameWithLocation;

            if (File.Exists(fileNameNoExtension) && assemblyFileMatchesNameAtLeastVersion(name, fileNameNoExtension))
                return tryLoadAssemblyFromFile(fileNameNoExtension);

            return null;
        }

        static bool assemblyFileMatchesNameAtLeastVersion(AssemblyName requiredName, string path)
        {
            AssemblyName name = tryGetAssemblyName(path);

            return name != null && AssemblyNamesMatchAtLeastVersion(name, requiredName);
        }

        /// <summary>
        /// Skips files that are not assemblies, or whose identity is already global at any version.
        /// Only when the isolated tester finds usable actions is the file loaded into this domain.
        /// </summary>
        static void testAndAddGlobalReference(FileInfo file, IsolatedAssemblyTester tester)
        {
            AssemblyName name = tryGetAssemblyName(file.FullName);

            if (name == null) return;

            foreach (LoadedAssemblyReference reference in mGlobalReferences)
            {
                if (assemblyNamesMatchNoVersion(name, reference.AssemblyName))
                    return;
            }

            if (tester.AssemblyContainsUsableUpdateActions(file.FullName))
                addGlobalReference(file);

        }

        /// <summary>
        /// True when the file is not a readable assembly, or its identity already appears in any
        /// list.
        /// </summary>
        static bool shouldSkipLoadingAssembly(string fileName)
        {
            AssemblyName name = tryGetAssemblyName(fileName);

            if (name == null) return true;

            foreach (LoadedAssemblyReference reference in GetAllReferences())
            {
                if (assemblyNamesMatchNoVersion(name, reference.AssemblyName))
                    return true;
            }

            return false;
        }
        
        static void addGlobalReference(FileInfo file)
        {
            Assembly assembly = tryLoadAssemblyFromFile(file.FullName);
            if (assembly != null)
            {
                // Uses the file's folder as the directory rather than the loaded assembly's
                // Location.
                LoadedAssemblyReference reference = new LoadedAssemblyReference(file.DirectoryName, assembly.FullName, assembly);
                mGlobalReferences.Add(reference);
            }
        }

        static Assembly tryLoadAssemblyFromFile(string fileName)
        {
            Assembly assembly = null;

            // Only these three load failures turn into null; any other exception propagates to the
            // caller.
            try { assembly = Assembly.LoadFrom(fileName); }
            catch (FileNotFoundException) { }
            catch (FileLoadException) { }
            catch (BadImageFormatException) { }

            return assembly;
        }

        static AssemblyName tryGetAssemblyName(string path)
        {
            AssemblyName name = null;

            // Reads the assembly identity from the file without loading it; the listed failures
            // yield null.
            try { name = AssemblyName.GetAssemblyName(path); }
            catch (ArgumentException) { }
            catch (IOException) { }
            catch (SecurityException) { }
            catch (BadImageFormatException) { }
            catch (OutOfMemoryException) { }

            return name;
        }

        static string getReferencePath(Assembly assembly)
        {
            FileInfo fileInfo = new FileInfo(assembly.Location);
            return fileInfo.DirectoryName;
        }

        /// <summary>
        /// Lets other classes in this assembly raise ReferencesChanged.
        /// </summary>
        internal static void RaiseReferencesChanged(EventArgs e)
        {
            OnReferencesChanged(e);
        }

        static void OnReferencesChanged(EventArgs e)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            EventHandler handler = ReferencesChanged;

            if (handler != null) handler(null, e);
        }
        #endregion // Utilities

        /// <summary>
        /// Hashes only the simple name, which stays consistent with Equals because equal names are
        /// part of what Equals requires.
        /// </summary>
        class VersionlessAssemblyNameComparer : IEqualityComparer<AssemblyName>
        {
            public VersionlessAssemblyNameComparer()
            {
            }

            public bool Equals(AssemblyName x, AssemblyName y)
            {
                return ActionAssemblyManager.assemblyNamesMatchNoVersion(x, y);
            }

            public int GetHashCode(AssemblyName obj)
            {
                return obj.Name.GetHashCode();
            }
        }

    }
}
