using System;
using System.ComponentModel;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// What builders see of the project that holds their action (UpdateProject implements it).
	/// </summary>
	internal interface IActionProject
	{
		event PropertyChangedEventHandler PropertyChanged;

		BindingList<ProjectActionList> ActionLists { get; }

		DynamicActionAssemblyReferenceCollection DynamicActionAssemblyReferences { get; }

		TargetFramework DynamicActionTargetFramework { get; set; }

		bool EnableDynamicActionDebugging { get; set; }

		DotNetProjectResolver ProjectResolver { get; }

		string ApplicationName { get; }

		string PublicKey { get; }

		Version PublishVersion { get; }

		PublishVersionMode PublishVersionMode { get; }

		/// <summary>
		/// The version of the update being built (set while a build runs).
		/// </summary>
		Version BuildingUpdateVersion { get; }

		DateTime BuildingDateTime { get; }

		string GetRelativeOrAbsolutePath(string absolutePath);

		string ReconstructPath(string relativeOrAbsolutePath);
	}

	/// <summary>
	/// A builder that needs its project; UpdateActionInfo sets it before Initialize.
	/// </summary>
	internal interface IProjectReferenceActionBuilder
	{
		IActionProject Project { get; set; }
	}
}
