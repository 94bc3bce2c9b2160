using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Writes an action as XML and reads it back. The element carries the action's <c>type</c> and
	/// <c>assembly</c> names and the <c>description</c>, <c>useCondition</c> and <c>condition</c> of its
	/// <see cref="ActionSerializationInfo"/>; each public property that can be read and written (and each
	/// public list property, which is filled in place) is a child element named after it, except those marked
	/// [XmlIgnore]. A value is text when its TypeConverter reads text (strings, numbers, enums, ...; byte[]
	/// as base64, DateTime and Version as XML text), a list is one <c>Item</c> element per item, any other
	/// object is its own properties the same way. <c>null="true"</c> marks null, and <c>type</c> an object
	/// whose type is not the declared one. Elements are written in the namespace given to the constructor
	/// (none when null) and read in any namespace.
	/// </summary>
	public class ActionSerializer
	{
		private readonly XNamespace mNamespace;

		public ActionSerializer(string xmlNamespace)
		{
			mNamespace = xmlNamespace ?? string.Empty;
		}

		public static XmlWriterSettings CreateWriterSettings()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			return settings;
		}

		public void Serialize(XmlWriter writer, UpdateAction action, string elementName, ActionSerializationInfo info)
		{
			Serialize(writer, action, elementName, info, action.GetType());
		}

		/// <summary>
		/// Writes the action as an action of type asType, with the properties of the action that asType
		/// also has. A placeholder writes the action it stands for.
		/// </summary>
		public void Serialize(XmlWriter writer, UpdateAction action, string elementName, ActionSerializationInfo info, Type asType)
		{
			XElement element;
			PlaceholderAction placeholder = action as PlaceholderAction;
			if (placeholder != null)
			{
				element = XElement.Parse(placeholder.OriginalActionContent);
				element.DescendantsAndSelf().Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
				foreach (XElement item in element.DescendantsAndSelf())
					item.Name = mNamespace + item.Name.LocalName;
				element.Name = mNamespace + elementName;
			}
			else
			{
				element = new XElement(mNamespace + elementName, new XAttribute("type", asType.FullName), new XAttribute("assembly", asType.Assembly.FullName));
				Dictionary<string, PropertyInfo> sourceProperties = getProperties(action.GetType());
				foreach (PropertyInfo property in getProperties(asType).Values)
				{
					PropertyInfo source;
					if (sourceProperties.TryGetValue(property.Name, out source) && property.PropertyType.IsAssignableFrom(source.PropertyType))
						element.Add(writeValue(mNamespace + property.Name, property.PropertyType, source.GetValue(action, null)));
				}
			}

			element.SetAttributeValue("description", info.Description);
			element.SetAttributeValue("useCondition", info.UseCondition ? "true" : null);
			element.SetAttributeValue("condition", string.IsNullOrEmpty(info.Condition) ? null : info.Condition);
			element.WriteTo(writer);
		}

		public UpdateAction Deserialize(XmlReader reader)
		{
			ActionSerializationInfo info;
			return Deserialize(reader, out info);
		}

		/// <summary>
		/// Reads the action element the reader is on (or before), leaving the reader on its end.
		/// A missing assembly throws FileNotFoundException or FileLoadException, a missing type
		/// TypeLoadException.
		/// </summary>
		public UpdateAction Deserialize(XmlReader reader, out ActionSerializationInfo info)
		{
			XElement element = read(reader, out info);
			Type type = resolveType((string)element.Attribute("type") + ", " + (string)element.Attribute("assembly"));
			if (!typeof(UpdateAction).IsAssignableFrom(type))
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "{0} is not an update action.", type.FullName));

			UpdateAction action = (UpdateAction)Activator.CreateInstance(type);
			readProperties(element, action);
			return action;
		}

		/// <summary>
		/// Reads the action element without creating the action: a placeholder that keeps it.
		/// </summary>
		public PlaceholderAction DeserializeAsPlaceholder(XmlReader reader, out ActionSerializationInfo info)
		{
			XElement element = read(reader, out info);
			return new PlaceholderAction(element.ToString(), (string)element.Attribute("type"), new AssemblyName((string)element.Attribute("assembly")));
		}

		private static XElement read(XmlReader reader, out ActionSerializationInfo info)
		{
			reader.MoveToContent();
			XElement element;
			using (XmlReader subtree = reader.ReadSubtree())
			{
				element = XElement.Load(subtree);
			}
			info = new ActionSerializationInfo((string)element.Attribute("description"), (string)element.Attribute("useCondition") == "true", (string)element.Attribute("condition") ?? string.Empty);
			return element;
		}

		private XElement writeValue(XName name, Type declaredType, object value)
		{
			XElement element = new XElement(name);
			if (value == null)
			{
				element.SetAttributeValue("null", "true");
				return element;
			}

			Type type = value.GetType();
			if (type != declaredType && type != Nullable.GetUnderlyingType(declaredType))
				element.SetAttributeValue("type", type.AssemblyQualifiedName);

			IList list = value as IList;
			if (isText(type))
			{
				if (value is byte[])
					element.Value = Convert.ToBase64String((byte[])value);
				else if (value is DateTime)
					element.Value = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
				else
					element.Value = (value is Version) ? value.ToString() : TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);
			}
			else if (list != null)
			{
				foreach (object item in list)
					element.Add(writeValue(mNamespace + "Item", getItemType(type), item));
			}
			else
			{
				foreach (PropertyInfo property in getProperties(type).Values)
					element.Add(writeValue(mNamespace + property.Name, property.PropertyType, property.GetValue(value, null)));
			}
			return element;
		}

		private static object readValue(XElement element, Type declaredType, object existing)
		{
			if ((string)element.Attribute("null") == "true")
				return null;

			string typeName = (string)element.Attribute("type");
			Type type = (typeName != null) ? resolveType(typeName) : (Nullable.GetUnderlyingType(declaredType) ?? declaredType);
			if (isText(type))
			{
				if (type == typeof(byte[]))
					return Convert.FromBase64String(element.Value);
				if (type == typeof(DateTime))
					return XmlConvert.ToDateTime(element.Value, XmlDateTimeSerializationMode.RoundtripKind);
				return (type == typeof(Version)) ? new Version(element.Value) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(element.Value);
			}

			if (typeof(IList).IsAssignableFrom(type))
			{
				Type itemType = getItemType(type);
				IList list = type.IsArray ? new ArrayList() : (IList)(existing ?? Activator.CreateInstance(type));
				list.Clear();
				foreach (XElement item in element.Elements())
					list.Add(readValue(item, itemType, null));
				if (!type.IsArray)
					return list;

				Array array = Array.CreateInstance(itemType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}

			object value = existing;
			if (value == null)
			{
				bool constructible = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
				value = constructible ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
			}
			readProperties(element, value);
			return value;
		}

		private static void readProperties(XElement element, object target)
		{
			Dictionary<string, PropertyInfo> properties = getProperties(target.GetType());
			foreach (XElement child in element.Elements())
			{
				PropertyInfo property;
				if (!properties.TryGetValue(child.Name.LocalName, out property))
					continue;

				bool settable = property.GetSetMethod() != null;
				object value = readValue(child, property.PropertyType, settable ? null : property.GetValue(target, null));
				if (settable)
					property.SetValue(target, value, null);
			}
		}

		/// <summary>
		/// The public properties written for a type, by name; a property hidden with "new" gives way to
		/// the one that hides it.
		/// </summary>
		private static Dictionary<string, PropertyInfo> getProperties(Type type)
		{
			Dictionary<string, PropertyInfo> properties = new Dictionary<string, PropertyInfo>();
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!properties.ContainsKey(property.Name) && property.CanRead && property.GetIndexParameters().Length == 0
					&& (property.GetSetMethod() != null || typeof(IList).IsAssignableFrom(property.PropertyType))
					&& !property.IsDefined(typeof(XmlIgnoreAttribute), true))
				{
					properties.Add(property.Name, property);
				}
			}
			return properties;
		}

		private static bool isText(Type type)
		{
			return type == typeof(byte[]) || type == typeof(DateTime) || type == typeof(Version) || TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string));
		}

		private static Type getItemType(Type listType)
		{
			if (listType.IsArray)
				return listType.GetElementType();
			PropertyInfo indexer = listType.GetProperty("Item", new Type[] { typeof(int) });
			return (indexer != null) ? indexer.PropertyType : typeof(object);
		}

		/// <summary>
		/// An assembly already loaded under the same simple name is used whatever its version (plug-in
		/// action assemblies are often loaded from a file); otherwise the assembly is loaded by name.
		/// </summary>
		private static Type resolveType(string assemblyQualifiedName)
		{
			return Type.GetType(assemblyQualifiedName, delegate(AssemblyName name)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (string.Equals(assembly.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase))
						return assembly;
				}
				return Assembly.Load(name);
			}, null, true);
		}
	}
}
