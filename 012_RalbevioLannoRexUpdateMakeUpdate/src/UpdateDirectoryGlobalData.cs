/*
 * Holds the per-application "no update" settings for an update directory: an application id plus a
 * plain and a rich display text, each with a list of translations. CreateForProject reads these
 * values from an UpdateProject, and the constructor normalizes them. Fields are set only in the
 * constructor and exposed only through getters. Equality compares all five values, and both
 * operators route through Equals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class UpdateDirectoryGlobalData : IEquatable<UpdateDirectoryGlobalData>
    {
        private Guid mApplicationId;
        private string mPlainNoUpdateDisplayText;
        private string mRichNoUpdateDisplayText;
        private ReadOnlyCollection<TranslatedTextItem> mTranslatedPlainNoUpdateDisplayTexts;
        private ReadOnlyCollection<TranslatedTextItem> mTranslatedRichNoUpdateDisplayTexts;

        /// <summary>
        /// Builds an instance from a project and throws ArgumentNullException for a null project.
        /// The plain text and its translations are always taken from the project. The rich ones are
        /// taken only when rich summaries are enabled; otherwise null is passed, which the
        /// constructor turns into an empty rich text.
        /// </summary>
        public static UpdateDirectoryGlobalData CreateForProject(UpdateProject project)
        {
            // The object cast keeps this a plain reference test, even if UpdateProject overloads
            // ==.
            if ((object)project == null) throw new ArgumentNullException("project");

            string richNoUpdateDisplayText;
            IList<TranslatedTextItem> translatedRichNoUpdateDisplayTexts;

            // The explicit == true means any value other than true, such as false, selects the
            // branch that drops the rich text.
            if (project.UseRichSummaries == true)
            {
                richNoUpdateDisplayText = project.RichNoUpdateDisplayText;
                translatedRichNoUpdateDisplayTexts = UpdateDirectory.GetTranslatedTextsFromTable(project.TranslatedRichNoUpdateDisplayTexts);
            }
            else
            {
                richNoUpdateDisplayText = null;
                translatedRichNoUpdateDisplayTexts = null;
            }

            return new UpdateDirectoryGlobalData(project.ApplicationId,
                                                 project.PlainNoUpdateDisplayText,
                                                 UpdateDirectory.GetTranslatedTextsFromTable(project.TranslatedPlainNoUpdateDisplayTexts),
                                                 richNoUpdateDisplayText,
                                                 translatedRichNoUpdateDisplayTexts);
        }


        public UpdateDirectoryGlobalData(Guid applicationId,                                          
                                         string plainNoUpdateDisplayText,
                                         IList<TranslatedTextItem> translatedPlainNoUpdateDisplayTexts,
                                         string richNoUpdateDisplayText,
                                         IList<TranslatedTextItem> translatedRichNoUpdateDisplayTexts)
        {

            mApplicationId = applicationId;

            // The ?? guarantees a non-null string whatever Sanitize returns. GetHashCode and
            // Equals depend on this, because they call methods on these fields and compare them
            // directly.
            mPlainNoUpdateDisplayText = XmlSanitizer.Sanitize(plainNoUpdateDisplayText) ?? string.Empty; 
            // Translation lists are stored in the form UpdateDirectory.CreateReadOnlyList
            // produces, so callers get read-only views.
            mTranslatedPlainNoUpdateDisplayTexts = UpdateDirectory.CreateReadOnlyList(translatedPlainNoUpdateDisplayTexts);

            mRichNoUpdateDisplayText = XmlSanitizer.Sanitize(richNoUpdateDisplayText) ?? string.Empty; 
            mTranslatedRichNoUpdateDisplayTexts = UpdateDirectory.CreateReadOnlyList(translatedRichNoUpdateDisplayTexts);
        }



        #region Properties



        public Guid ApplicationId
        {
            get
            {
                return mApplicationId;
            }
        }



        public string PlainNoUpdateDisplayText
        {
            get
            {
                return mPlainNoUpdateDisplayText;
            }
        }



        public ReadOnlyCollection<TranslatedTextItem> TranslatedPlainNoUpdateDisplayTexts
        {
            get
            {
                return mTranslatedPlainNoUpdateDisplayTexts;
            }
        }



        public string RichNoUpdateDisplayText
        {
            get
            {
                return mRichNoUpdateDisplayText;
            }
        }



        public ReadOnlyCollection<TranslatedTextItem> TranslatedRichNoUpdateDisplayTexts
        {
            get
            {
                return mTranslatedRichNoUpdateDisplayTexts;
            }
        }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            UpdateDirectoryGlobalData other = obj as UpdateDirectoryGlobalData;
            // The null cast makes this use the class's overloaded != operator. That operator
            // resolves a null side by reference checks alone and does not call back into Equals.
            if (other != (UpdateDirectoryGlobalData)null)
            {
                return Equals(other);
            }

            return false;
        }



        /// <summary>
        /// The hash uses only the id and the two strings, which Equals also requires to match, so
        /// equal instances always hash alike. With XOR, identical plain and rich texts cancel out.
        /// For example, when both are empty, the hash is just the id's hash.
        /// </summary>
        public override int GetHashCode()
        {
            return mApplicationId.GetHashCode() ^ mPlainNoUpdateDisplayText.GetHashCode() ^ mRichNoUpdateDisplayText.GetHashCode();
        }



        public bool Equals(UpdateDirectoryGlobalData other)
        {
            if ((object)other == null)
            {
                return false;
            }

            // compare values starting with those least likely to be different (for better performance)

            if (other.mApplicationId != mApplicationId)
            {
                return false;
            }



            if (other.mPlainNoUpdateDisplayText != mPlainNoUpdateDisplayText)
            {
                return false;
            }



            if (other.mRichNoUpdateDisplayText != mRichNoUpdateDisplayText)
            {
                return false;
            }



            // Translation lists are compared last, through UpdateDirectory.CompareTranslations,
            // after the cheaper field checks have all passed.
            if (UpdateDirectory.CompareTranslations(mTranslatedPlainNoUpdateDisplayTexts, other.mTranslatedPlainNoUpdateDisplayTexts) == false)
            {
                return false;
            }



            if (UpdateDirectory.CompareTranslations(mTranslatedRichNoUpdateDisplayTexts, other.mTranslatedRichNoUpdateDisplayTexts) == false)
            {
                return false;
            }



            return true;
        }



        /// <summary>
        /// Two nulls are equal, and exactly one null is unequal. Only when both sides are non-null
        /// does the comparison reach the value-based Equals.
        /// </summary>
        public static bool operator ==(UpdateDirectoryGlobalData x, UpdateDirectoryGlobalData y)
        {
            if ((object)x == null) return ((object)y == null);
            if ((object)y == null) return false;                

            return x.Equals(y);
        }



        public static bool operator !=(UpdateDirectoryGlobalData x, UpdateDirectoryGlobalData y)
        {
            return !(x == y);
        }

        #endregion

    }
}
