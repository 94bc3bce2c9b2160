using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Microsoft.Win32;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// A file of the update package (SourceFileName) and the name it gets below the target folder.
	/// </summary>
	public class FileMappingInfo
	{
		public FileMappingInfo()
		{
		}

		public FileMappingInfo(string sourceFileName, string destinationFileName)
		{
			SourceFileName = sourceFileName;
			DestinationFileName = destinationFileName;
		}

		public string SourceFileName { get; set; }

		public string DestinationFileName { get; set; }
	}

	public class FileMappingInfoCollection : List<FileMappingInfo>
	{
	}

	/// <summary>
	/// One file of a patch folder action: the patch (or whole file) in the package, the file it
	/// makes below the target folder and the MD5 hash (Base64) of the result.
	/// </summary>
	public class PatchFileMappingInfo
	{
		public string TargetFileName { get; set; }

		public string PatchFileName { get; set; }

		public string TargetFileHash { get; set; }

		public bool UsesPatch { get; set; }
	}

	/// <summary>
	/// A namespace prefix used in the XPath of an XML action.
	/// </summary>
	public class NamespaceMappingInfo
	{
		public NamespaceMappingInfo()
		{
		}

		public NamespaceMappingInfo(string prefix, string namespaceUri)
		{
			Prefix = prefix;
			NamespaceUri = namespaceUri;
		}

		public string Prefix { get; set; }

		public string NamespaceUri { get; set; }
	}

	public class XmlAttributeInfo
	{
		public XmlAttributeInfo()
		{
		}

		public XmlAttributeInfo(string name, string value, string namespaceUri)
		{
			Name = name;
			Value = value;
			NamespaceUri = namespaceUri;
		}

		public string Name { get; set; }

		public string Value { get; set; }

		public string NamespaceUri { get; set; }
	}

	/// <summary>
	/// The reference an assembly is installed in the global assembly cache under.
	/// </summary>
	public class GacReferenceInfo
	{
		public GacReferenceType Type { get; set; }

		public string Identifier { get; set; }

		public string Description { get; set; }

		/// <summary>The folder of the file named by Identifier (Type File).</summary>
		public TargetFolderInfo IdentifierFolder { get; set; }
	}

	/// <summary>
	/// A parameter of a stored procedure. ValueText is converted to Type; an output value is stored
	/// in the shared property OutputPropertyName.
	/// </summary>
	public class DbParameterInfo
	{
		public DbParameterInfo()
		{
			Direction = ParameterDirection.Input;
		}

		public string Name { get; set; }

		public DbType Type { get; set; }

		public ParameterDirection Direction { get; set; }

		public int Size { get; set; }

		public bool IsNull { get; set; }

		public string ValueText { get; set; }

		public string OutputPropertyName { get; set; }

		public DbParameterInfo Clone()
		{
			return (DbParameterInfo)MemberwiseClone();
		}
	}

	/// <summary>
	/// A registry value as text: MultiString holds one string a line, Binary hex digits, DWord and
	/// QWord decimal numbers.
	/// </summary>
	public class RegistryValue
	{
		public RegistryValue()
		{
			ValueKind = RegistryValueKind.String;
			ValueText = string.Empty;
		}

		public string Name { get; set; }

		public RegistryValueKind ValueKind { get; set; }

		public string ValueText { get; set; }

		public static RegistryValue Create(RegistryValueKind kind)
		{
			RegistryValue value = new RegistryValue();
			value.ValueKind = kind;
			value.ValueText = ((kind == RegistryValueKind.DWord) || (kind == RegistryValueKind.QWord)) ? "0" : string.Empty;
			return value;
		}

		/// <summary>
		/// A copy of this value as another kind; throws when the text is not a value of that kind.
		/// </summary>
		public RegistryValue ConvertToKind(RegistryValueKind kind)
		{
			GetData(ValueText, kind);
			RegistryValue value = new RegistryValue();
			value.Name = Name;
			value.ValueKind = kind;
			value.ValueText = ValueText;
			return value;
		}

		/// <summary>
		/// The value to write to the registry for the text.
		/// </summary>
		public static object GetData(string text, RegistryValueKind kind)
		{
			text = text ?? string.Empty;
			switch (kind)
			{
				case RegistryValueKind.DWord:
					return unchecked((int)uint.Parse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture));
				case RegistryValueKind.QWord:
					return unchecked((long)ulong.Parse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture));
				case RegistryValueKind.MultiString:
					return text.Replace("\r\n", "\n").Split('\n');
				case RegistryValueKind.Binary:
					string hex = text.Replace(" ", string.Empty).Replace("-", string.Empty);
					if (hex.Length % 2 != 0)
						throw new FormatException();
					byte[] bytes = new byte[hex.Length / 2];
					for (int i = 0; i < bytes.Length; i++)
						bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					return bytes;
				case RegistryValueKind.String:
				case RegistryValueKind.ExpandString:
					return text;
				default:
					throw new FormatException();
			}
		}
	}

	public enum GacReferenceType
	{
		[ResourceFieldDisplayName("No reference")]
		None,
		/// <summary>Identifier is an opaque string naming the application.</summary>
		[ResourceFieldDisplayName("Opaque string")]
		AssemblyIdentity,
		/// <summary>Identifier is the key of the application under Add/Remove Programs.</summary>
		[ResourceFieldDisplayName("Installed program key")]
		RegistryKey,
		/// <summary>Identifier is a file in IdentifierFolder.</summary>
		[ResourceFieldDisplayName("File path")]
		File
	}

	public enum ServiceStartOptions
	{
		boot,
		system,
		auto,
		delayedAuto,
		demand,
		disabled
	}

	public enum ServiceErrorOptions
	{
		normal,
		severe,
		critical,
		ignore
	}

	public enum ServiceTypeOptions
	{
		own,
		share
	}

	public enum ShortcutInitialWindowState
	{
		Normal,
		Minimized,
		Maximized
	}

	public enum ExistingShortcutFoundBehavior
	{
		Replace,
		Skip,
		Abort
	}

	public enum MsiFailureBehavior
	{
		Abort,
		Continue
	}

	public enum MsiRollbackBehavior
	{
		LeaveAsInstalled,
		Uninstall
	}

	/// <summary>
	/// Where a connection string or data provider name comes from: the connectionStrings or
	/// appSettings section of a configuration file, or the value itself.
	/// </summary>
	public enum DataConnectionSource
	{
		ConnectionStringConfigSection,
		AppSettingsConfigSection,
		Direct
	}

	public enum DataReadFailureAction
	{
		UseDefaultValue,
		AbortUpdate
	}

	/// <summary>
	/// What an XML action does when its XPath selects more than one node.
	/// </summary>
	public enum XmlMultipleNodeBehavior
	{
		ActOnAll,
		ActOnFirst,
		ActOnLast,
		SkipAll,
		Abort
	}

	/// <summary>
	/// What InsertXmlElementAction does when the parent already has an element of the new name.
	/// </summary>
	public enum XmlElementExistsBehavior
	{
		/// <summary>Add the element anyway.</summary>
		Ignore,
		RemoveExistingElement,
		SkipAddingElement,
		Abort
	}

	public enum XmlNodePlacement
	{
		First,
		Last
	}

	/// <summary>
	/// Where a .NET installer comes from: included in the package (full or Web installer), or
	/// downloaded during the update from InstallerFileName.
	/// </summary>
	public enum InstallerSourceType
	{
		FullInstaller,
		WebInstaller,
		DownloadedInstaller
	}

	public enum FrameworkInstallerUIMode
	{
		/// <summary>The installer's standard interface.</summary>
		FullUI,
		/// <summary>The installer's passive interface.</summary>
		AutomaticUI,
		/// <summary>No installer interface; progress is shown as part of the update.</summary>
		IntegratedUI
	}

	public enum FrameworkRuntimeMode
	{
		Desktop,
		AspNetCore
	}

	public enum LibraryRegistrationMode
	{
		Auto,
		Use32Bit,
		Use64Bit
	}

	public enum SetSharedPropertyValueType
	{
		/// <summary>The text in NewValue.</summary>
		Default,
		Blank,
		UpdateVersion,
		ApplicationName,
		Directory,
		ProcessorType,
		PublishDateTime,
		Number,
		/// <summary>A list of strings, one a line of NewValue.</summary>
		TextList
	}

	public enum DynamicActionLanguage
	{
		CSharp,
		VBNet
	}

	public enum FileComparisonMode
	{
		Date,
		Content
	}
}
