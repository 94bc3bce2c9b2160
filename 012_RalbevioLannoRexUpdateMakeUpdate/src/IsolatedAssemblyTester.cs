/*
 * Inspects candidate assembly files inside a separate AppDomain, so the assemblies loaded for
 * reflection can be released by unloading that domain. The outer class creates the domain and a
 * marshal-by-reference tester inside it on first use, sends each query across the domain boundary,
 * and unloads the domain on Dispose or finalization. The tester loads each file with
 * Assembly.LoadFrom. It reports whether the file holds update actions with a palette item type,
 * contains a named UpdateAction type at a matching version, or how many instantiable IUpdateUI
 * implementations it defines. A resolve handler supplied by the caller lets the test domain find
 * the dependencies of the tested files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class IsolatedAssemblyTester : IDisposable
    {
        #region assemblytester class

        /// <summary>
        /// Derives from MarshalByRefObject, so the outer class holds a proxy and every call runs in
        /// the test domain; assemblies it loads stay in that domain.
        /// </summary>
        private class AssemblyTester : MarshalByRefObject
        {
            public AssemblyTester() { }

            /// <summary>
            /// Returns true only if the file loads, its action collection builds without a
            /// ReflectionTypeLoadException, and at least one action has a non-null palette item
            /// type. A failed load, no actions, or no action with a palette type each give false.
            /// </summary>
            public bool AssemblyContainsUpdateActions(string assemblyFileName)
            {
                var resolvingAssembly = tryLoadAssembly(assemblyFileName);
                if (resolvingAssembly != null)
                {
                    AssemblyActionInfoCollection actions;
                    try
                    {
                        actions = new AssemblyActionInfoCollection(resolvingAssembly);
                    }
                    catch (System.Reflection.ReflectionTypeLoadException)
                    {
                        return false;
                    }
                    if (actions.Count > 0)
                    {
                        foreach (UpdateActionInfo actionInfo in actions)
                        {
                            if (actionInfo.GetPaletteItemType() != null)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Reads the assembly name from the file without loading it, and loads the file only if
            /// that name matches the requested one at least by version, as ActionAssemblyManager
            /// decides. It then looks for an UpdateAction-assignable type whose full name equals
            /// typeName exactly.
            /// </summary>
            public bool AssemblyContainsActionType(string assemblyFileName, string typeName, string assemblyName)
            {
                var assName = tryGetAssemblyNameFromFile(assemblyFileName);
                if (assName != null && ActionAssemblyManager.AssemblyNamesMatchAtLeastVersion(assName, new AssemblyName(assemblyName)))
                {
                    var actionAssembly = tryLoadAssembly(assemblyFileName);
                    if (actionAssembly != null)
                    {
                        try
                        {
                            foreach (var t in actionAssembly.GetTypes())
                            {
                                if (
                                    typeof(UpdateAction).IsAssignableFrom(t)
                                    && t.FullName == typeName
                                    )
                                {
                                    return true;
                                }
                            }
                        }
                        catch (System.Reflection.ReflectionTypeLoadException)
                        {
                            return false;
                        }
                    }
                }
                return false;
            }

			/// <summary>
			/// Counts types that can be created as an IUpdateUI: top-level public (IsPublic is
			/// false for nested types), not abstract, not the interface itself, assignable to it,
			/// and with a public parameterless constructor. Returns -1 when the file cannot be
			/// loaded, so a caller can tell that apart from zero found.
			/// </summary>
			public int GetUpdateUICount(string assemblyFileName)
			{
				var resolvingAssembly = tryLoadAssembly(assemblyFileName);
				if(resolvingAssembly != null)
				{
					var resolvingType = typeof(IUpdateUI);
					int nrFound = 0;
                    try
                    {
                        foreach (Type t in resolvingAssembly.GetTypes())
                        {
                            if (
                                t.IsPublic
                                && t != resolvingType
                                && (!t.IsAbstract)
                                && resolvingType.IsAssignableFrom(t)
                                && t.GetConstructor(Type.EmptyTypes) != null
                                )
                            {
                                nrFound++;
                            }
                        }
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        // Only a single loader exception, of type TypeLoadException and with
                        // "Open" in its message, becomes the Error_OldIUpdateUI error. Every other
                        // case falls through to the bare throw, which keeps the original stack
                        // trace.
                        if (e.LoaderExceptions != null && e.LoaderExceptions.Length == 1 && e.LoaderExceptions[0] is System.TypeLoadException)
                        {
                            /* handle type load exception, which is throw if an interface derives from 
                             * IUpdateUI or IOpenDialogUI (or descendants) where the open generic is used
                             * for the type argument */
                            var tle = (TypeLoadException)e.LoaderExceptions[0];
                            if (tle.Message.IndexOf("Open", StringComparison.Ordinal) >= 0)
                            {
                                throw new InvalidOperationException(Resources.Error_OldIUpdateUI, e);
                            }
                        }
                        throw;
                    }
                    return nrFound;
				}
				return -1;
			}
            /// <summary>
            /// Returns null for the listed failures, so an unreadable or non-managed file counts as
            /// no match; other exceptions still propagate.
            /// </summary>
            private static AssemblyName tryGetAssemblyNameFromFile(string assemblyFileName)
            {
                try
                {
                    return AssemblyName.GetAssemblyName(assemblyFileName);
                }
                catch (ArgumentException) { }
                catch (IOException) { }
                catch (System.Security.SecurityException) { }
                catch (BadImageFormatException) { }
                catch (OutOfMemoryException) { }
                return null;
            }

            /// <summary>
            /// Same pattern: returns null for the listed load failures, and any other exception
            /// reaches the caller across the domain boundary.
            /// </summary>
            private static Assembly tryLoadAssembly(string fileName)
			{
				try
				{
					return Assembly.LoadFrom(fileName);
				}
				catch(FileNotFoundException) {}
                catch (FileLoadException) { }
				catch(BadImageFormatException){}
                catch (System.Security.SecurityException) { }
                catch (TypeLoadException) { }
				return null;
            }
        }
        
        #endregion


        /// <summary>
        /// Null before the first query and again after Dispose.
        /// </summary>
        private AppDomain mTestDomain;
        private AssemblyTester mTester;
        /// <summary>
        /// Kept so the same delegate can be detached before the domain is unloaded.
        /// </summary>
        private ResolveEventHandler mResolveHandler;

        /// <summary>
        /// Only stores the handler; no domain is created until a query needs one.
        /// </summary>
        public IsolatedAssemblyTester(ResolveEventHandler resolveHandler)
        {
            mResolveHandler = resolveHandler;
        }

        public bool AssemblyContainsUsableUpdateActions(string assemblyFileName)
        {
            ensureTester();
            return mTester.AssemblyContainsUpdateActions(assemblyFileName);
        }

        public bool AssemblyContainsActionType(string assemblyFileName, string typeName, string assemblyName)
        {
            ensureTester();
            return mTester.AssemblyContainsActionType(assemblyFileName, typeName, assemblyName);
        }

		/// <summary>
		/// An exception from the tester arrives here from the test domain. A FileNotFoundException
		/// for a file that exists is reported as the old-IUpdateUI error; otherwise it is rethrown
		/// unchanged.
		/// </summary>
		public int GetUpdateUICount(string assemblyFileName)
		{
            ensureTester();
            try
            {
                return mTester.GetUpdateUICount(assemblyFileName);
            }
            catch (FileNotFoundException)
            {
                if (File.Exists(assemblyFileName))
                {
                    /* this usually happens when the assembly defines an IUpdateUI
                     * interface with a bad type parameter, where the second argument
                     * uses the open generic; an open generic is then passed into
                     * every implementation of that interface, which is illegal,
                     * causing an exception */
                    throw new InvalidOperationException(Resources.Error_OldIUpdateUI);
                }
                throw;
            } 
		}

        /// <summary>
        /// Each public query calls this first. The domain must exist before the tester, because the
        /// tester is created inside it from this assembly's name and type name.
        /// </summary>
        void ensureTester()
        {
            if (mTestDomain == null)
            {
                // Created lazily and at most once until disposed. The resolve handler is attached
                // so the test domain can find dependencies of the tested files.
                // The base folder is given, as Mono would otherwise take the default domain's.
                mTestDomain = AppDomain.CreateDomain("AssemblyTests", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
                mTestDomain.AssemblyResolve += mResolveHandler;
            }
            if (mTester == null)
            {
                // CreateInstanceAndUnwrap loads this assembly into the test domain and returns a
                // proxy to the instance created there.
                mTester = (AssemblyTester)mTestDomain.CreateInstanceAndUnwrap(
                    typeof(AssemblyTester).Assembly.FullName,
                    typeof(AssemblyTester).FullName
                    );
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the domain has already been unloaded.
            GC.SuppressFinalize(this);
        }
        ~IsolatedAssemblyTester()
        {
            Dispose(false);
        }

        /// <summary>
        /// The field is cleared before unloading, so a second Dispose or the later finalizer finds
        /// no domain and does nothing. The disposing flag is not checked, so the finalizer path
        /// also detaches the handler and unloads the domain.
        /// </summary>
        private void Dispose(bool disposing)
        {
            var testDomain = mTestDomain;
            mTestDomain = null;
            if (testDomain != null)
            {
                if (mResolveHandler != null)
                {
                    testDomain.AssemblyResolve -= mResolveHandler;
                }
                AppDomain.Unload(testDomain);
            }
        }

        #endregion
    }
}
