using System;
using System.Drawing;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Xunit;
using Resources = Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources;

namespace Ralbevio.LannoRex.Update.Tests
{
	/// <summary>
	/// The design side of job M5: the class library's resources load, and a builder reports and
	/// clears its action's validation errors as the action list sees them.
	/// </summary>
	public class ActionDesignTests
	{
		[Fact]
		public void LibraryResourcesLoadAStringAndAnImage()
		{
			Assert.Equal("Files and folders", Resources.ActionCategory_FilesAndFolders);
			Assert.Equal("Patch file: {0}", Resources.PatchFileActionBuilder_DefaultDisplayText);
			using (Bitmap image = Resources.CheckFileExists)
				Assert.Equal(new Size(16, 16), image.Size);
		}

		[Fact]
		public void EmptyRequiredFieldIsReportedAndFixingItClearsTheError()
		{
			var builder = new FileNameActionBuilder();
			builder.Initialize(new FileNameAction(), true);
			int validChanges = 0, actionChanges = 0;
			builder.IsValidChanged += delegate { validChanges++; };
			builder.ActionChanged += delegate { actionChanges++; };

			builder.ValidateAction();
			Assert.False(builder.IsValid);
			Assert.Equal(FileNameActionBuilder.NoFileName, Assert.Single(builder.ValidationErrors).ErrorText);
			Assert.Equal(1, validChanges);

			((FileNameAction)builder.Action).FileName = "setup.exe";
			builder.SetActionDirty();
			Assert.True(builder.IsValid);
			Assert.Empty(builder.ValidationErrors);
			Assert.Equal(2, validChanges);
			Assert.Equal(1, actionChanges);
		}

		public class FileNameAction : UpdateAction
		{
			public string FileName { get; set; }

			public override void Execute(UpdateContext context)
			{
			}

			public override void RollbackExecute(UpdateContext context)
			{
			}
		}

		private class FileNameActionBuilder : ActionBuilder
		{
			public const string NoFileName = "No file name is set.";

			protected override void ValidateActionCore(ValidationErrorCollection errors)
			{
				if (string.IsNullOrEmpty(((FileNameAction)Action).FileName))
					errors.AddError(NoFileName);
			}
		}
	}
}
