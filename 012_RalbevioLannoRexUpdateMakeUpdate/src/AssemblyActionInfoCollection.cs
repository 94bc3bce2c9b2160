/*
 * Builds a read-only list of UpdateActionInfo for every public, concrete UpdateAction subclass in
 * the assembly that has a public parameterless constructor, except the base type and six named
 * action types. The list is filled once, in the constructor.
 */
using System;
using System.Reflection;
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class AssemblyActionInfoCollection : ReadOnlyCollection<UpdateActionInfo>
    {
        public AssemblyActionInfoCollection(Assembly assembly)
            : base(new System.Collections.Generic.List<UpdateActionInfo>())
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            Type actionType = typeof(Engine.Core.UpdateAction);
            // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be
            // loaded.
            Type[] types = assembly.GetTypes();
            foreach (Type t in types)
            {
                // GetConstructor with EmptyTypes finds only a public instance constructor that
                // takes no parameters.
                if (t.IsPublic &&
                    t != actionType &&
                    !t.IsAbstract &&
                    actionType.IsAssignableFrom(t) &&
                    t.GetConstructor(Type.EmptyTypes) != null &&
                    t != typeof(Engine.ComparedFolderAction) &&
                    t != typeof(Engine.InstallFramework4Action) &&
                    t != typeof(Engine.InstallFramework45Action) &&
                    t != typeof(Engine.InstallFramework46Action) &&
                    t != typeof(Engine.InstallFramework461Action) &&
                    t != typeof(Engine.InstallFramework462Action))
                {
                    Items.Add(new UpdateActionInfo(t));
                }
            }
        }
    }
}
