using System;
using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Represents a reference to an <see cref="Assembly" /> that is already loaded.
    /// </summary>
    internal class LoadedAssemblyReference : AssemblyReference
    {
        /// <summary>
        /// Never null; the constructor rejects null.
        /// </summary>
        private Assembly mAssembly;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadedAssemblyReference" /> class with a file name, display name, and
        /// an already-created <see cref="Assembly" /> instance.
        /// </summary>
        /// <param name="location">The location of the assembly reference.</param>
        /// <param name="assemblyName">The display name of the assembly reference.</param>
        /// <param name="assembly">An already-loaded <see cref="Assembly" />.</param>
        public LoadedAssemblyReference(string location, string assemblyName, Assembly assembly) : base(location, assemblyName)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            mAssembly = assembly;
        }

        /// <summary>
        /// Gets the <see cref="Assembly" /> referenced by this object.
        /// </summary>
        /// <returns>The <see cref="Assembly" /> referenced by this object.</returns>
        public System.Reflection.Assembly Assembly
        {
            get { return mAssembly; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object" /> is equal to the current <see cref="LoadedAssemblyReference" />.
        /// </summary>
        /// <param name="obj">The <see cref="Object" /> to compare with the current <see cref="LoadedAssemblyReference" />.</param>
        /// <returns><b>true</b> if the specified <see cref="Object" /> is not <b>null</b> and is equal to the current <see cref="LoadedAssemblyReference" />; otherwise, <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            LoadedAssemblyReference other = obj as LoadedAssemblyReference;
            // Equality depends only on the loaded Assembly, so two references with different
            // locations or display names but the same assembly are equal.
            return (other != null) && (mAssembly.Equals(other.mAssembly));
        }

        /// <summary>
        /// Returns a hash code for the current <see cref="LoadedAssemblyReference" />.
        /// </summary>
        /// <returns>A hash code for the current <see cref="LoadedAssemblyReference" />.</returns>
        public override int GetHashCode()
        {
            // The hash uses the same Assembly as Equals, so equal references hash alike.
            return mAssembly.GetHashCode();
        }
    }
}
