/*
 * Keeps a set of spell-checking options and pushes each change to RapidSpell as-you-type and
 * checker instances through SpellCheckHelper, using delegates that read the current field values.
 * Each setter returns early when the value is unchanged, stores the field, and pushes only while
 * mSuspendLevel is zero. SuspendUpdate and ResumeUpdate raise and lower that counter, and when it
 * returns to zero every setting is pushed at once by calling the helper with null. Instances built
 * through the public constructor, which is the one XmlSerializer uses, start at level 1, so they
 * apply nothing until ResumeUpdate is called. The custom words dictionary is created lazily from
 * CustomDictionaryFile and rebuilt whenever that path changes.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Keyoti.RapidSpell;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Holds the spell checking settings.
    /// <para/>
    /// All properties are synchronized to their appropriate properties on <see cref="RapidSpellChecker" />
    /// and <see cref="RapidSpellAsYouType" />. Properties may be serialized via the <see cref="XmlSerializer"/>.
    /// </summary>
    /// <remarks>
    /// To suspend updates to children, use the <see cref="SuspendUpdate"/> method, and then resume later
    /// using the <see cref="ResumeUpdate"/> method.
    /// </remarks>
    [Serializable]
    public partial class SpellCheckSettings
    {
        #region Fields

        /// <summary>
        /// initializeDefaults does not assign this field, mCheckCompoundWords,
        /// mFindCapitalizedSuggestions or mAllowAnyCase, so they start false. Because the setters
        /// compare against these fields, setting a property to its current value pushes nothing.
        /// </summary>
        private bool mUseAutocorrect;
        /// <summary>
        /// Null until a table is assigned directly or through SerializedAutocorrectTable. While it
        /// is null, SerializedAutocorrectTable reads as an empty collection and CreateCopy leaves
        /// the copy's table null.
        /// </summary>
        private AutocorrectDictionary mAutocorrectTable;
        private bool mCheckCompoundWords;
        /// <summary>
        /// File name of the main dictionary. An empty string means no spell checking, and it also
        /// keeps UnderlineWhileTyping from turning on as-you-type checking.
        /// </summary>
        private string mDictionary;
        private bool mFindCapitalizedSuggestions;
        private bool mIgnoreXml;
        /// <summary>
        /// Stored as a plain int and cast to the RapidSpell LanguageType enum only when it is
        /// pushed.
        /// </summary>
        private int mLanguageType;
        private bool mLookIntoHyphenatedText;
        private bool mSuggestSplitWords;
        private bool mWarnForDuplicateWords;
        private bool mAllowAnyCase;
        private bool mAllowMixedCase;
        private bool mUnderlineWhileTyping;
        private bool mIgnoreCapitalizedWords;
        private bool mIgnoreUrlsAndEmailAddresses;
        private bool mIgnoreWordsWithDigits;
        private bool mUseCustomDictionary;
        /// <summary>
        /// Full path of the custom words file. By default it is a file inside the folder that
        /// initializeDefaults prepares.
        /// </summary>
        private string mCustomDictionaryFile;
        /// <summary>
        /// Built from mCustomDictionaryFile on demand. It is excluded from serialization and set to
        /// null in copies, so the CustomDictionary getter recreates it on first use.
        /// </summary>
        [NonSerialized]
        private UserDictionary mCustomDictionary;
        /// <summary>
        /// Nesting count for SuspendUpdate and ResumeUpdate; pushes happen only at zero. It is not
        /// part of the serialized data.
        /// </summary>
        [NonSerialized]
        private int mSuspendLevel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// With true the level stays 0 and setters push at once. With false, which the public
        /// constructor passes, the level starts at 1, and one ResumeUpdate call brings it to 0 and
        /// pushes every setting.
        /// </summary>
        internal SpellCheckSettings(bool isManuallyConstructing)
        {
            // if not manually constructing, suspend the update immediately,
            // so that changing of the properties doesn't apply their change
            // to a child that doesn't exist yet
            if (!isManuallyConstructing)
                this.mSuspendLevel = 1;
            // Defaults are written straight to the fields rather than through the properties, so
            // initialization never pushes anything, whatever the suspend level.
            this.initializeDefaults();
        }

        /// <summary>
        /// Gets a new instance of a <c>SpellCheckSettings</c> class.
        /// </summary>
        public SpellCheckSettings() : this(false) { }

        /// <summary>
        /// Initializes the settings to their defaults.
        /// </summary>
        private void initializeDefaults()
        {
            // find a dictionary that is a better default
            SpellCheckDictionary defaultSpellCheckDictionary = SpellCheckHelper.FindDefaultDictionary();
            // If SpellCheckHelper finds no default dictionary, the empty string leaves spell
            // checking off until a Dictionary is set.
            if (defaultSpellCheckDictionary != null)
                this.mDictionary = defaultSpellCheckDictionary.FileName;
            else
                this.mDictionary = string.Empty;

            // The defaults that are true are set here. LanguageType starts at 0, which is passed
            // through unchanged as the enum value when pushed.
            this.mIgnoreXml = true;
            this.mLanguageType = 0;
            this.mLookIntoHyphenatedText = true;
            this.mSuggestSplitWords = true;
            this.mWarnForDuplicateWords = true;
            this.mAllowMixedCase = true;
            this.mUnderlineWhileTyping = true;
            this.mIgnoreCapitalizedWords = true;
            this.mIgnoreUrlsAndEmailAddresses = true;
            this.mIgnoreWordsWithDigits = true;
            this.mUseCustomDictionary = true;

            // The custom words file lives in a fixed subfolder of the current user's local
            // application data folder.
            string customFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Northwind Labs\\LannoRex Update");
            if (!Directory.Exists(customFolder))
            {
                // Failures from I/O, permissions, or an invalid or unsupported path are swallowed
                // so that construction still succeeds. The file path below is set even when the
                // folder could not be created.
                try { Directory.CreateDirectory(customFolder); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                catch (ArgumentException) { }
                catch (NotSupportedException) { }
            }

            this.mCustomDictionaryFile = Path.Combine(customFolder, "CustomDictionary.txt");
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets whether AutoCorrect is enabled for the As-You-Type spell checking.
        /// </summary>
        [XmlIgnore()]
        public bool UseAutocorrect
        {
            get { return this.mUseAutocorrect; }
            set
            {
                // Returning early on an unchanged value avoids a needless push to every instance.
                // All the setters below follow the same compare, store, then push-if-not-suspended
                // pattern.
                if (value == this.mUseAutocorrect)
                    return;

                this.mUseAutocorrect = value;

                // While suspended, the new value is only stored. ResumeUpdate later pushes the
                // whole set through null-delegate helper calls.
                if (this.mSuspendLevel == 0)
                {
                    // The delegate reads the field rather than the setter's value, so it applies
                    // whatever is stored at the moment it runs.
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType asYouType)
                    {
                        asYouType.AutoCorrectEnabled = this.mUseAutocorrect;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the autocorrect dictionary for mispelled word replacements as correct by the user.
        /// </summary>
        [XmlIgnore()]
        public AutocorrectDictionary AutocorrectTable
        {
            get { return this.mAutocorrectTable;}
            set
            {
                // Casting both sides to object forces a reference comparison. Reassigning the same
                // table instance is ignored even if its contents changed, while a distinct table
                // with equal contents is still pushed.
                if ((object)value == (object)this.mAutocorrectTable)
                    return;
                
                this.mAutocorrectTable = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType asYouType)
                    {
                        // The as-you-type instances receive this table object itself as their
                        // AutoCorrectionMap.
                        asYouType.AutoCorrectionMap = this.mAutocorrectTable;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the autocorrect dictionary as a serializable collection.
        /// </summary>
        [XmlIgnore()]
        public SerializableAutocorrectCollection SerializedAutocorrectTable
        {
            get
            {
                // A new collection is built on every read, so edits to the returned collection
                // never reach the table. A null table reads as an empty collection.
                if (this.mAutocorrectTable != null)
                {
                    SerializableAutocorrectCollection serialCollection = new SerializableAutocorrectCollection();
                    foreach (DictionaryEntry entry in this.mAutocorrectTable)
                        serialCollection.Add(entry);
                    return serialCollection;
                }
                return new SerializableAutocorrectCollection();
            }
            set
            {
                // The existing table object is reused and cleared in place, so anything holding
                // the same reference sees the new contents. This setter pushes nothing to the
                // as-you-type instances.
                if (this.mAutocorrectTable != null)
                    this.mAutocorrectTable.Clear();
                else
                    this.mAutocorrectTable = new AutocorrectDictionary();

                // A null value leaves an empty but non-null table.
                if (value != null)
                {
                    foreach (DictionaryEntry entry in value)
                    {
                        // Entries whose key is not a string are skipped. Values are stored as they
                        // are, without a type check.
                        if (entry.Key is string)
                            this.mAutocorrectTable[(string)entry.Key] = entry.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether compound words are checked.
        /// </summary>
        [XmlIgnore()]
        public bool CheckCompoundWords
        {
            get { return this.mCheckCompoundWords; }
            set
            {
                if (value == this.mCheckCompoundWords)
                    return;
                
                this.mCheckCompoundWords = value;

                if (this.mSuspendLevel == 0)
                {
                    // This option goes to both kinds of instance. UseAutocorrect, AutocorrectTable
                    // and UnderlineWhileTyping go to as-you-type instances only.
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.CheckCompoundWords = this.mCheckCompoundWords;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.CheckCompoundWords = this.mCheckCompoundWords;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the dictionary used for the spell checking. Set to empty string to specify no spell checking.
        /// </summary>
        [XmlIgnore()]
        public string Dictionary
        {
            get { return this.mDictionary; }
            set
            {
                if (value == this.mDictionary)
                    return;

                this.mDictionary = value;

                if (this.mSuspendLevel == 0)
                {
                    // This passes null instead of a per-property delegate, the same calls
                    // ResumeUpdate makes. A dictionary change therefore takes the helper's full
                    // resynchronization path, which is also the only way CheckAsYouType can follow
                    // a change of Dictionary.
                    SpellCheckHelper.UpdateAllAsYouTypes(null);
                    SpellCheckHelper.UpdateAllSpellCheckers(null);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether capitalized suggestions are found.
        /// </summary>
        [XmlIgnore()]
        public bool FindCapitalizedSuggestions
        {
            get { return this.mFindCapitalizedSuggestions; }
            set
            {
                if (value == this.mFindCapitalizedSuggestions)
                    return;

                this.mFindCapitalizedSuggestions = value;
                
                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.FindCapitalizedSuggestions = this.mFindCapitalizedSuggestions;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.FindCapitalizedSuggestions = this.mFindCapitalizedSuggestions;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether XML markup tags will be ignored.
        /// </summary>
        [XmlIgnore()]
        public bool IgnoreXml
        {
            get { return this.mIgnoreXml; }
            set
            {
                if (value == this.mIgnoreXml)
                    return;
                
                this.mIgnoreXml = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.IgnoreXML = this.mIgnoreXml;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.IgnoreXML = this.mIgnoreXml;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of language being spell checked.
        /// </summary>
        [XmlIgnore()]
        public int LanguageType
        {
            get { return this.mLanguageType; }
            set
            {
                if (value == this.mLanguageType)
                    return;

                this.mLanguageType = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        // The int is cast without validation. In C# an out-of-range number becomes
                        // an undefined enum value rather than an error.
                        ayt.LanguageParser = (Keyoti.RapidSpell.LanguageType)this.mLanguageType;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.LanguageParser = (Keyoti.RapidSpell.LanguageType)this.mLanguageType;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not to look into both hyphenated words and the text in their individual parts.
        /// </summary>
        [XmlIgnore()]
        public bool LookIntoHyphenatedText
        {
            get { return this.mLookIntoHyphenatedText; }
            set
            {
                if (value == this.mLookIntoHyphenatedText)
                    return;
                
                this.mLookIntoHyphenatedText = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.LookIntoHyphenatedText = this.mLookIntoHyphenatedText;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.LookIntoHyphenatedText = this.mLookIntoHyphenatedText;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether spelling suggestions containing multiple words should be made.
        /// </summary>
        [XmlIgnore()]
        public bool SuggestSplitWords
        {
            get { return this.mSuggestSplitWords; }
            set
            {
                if (value == this.mSuggestSplitWords)
                    return;
                
                this.mSuggestSplitWords = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.SuggestSplitWords = this.mSuggestSplitWords;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.SuggestSplitWords = this.mSuggestSplitWords;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether duplicate words are flagged.
        /// </summary>
        [XmlIgnore()]
        public bool WarnForDuplicateWords
        {
            get { return this.mWarnForDuplicateWords; }
            set
            {
                if (value == this.mWarnForDuplicateWords)
                    return;
                
                this.mWarnForDuplicateWords = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.WarnDuplicates = this.mWarnForDuplicateWords;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.WarnDuplicates = this.mWarnForDuplicateWords;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether words with any case should be accepted as correct.
        /// </summary>
        [XmlIgnore()]
        public bool AllowAnyCase
        {
            get { return this.mAllowAnyCase; }
            set
            {
                if (value == this.mAllowAnyCase)
                    return;
                
                this.mAllowAnyCase = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.AllowAnyCase = this.mAllowAnyCase;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.AllowAnyCase = this.mAllowAnyCase;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether words with mixed case, ie CamelCase or WiKiWoRd, should be accepted as correct.
        /// </summary>
        [XmlIgnore()]
        public bool AllowMixedCase
        {
            get { return this.mAllowMixedCase; }
            set 
            {
                if (value == this.mAllowMixedCase)
                    return;
                
                this.mAllowMixedCase = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.AllowMixedCase = this.mAllowMixedCase;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.AllowMixedCase = this.mAllowMixedCase;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether misspelled words are underlined while typing. As-you-type checking is only active
        /// when a dictionary is set.
        /// </summary>
        [XmlAttribute()]
        public bool UnderlineWhileTyping
        {
            // Unlike the other properties, which are marked XmlIgnore, this one is marked
            // XmlAttribute, so XmlSerializer writes it as an attribute.
            get { return this.mUnderlineWhileTyping; }
            set
            {
                if (value == this.mUnderlineWhileTyping)
                    return;
                
                this.mUnderlineWhileTyping = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        // As-you-type checking needs both this flag and a non-empty dictionary.
                        // For example, a flag of true with Dictionary set to "" gives
                        // CheckAsYouType false.
                        ayt.CheckAsYouType = this.mUnderlineWhileTyping && !string.IsNullOrEmpty(this.mDictionary);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether words with a leading capital letter should be ignored during the spell check.
        /// </summary>
        [XmlIgnore()]
        public bool IgnoreCapitalizedWords
        {
            get { return this.mIgnoreCapitalizedWords; }
            set
            {
                if (value == this.mIgnoreCapitalizedWords)
                    return;
                
                this.mIgnoreCapitalizedWords = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.IgnoreCapitalizedWords = this.mIgnoreCapitalizedWords;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        // The checker takes this option through a method call rather than a
                        // property.
                        checker.SetIgnoreCapitalizedWords(this.mIgnoreCapitalizedWords);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether URLs and email addresses should be ignored while spell checking.
        /// </summary>
        [XmlIgnore()]
        public bool IgnoreUrlsAndEmailAddresses
        {
            get { return this.mIgnoreUrlsAndEmailAddresses; }
            set
            {
                if (value == this.mIgnoreUrlsAndEmailAddresses)
                    return;
                
                this.mIgnoreUrlsAndEmailAddresses = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.IgnoreURLsAndEmailAddresses = this.mIgnoreUrlsAndEmailAddresses;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.IgnoreURLsAndEmailAddresses = this.mIgnoreUrlsAndEmailAddresses;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether words containing numbers are to be ignored in the spell check.
        /// </summary>
        [XmlIgnore()]
        public bool IgnoreWordsWithDigits
        {
            get { return this.mIgnoreWordsWithDigits; }
            set
            {
                if (value == this.mIgnoreWordsWithDigits)
                    return;
                
                this.mIgnoreWordsWithDigits = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        ayt.IgnoreWordsWithDigits = this.mIgnoreWordsWithDigits;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.IgnoreWordsWithDigits = this.mIgnoreWordsWithDigits;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether custom words should be used by the spell checker.
        /// </summary>
        [XmlIgnore()]
        public bool UseCustomDictionary
        {
            get { return this.mUseCustomDictionary; }
            set
            {
                if (value == this.mUseCustomDictionary)
                    return;
                
                this.mUseCustomDictionary = value;

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        // The custom-dictionary switch maps to IncludeUserDictionaryInSuggestions
                        // on as-you-type instances and to SetIncludeUserDictionaryInSuggestions on
                        // checkers.
                        ayt.IncludeUserDictionaryInSuggestions = this.mUseCustomDictionary;
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        checker.SetIncludeUserDictionaryInSuggestions(this.mUseCustomDictionary);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the file name for the word exceptions to use for the custom dictionary
        /// </summary>
        [XmlIgnore()]
        public string CustomDictionaryFile
        {
            get { return this.mCustomDictionaryFile; }
            set
            {
                if (value == this.mCustomDictionaryFile)
                    return;
                
                this.mCustomDictionaryFile = value;

                // The handler is detached before the field is replaced, so the old dictionary no
                // longer calls back into this object.
                if (this.mCustomDictionary != null)
                    this.mCustomDictionary.ListChanged -= new UserDictionary.ListChangedEventHandler(this.mCustomDictionary_ListChanged);

                // The new dictionary is built even while updates are suspended, so
                // CustomDictionary returns the new file's dictionary immediately.
                this.mCustomDictionary = new Keyoti.RapidSpell.UserDictionary(this.mCustomDictionaryFile, CustomDictionaryWordLimit);
                this.mCustomDictionary.ListChanged += new UserDictionary.ListChangedEventHandler(this.mCustomDictionary_ListChanged);

                if (this.mSuspendLevel == 0)
                {
                    SpellCheckHelper.UpdateAllAsYouTypes(delegate(RapidSpellAsYouType ayt)
                    {
                        // Only instances with no user dictionary, or with one loaded from a
                        // different file, are switched. Instances already on this file keep their
                        // dictionary object.
                        if (ayt.Options.UserDictionary == null || ayt.Options.UserDictionary.dictFile != this.mCustomDictionaryFile)
                        {
                            ayt.Options.UserDictionary = this.mCustomDictionary;
                            ayt.RapidSpellChecker.userDictionary = this.mCustomDictionary;

                            // A full recheck runs only when RecheckTextOnPropertyChange is set.
                            // SuspendUpdate clears that flag and ResumeUpdate sets it again.
                            if (ayt.RecheckTextOnPropertyChange)
                                ayt.ForceCheckAll();
                        }
                    });

                    SpellCheckHelper.UpdateAllSpellCheckers(delegate(RapidSpellChecker checker)
                    {
                        // Checkers receive the new dictionary object with no file comparison.
                        checker.userDictionary = this.mCustomDictionary;
                    });
                }
            }
        }

        /// <summary>
        /// Gets the internal custom words dictionary.
        /// </summary>
        internal UserDictionary CustomDictionary
        {
            get
            {
                // The dictionary is created on first access because the field is not serialized
                // and copies set it to null. It gets the same ListChanged subscription as in the
                // CustomDictionaryFile setter.
                if (this.mCustomDictionary == null)
                {
                    this.mCustomDictionary = new Keyoti.RapidSpell.UserDictionary(this.mCustomDictionaryFile, CustomDictionaryWordLimit);
                    this.mCustomDictionary.ListChanged += new UserDictionary.ListChangedEventHandler(this.mCustomDictionary_ListChanged);
                }
                return this.mCustomDictionary;
            }
        }

        private void mCustomDictionary_ListChanged(object sender, EventArgs e)
        {
        }

        #endregion Properties
    }
}
