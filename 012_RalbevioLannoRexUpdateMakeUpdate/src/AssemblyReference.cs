/*
 * Serializable record of an assembly's name and the directory its file sits in. Two records are
 * compared by name through AssemblyName.ReferenceMatchesDefinition, which lets collections spot
 * duplicates.
 */
using System;
using System.IO;
using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [Serializable()]
    internal class AssemblyReference
    {
        private string mDirectory;
        private AssemblyName mAssemblyName;

        public AssemblyReference(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // The directory is taken from the loaded assembly's file location.
            this.mDirectory = new FileInfo(assembly.Location).DirectoryName;
            this.mAssemblyName = assembly.GetName();
        }

        public AssemblyReference(string directory, string assemblyName)
        {
            this.mDirectory = directory;
            this.mAssemblyName = new AssemblyName(assemblyName);
        }

        public string Directory
        {
            get { return this.mDirectory; }
        }

        public AssemblyName AssemblyName
        {
            get { return this.mAssemblyName; }
        }

        public override bool Equals(object obj)
        {
            AssemblyReference otherReference = obj as AssemblyReference;

            // Only the names are compared, so two references to matching names in different
            // directories are equal.
            return otherReference != null && AssemblyName.ReferenceMatchesDefinition(this.mAssemblyName, otherReference.mAssemblyName);
        }

        public override int GetHashCode()
        {
            // The hash comes from the full display name, and is 0 when no name is held.
            return this.mAssemblyName != null ? this.mAssemblyName.FullName.GetHashCode() : default(int);
        }
    }
}
