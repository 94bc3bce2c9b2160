using System.ComponentModel;
using Csla;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Job M10: the project's rules (UpdateRules, as UpdateProject registers them on its
    /// properties) report a broken rule per property, which the editor shows through
    /// IDataErrorInfo and BrokenRulesCollection.
    /// </summary>
    public class UpdateRulesTests
    {
        private class Settings : BusinessBase<Settings>
        {
            private string mName = string.Empty;

            public string Name
            {
                get { return mName; }
                set { mName = value; PropertyHasChanged("Name"); }
            }

            protected override void AddBusinessRules()
            {
                ValidationRules.AddRule(UpdateRules.StringRequired, "Name");
                ValidationRules.AddRule(UpdateRules.StringLength, new StringMaxLengthRuleArgs("Name", 5));
            }
        }

        [Fact]
        public void RequiredAndMaximumLengthAreReportedOnTheProperty()
        {
            var settings = new Settings();
            IDataErrorInfo errors = settings;

            settings.Name = " \u200B";
            Assert.False(settings.IsValid);
            Assert.Equal("Name", settings.BrokenRulesCollection[0].Property);
            Assert.NotEmpty(errors["Name"]);

            settings.Name = "abc";
            Assert.True(settings.IsValid);
            Assert.Empty(errors["Name"]);

            settings.Name = "abcdef";
            Assert.Single(settings.BrokenRulesCollection);
            Assert.Contains("5", errors["Name"]);
        }
    }
}
