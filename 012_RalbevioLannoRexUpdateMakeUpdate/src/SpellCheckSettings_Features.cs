using System;
using System.Collections;
using DataGridViewColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode;
using System.Collections.ObjectModel;
using DataGridViewAutoSizeColumnMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Keyoti.RapidSpell;


namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    public partial class SpellCheckSettings
    {
        /// <summary>
        /// Gets a value indicating the maximum word limit of the custom dictionary.
        /// </summary>
        public static int CustomDictionaryWordLimit
        {
            get { return mCustomDictionaryWordLimit; }
        }
        private const int mCustomDictionaryWordLimit = 5000;

        /// <summary>
        /// Places the settings in update-suspended mode, so that no settings are applied.
        /// <para>Call <see cref="ResumeUpdate"/> to continue updating.</para>
        /// </summary>
        public void SuspendUpdate()
        {
            // Suspension nests. Each SuspendUpdate needs a matching ResumeUpdate before changes
            // are pushed again.
            this.mSuspendLevel++;

            // push down suspension to any assigned RapidSpellAsYouType(s)
            if (this.mSuspendLevel == 1)
            {
                SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                {
                    ayt.RecheckTextOnPropertyChange = false;
                });
            }
        }

        /// <summary>
        /// Continues updating and synchronizes all spell checking properties to any currently assigned <see cref="RapidSpellChecker"/> or <see cref="RapidSpellAsYouType"/>.
        /// </summary>
        public void ResumeUpdate()
        {
            this.mSuspendLevel--;

            // Extra Resume calls are clamped to zero instead of going negative, and they trigger
            // no push.
            if (this.mSuspendLevel < 0)
            {
                this.mSuspendLevel = 0;
            }
            else if (this.mSuspendLevel == 0)
            {
                // Rechecking is turned back on before the full push, so the pushed values trigger
                // one recheck.
                SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                {
                    ayt.RecheckTextOnPropertyChange = true;
                });

                // push down up-to-date properties to any assigned spell checker(s)
                SpellCheckHelper.UpdateAllAsYouTypes(null);
                SpellCheckHelper.UpdateAllSpellCheckers(null);
            }
        }

        /// <summary>
        /// Duplicates the current instance to a new instance.
        /// </summary>
        /// <returns>A duplicate of the current instance.</returns>
        internal SpellCheckSettings CreateCopy()
        {
            // The shallow clone shares the autocorrect table and custom dictionary with the
            // original. Both are detached below.
            SpellCheckSettings copy = (SpellCheckSettings)this.MemberwiseClone();
            // The copy gets a null dictionary, so its CustomDictionary getter builds its own from
            // the same file path.
            copy.mCustomDictionary = null;
            // The level is reset and then raised to 1 directly. The copy is returned
            // suspended, so edits to it never reach the live checkers.
            copy.mSuspendLevel = 0;
            // When the source table is null, the copy still points to the same null, so a null
            // table is not shared as an object.
            if (this.mAutocorrectTable != null)
            {
                copy.mAutocorrectTable = new AutocorrectDictionary();
                foreach (DictionaryEntry entry in this.mAutocorrectTable)
                    copy.mAutocorrectTable.Add(entry.Key, entry.Value);
            }
            copy.mSuspendLevel = 1;
            return copy;
        }

        /// <summary>
        /// Applys the given copy.
        /// </summary>
        /// <param name="copy">The copy.</param>
        internal void ApplyCopy(SpellCheckSettings copy)
        {
            this.mUseAutocorrect = copy.mUseAutocorrect;
            // The table is refilled in place, so the instance already handed to the controls stays
            // valid. Both tables must be non-null here.
            this.mAutocorrectTable.Clear();
            foreach (DictionaryEntry entry in copy.mAutocorrectTable)
                this.mAutocorrectTable.Add(entry.Key, entry.Value);
            this.mCheckCompoundWords = copy.mCheckCompoundWords;
            this.mDictionary = copy.mDictionary;
            this.mFindCapitalizedSuggestions = copy.mFindCapitalizedSuggestions;
            this.mIgnoreXml = copy.mIgnoreXml;
            this.mLanguageType = copy.mLanguageType;
            this.mLookIntoHyphenatedText = copy.mLookIntoHyphenatedText;
            this.mSuggestSplitWords = copy.mSuggestSplitWords;
            this.mWarnForDuplicateWords = copy.mWarnForDuplicateWords;
            this.mAllowAnyCase = copy.mAllowAnyCase;
            this.mAllowMixedCase = copy.mAllowMixedCase;
            this.mUnderlineWhileTyping = copy.mUnderlineWhileTyping;
            this.mIgnoreCapitalizedWords = copy.mIgnoreCapitalizedWords;
            this.mIgnoreUrlsAndEmailAddresses = copy.mIgnoreUrlsAndEmailAddresses;
            this.mIgnoreWordsWithDigits = copy.mIgnoreWordsWithDigits;
            this.mUseCustomDictionary = copy.mUseCustomDictionary;

            // recreate the custom dictionary if we are using a different one
            if (this.mCustomDictionaryFile != copy.mCustomDictionaryFile)
            {
                this.mCustomDictionaryFile = copy.mCustomDictionaryFile;
                // This dictionary is built without the word limit, and no ListChanged handler is
                // attached, unlike the other creation points.
                this.mCustomDictionary = new Keyoti.RapidSpell.UserDictionary(this.mCustomDictionaryFile);
            }

            // Fields were set directly, bypassing the setters, so a single full push applies
            // everything. It is skipped while suspended.
            if (this.mSuspendLevel == 0)
            {
                SpellCheckHelper.UpdateAllSpellCheckers(null);
                SpellCheckHelper.UpdateAllAsYouTypes(null);
            }
        }

        #region SerializableAutocorrectCollection and its support

        /// <summary>
        /// Defines a serializable collection for use in serializing SpellCheckSettings.
        /// </summary>
        [Serializable()]
        public class SerializableAutocorrectCollection : Collection<DictionaryEntry>, IXmlSerializable
        {
            /// <summary>
            /// Gets a new instance of the <c>SerializableAutocorrectCollection</c> class.
            /// </summary>
            public SerializableAutocorrectCollection()
            {
            }

            public XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml(XmlReader reader)
            {
                if (reader == null)
                    throw new ArgumentNullException("reader");

                using (XmlReader subReader = reader.ReadSubtree())
                {
                    if (subReader.ReadToDescendant("Entry"))
                    {
                        do
                        {
                            string orig = subReader.GetAttribute("Original");
                            string repl = subReader.GetAttribute("Replacement");
                            // Missing attributes come back as null, so entries may have null keys
                            // or values. The SerializedAutocorrectTable setter drops null keys.
                            this.Add(new DictionaryEntry(orig, repl));
                        }
                        while (subReader.ReadToNextSibling("Entry"));
                    }
                }

                // This moves the outer reader past the element that was consumed through the
                // subtree, as IXmlSerializable requires.
                reader.Read();
            }

            public void WriteXml(XmlWriter writer)
            {
                foreach (DictionaryEntry entry in this)
                {
                    writer.WriteStartElement("Entry");
                    // The casts assume string keys and values. Any other type throws an
                    // InvalidCastException.
                    writer.WriteAttributeString("Original", (string)entry.Key);
                    writer.WriteAttributeString("Replacement", (string)entry.Value);
                    writer.WriteEndElement();
                }
            }
        }

        #endregion SerializableAutocorrectCollection and its support
    }
}
