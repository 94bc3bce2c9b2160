// Stands in for Visual Studio's WPF designer metadata API (Microsoft.Windows.Design.Metadata,
// ToolboxBrowsableAttribute, Features.FeatureAttribute): a table builder that keeps the attributes
// registered for each type and member.
using System;
using System.Collections.Generic;

namespace Microsoft.Windows.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ToolboxBrowsableAttribute : Attribute
    {
        public ToolboxBrowsableAttribute(bool browsable) { Browsable = browsable; }

        public bool Browsable { get; private set; }
    }
}

namespace Microsoft.Windows.Design.Features
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class FeatureAttribute : Attribute
    {
        public FeatureAttribute(Type featureProviderType) { FeatureProviderType = featureProviderType; }

        public Type FeatureProviderType { get; private set; }
    }

    public abstract class FeatureProvider
    {
    }
}

namespace Microsoft.Windows.Design.Metadata
{
    public delegate void AttributeCallback(AttributeCallbackBuilder builder);

    public interface IProvideAttributeTable
    {
        AttributeTable AttributeTable { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ProvideMetadataAttribute : Attribute
    {
        public ProvideMetadataAttribute(Type metadataProviderType) { MetadataProviderType = metadataProviderType; }

        public Type MetadataProviderType { get; private set; }
    }

    /// <summary>
    /// Attributes by type, then by member name ("" for the type itself).
    /// </summary>
    public sealed class AttributeTable
    {
        internal readonly Dictionary<Type, Dictionary<string, List<Attribute>>> Table = new Dictionary<Type, Dictionary<string, List<Attribute>>>();

        public IEnumerable<Attribute> GetCustomAttributes(Type type, string memberName)
        {
            Dictionary<string, List<Attribute>> members;
            List<Attribute> attributes;
            if (Table.TryGetValue(type, out members) && members.TryGetValue(memberName ?? "", out attributes))
                return attributes;
            return new Attribute[0];
        }

        internal void Add(Type type, string memberName, Attribute[] attributes)
        {
            Dictionary<string, List<Attribute>> members;
            if (!Table.TryGetValue(type, out members))
                Table[type] = members = new Dictionary<string, List<Attribute>>();
            List<Attribute> list;
            if (!members.TryGetValue(memberName, out list))
                members[memberName] = list = new List<Attribute>();
            list.AddRange(attributes);
        }
    }

    public sealed class AttributeCallbackBuilder
    {
        readonly AttributeTable mTable;

        internal AttributeCallbackBuilder(AttributeTable table, Type callbackType)
        {
            mTable = table;
            CallbackType = callbackType;
        }

        public Type CallbackType { get; private set; }

        public void AddCustomAttributes(params Attribute[] attributes)
        {
            mTable.Add(CallbackType, "", attributes);
        }

        public void AddCustomAttributes(string memberName, params Attribute[] attributes)
        {
            mTable.Add(CallbackType, memberName, attributes);
        }
    }

    public class AttributeTableBuilder
    {
        readonly AttributeTable mTable = new AttributeTable();
        readonly List<KeyValuePair<Type, AttributeCallback>> mCallbacks = new List<KeyValuePair<Type, AttributeCallback>>();

        public void AddCallback(Type type, AttributeCallback callback)
        {
            mCallbacks.Add(new KeyValuePair<Type, AttributeCallback>(type, callback));
        }

        public void AddCustomAttributes(Type type, params Attribute[] attributes)
        {
            mTable.Add(type, "", attributes);
        }

        public void AddCustomAttributes(Type ownerType, string memberName, params Attribute[] attributes)
        {
            mTable.Add(ownerType, memberName, attributes);
        }

        /// <summary>
        /// Runs the callbacks (the designer runs each when it first asks for its type).
        /// </summary>
        public AttributeTable CreateTable()
        {
            foreach (KeyValuePair<Type, AttributeCallback> callback in mCallbacks)
                callback.Value(new AttributeCallbackBuilder(mTable, callback.Key));
            mCallbacks.Clear();
            return mTable;
        }
    }
}
