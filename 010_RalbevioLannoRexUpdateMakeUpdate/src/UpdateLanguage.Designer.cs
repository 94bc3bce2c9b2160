using System;
using System.Globalization;
using Keyoti.RapidSpell;
using System.Security.Policy;
using System.Resources;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    class CultureListItemWrapper
    {
        public CultureInfo Culture;
        public CultureListItemWrapper(CultureInfo culture)
        {
            Culture = culture;
        }
        public override string ToString()
        {
            return Culture.DisplayName;
        }
        public override bool Equals(object obj)
        {
            CultureListItemWrapper wrapper = obj as CultureListItemWrapper;
            if (wrapper != null)
            {
                return (string.Compare(Culture.Name, wrapper.Culture.Name, StringComparison.OrdinalIgnoreCase) == 0);
            }
            else
            {
                return base.Equals(obj); //not equal!
            }
        }
        public override int GetHashCode()
        {
            return Culture.Name.GetHashCode();
        }
    }
    class CultureListSpecialItem
    {
        private string mDisplayText;
        public CultureListSpecialItem(string displayText)
        {
            mDisplayText = displayText;
        }
        public override string ToString()
        {
            return mDisplayText;
        }
        public static CultureListSpecialItem DefaultLanguageItem = 
            new CultureListSpecialItem(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Properties.Resources.UpdateLanguage_Default_Format,
                    CultureInfo.GetCultureInfo("en-US").DisplayName));
    }
}
