using System;
using System.Globalization;
using System.Reflection;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Stands in for an action that could not be created (its assembly or type is missing, or creating
	/// it failed). It keeps the action's XML, so that the action is written back unchanged and can be
	/// created again once its assembly is found. It cannot run.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "PlaceholderActionBuilder")]
	public class PlaceholderAction : UpdateAction
	{
		private readonly string mOriginalActionContent;
		private readonly string mOriginalActionTypeName;
		private readonly AssemblyName mOriginalActionAssemblyName;
		private PlaceholderReason mReason;
		private string mReasonDescription;

		internal PlaceholderAction(string originalActionContent, string originalActionTypeName, AssemblyName originalActionAssemblyName)
		{
			mOriginalActionContent = originalActionContent;
			mOriginalActionTypeName = originalActionTypeName;
			mOriginalActionAssemblyName = originalActionAssemblyName;
		}

		/// <summary>
		/// The action's element as it was read.
		/// </summary>
		public string OriginalActionContent
		{
			get { return mOriginalActionContent; }
		}

		public string OriginalActionTypeName
		{
			get { return mOriginalActionTypeName; }
		}

		public AssemblyName OriginalActionAssemblyName
		{
			get { return mOriginalActionAssemblyName; }
		}

		public PlaceholderReason Reason
		{
			get { return mReason; }
		}

		public string ReasonDescription
		{
			get { return mReasonDescription; }
		}

		public void SetReason(PlaceholderReason reason, string description)
		{
			mReason = reason;
			mReasonDescription = description;
		}

		public static string GetReasonDescription(PlaceholderReason reason, Exception exception)
		{
			string text;
			switch (reason)
			{
				case PlaceholderReason.Assembly:
					text = "The assembly that holds this action could not be found.";
					break;
				case PlaceholderReason.CreationFailed:
					text = "The action could not be created from its stored settings.";
					break;
				default:
					text = "An error occurred while loading the action.";
					break;
			}
			return (exception == null) ? text : string.Format(CultureInfo.CurrentCulture, "{0} {1}", text, exception.Message);
		}

		public override void Execute(UpdateContext context)
		{
			throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The action {0} could not be loaded, so it cannot run.", mOriginalActionTypeName));
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Why an action is a placeholder.
	/// </summary>
	public enum PlaceholderReason
	{
		/// <summary>Loading the action threw an exception.</summary>
		Exception,
		/// <summary>The action's type was found but the action could not be created from its settings.</summary>
		CreationFailed,
		/// <summary>The action's assembly (or its type in it) could not be found.</summary>
		Assembly
	}
}
