/*
 * Checks that a CheckFileExistsAction builder with no file name reports that as its single
 * validation error, and that once the file name is filled in and the builder is invalidated, the
 * error clears, the events fire the expected number of times and the display text shows the file
 * and property names.
 */
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;
using Resources = Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources;

namespace Ralbevio.LannoRex.Update.Tests
{
	/// <summary>
	/// The design side of adding an action: a builder reports and
	/// clears its action's validation errors as the action list sees them.
	/// </summary>
	public class ActionDesignTests
	{
		[Fact]
		public void EmptyRequiredFieldIsReportedAndFixingItClearsTheError()
		{
			var builder = new CheckFileExistsActionBuilder();
			builder.Initialize(new CheckFileExistsAction { PropertyName = "Exists" }, true);
			int validChanges = 0, actionChanges = 0;
			builder.IsValidChanged += delegate { validChanges++; };
			builder.ActionChanged += delegate { actionChanges++; };

			builder.ValidateAction();
			Assert.False(builder.IsValid);
			Assert.Equal(Resources.ReadFileVersionActionBuilder_NoFileName, Assert.Single(builder.ValidationErrors).ErrorText);

			builder.Action.FileName = "setup.exe";
			builder.Invalidate();
			Assert.True(builder.IsValid);
			Assert.Empty(builder.ValidationErrors);
			// Across both phases IsValidChanged must fire twice, once for each flip of IsValid,
			// while ActionChanged fires only once.
			Assert.Equal(2, validChanges);
			Assert.Equal(1, actionChanges);
			Assert.Equal(string.Format(Resources.CheckFileExistsActionBuilder_DefaultDisplayText, "setup.exe", "Exists"), builder.DisplayText);
		}
	}
}
