using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Builder of a <see cref="PlaceholderAction"/>: an action whose type could not be loaded. It is
	/// always invalid and cannot be built; once the action's assembly is found it is replaced by the
	/// builder of the real action (ActionBuilderCollection.TryReplacePlaceholderAt).
	/// </summary>
	[PreserveVisibleNames]
	internal class PlaceholderActionBuilder : ActionBuilder
	{
		public new PlaceholderAction Action
		{
			get { return (PlaceholderAction)base.Action; }
		}

		public AssemblyName OriginalActionAssemblyName
		{
			get { return Action.OriginalActionAssemblyName; }
		}

		public string OriginalActionTypeName
		{
			get { return Action.OriginalActionTypeName; }
		}

		protected override void InitializeExistingAction()
		{
			DisplayText = OriginalActionTypeName;
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			errors.AddError(string.Format(CultureInfo.CurrentCulture, Resources.CannotValidatePlaceholder,
				Action.ReasonDescription ?? PlaceholderAction.GetReasonDescription(Action.Reason, null)));
		}

		public override void PrepareForBuild(BuildContext context)
		{
			throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.CannotBuildPlaceholder, OriginalActionTypeName));
		}

		/// <summary>
		/// Reads the kept XML into the real action; null, with the reason, when it still fails.
		/// </summary>
		public UpdateAction TryCreateOriginalAction(ActionSerializer serializer, out PlaceholderReason reason, out Exception exception)
		{
			reason = PlaceholderReason.Exception;
			exception = null;
			try
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(Action.OriginalActionContent)))
					return serializer.Deserialize(reader);
			}
			catch (Exception ex)
			{
				if ((ex is FileNotFoundException) || (ex is FileLoadException) || (ex is TypeLoadException))
					reason = PlaceholderReason.Assembly;
				else if (ex is InvalidOperationException)
					reason = PlaceholderReason.CreationFailed;
				exception = ex;
				return null;
			}
		}
	}
}
