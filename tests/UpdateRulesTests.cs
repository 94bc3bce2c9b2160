using System.ComponentModel;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The rules UpdateProject registers on its properties (UpdateRules) report a broken
    /// rule on the property, which the editor shows through IDataErrorInfo.
    /// </summary>
    public class UpdateRulesTests
    {
        [Fact]
        public void RequiredAndMaximumLengthAreReportedOnTheProjectsProperties()
        {
            UpdateProject project = UpdateProject.NewUpdateProject(null);
            try
            {
                IDataErrorInfo errors = project;

                // Only characters that trim away count as no name.
                project.ApplicationName = " \u200B";
                Assert.NotEmpty(errors["ApplicationName"]);
                project.ApplicationName = "App";
                Assert.Empty(errors["ApplicationName"]);

                project.UpdateType = UpdateType.CustomUpdater;
                project.CustomUpdaterArguments = new string('a', 2004);
                Assert.NotEmpty(errors["CustomUpdaterArguments"]);
                project.CustomUpdaterArguments = new string('a', 2003);
                Assert.Empty(errors["CustomUpdaterArguments"]);
            }
            finally
            {
                project.Dispose();
            }
        }
    }
}
