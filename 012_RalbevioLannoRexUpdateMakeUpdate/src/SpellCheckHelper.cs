using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Keyoti.RapidSpell;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal static class SpellCheckHelper
	{
		private static List<WeakReference> mSpellCheckers = new List<WeakReference>();
		private static List<AsYouTypeReference> mAsYouTypes = new List<AsYouTypeReference>();
		private static SpellCheckDictionary[] mDictionaries = new SpellCheckDictionary[]
		{
			new SpellCheckDictionary("DICT-EN-US-USEnglish.dict", Properties.Resources.SpellCheck_Dictionary_EnUs),
			new SpellCheckDictionary("DICT-EN-UK-UKEnglish.dict", Properties.Resources.SpellCheck_Dictionary_EnGb),
			new SpellCheckDictionary("DICT-EN-G-UK+US.dict", Properties.Resources.SpellCheck_Dictionary_EnUsGb),
			new SpellCheckDictionary("DICT-DA-DA-Danish.dict", Properties.Resources.SpellCheck_Dictionary_DaDa),
			new SpellCheckDictionary("DICT-NL-NL-Dutch.dict", Properties.Resources.SpellCheck_Dictionary_NlNl),
			new SpellCheckDictionary("DICT-FR-FR-French.dict", Properties.Resources.SpellCheck_Dictionary_FrFr),
			new SpellCheckDictionary("DICT-DE-DE-German.dict", Properties.Resources.SpellCheck_Dictionary_DeDe),
			new SpellCheckDictionary("DICT-EL-GR-Greek.dict", Properties.Resources.SpellCheck_Dictionary_ElGr),
			new SpellCheckDictionary("DICT-IT-IT-Italian.dict", Properties.Resources.SpellCheck_Dictionary_ItIt),
			new SpellCheckDictionary("DICT-NO-NO-Norwegian.dict", Properties.Resources.SpellCheck_Dictionary_NoNo),
			new SpellCheckDictionary("DICT-PT-PT-Portuguese.dict", Properties.Resources.SpellCheck_Dictionary_PtPt),
			new SpellCheckDictionary("DICT-PT-BR-BrazilianPortuguese.dict", Properties.Resources.SpellCheck_Dictionary_PtBr),
			new SpellCheckDictionary("DICT-ES-ES-Spanish.dict", Properties.Resources.SpellCheck_Dictionary_EsEs),
			new SpellCheckDictionary("DICT-DE-CH-SwissGerman.dict", Properties.Resources.SpellCheck_Dictionary_DeCh),
			new SpellCheckDictionary("DICT-EN-AU-Australian.dict", Properties.Resources.SpellCheck_Dictionary_EnAu),
			new SpellCheckDictionary("DICT-EN-CA-Canadian.dict", Properties.Resources.SpellCheck_Dictionary_EnCa),
		};
		private static List<KeyValuePair<WeakReference, WeakReference>> mActiveList = new List<KeyValuePair<WeakReference, WeakReference>>();


		public static void BeginSpellChecking(IAYTTextBox textBox)
		{
			if (textBox == null)
				throw new ArgumentNullException("textBox");

			// Entries whose text box and checker have both been collected are dropped before the
			// duplicate check.
			trimList();
			foreach (KeyValuePair<WeakReference, WeakReference> item in mActiveList)
			{
				// One as-you-type object per text box; calling this again for a registered box
				// does nothing.
				if ((item.Key.Target as IAYTTextBox) == textBox)
					// Exit if this text box alread exists
					return;
			}

			// Create a new RapidSpellAsYouType and TextBox association
			RapidSpellAsYouType asYouType = CreateAsYouType(textBox);
			// Both sides are weak references, so this list never keeps a text box or checker
			// alive.
			KeyValuePair<WeakReference, WeakReference> pair = new KeyValuePair<WeakReference, WeakReference>(new WeakReference(textBox), new WeakReference(asYouType));
			mActiveList.Add(pair);
		}

		public static void EndSpellChecking(IAYTTextBox textBox)
		{
			trimList();
			// Only the first matching entry is removed. A null textBox matches entries whose box
			// was collected but whose checker is still alive.
			for (int index = mActiveList.Count - 1; index >= 0; index--)
			{
				KeyValuePair<WeakReference, WeakReference> pair = mActiveList[index];
				if (pair.Key.Target == textBox)
				{
					RemoveAsYouType(pair.Value.Target as RapidSpellAsYouType);
					mActiveList.RemoveAt(index);
					break;
				}
			}
		}

		private static void trimList()
		{
			for (int index = mActiveList.Count - 1; index >= 0; index--)
			{
				KeyValuePair<WeakReference, WeakReference> pair = mActiveList[index];
				if (pair.Key.Target == null && pair.Value.Target == null)
				{
					// Remove if both of these items have been removed by the GC
					mActiveList.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Creates a new RapidSpellChecker object with settings similarity to those in the preferences settings.
		/// </summary>
		/// <returns></returns>
		/// <remarks>The returned <see cref="RapidSpellChecker"/> instance is shared, and additional instance information is preserved.
		/// Instance information such as <see cref="RapidSpellChecker.AllowMixedCase"/> can be changed by using the <see cref="UpdateAllSpellCheckers"/>
		/// method.</remarks>
		internal static RapidSpellChecker CreateSpellChecker()
		{
			// Lazily creates the one checker shared by every as-you-type object. It is not
			// synchronized, so callers are assumed to be on a single thread.
			if (mSpellChecker == null)
			{
				RapidSpellChecker spellChecker = new RapidSpellChecker();
				initializeSpellChecker(spellChecker);
				mSpellChecker = spellChecker;
			}
			return mSpellChecker;
		}
		private static RapidSpellChecker mSpellChecker;

		/// <summary>
		/// Gets the current <see cref="SpellCheckSettings"/> to be used in any <see cref="RapidSpellChecker"/> or <see cref="RapidSpellAsYouType"/> objects.
		/// </summary>
		/// <value>The <see cref="SpellCheckSettings"/> object.</value>
		public static SpellCheckSettings CurrentSettings
		{
			get
			{
				// A missing settings object is created and stored back into the preferences, so
				// later reads return the same instance.
				SpellCheckSettings settings = UserPreferences.GetUserPreferences().SpellCheckSettings;
				if (settings == null)
				{
					// Create new collection
					settings = new SpellCheckSettings(true);
					UserPreferences.GetUserPreferences().SpellCheckSettings = settings;
				}
				else
				{
					// Make sure the instance isn't in Suspend mode
					settings.ResumeUpdate();
				}

				// Initialize the AutocorrectTable
				if (settings.AutocorrectTable == null)
				{
					// A throwaway RapidSpellAsYouType supplies the library's built-in autocorrect
					// entries. They are copied once, and the user's table is kept from then on.
					Hashtable builtInMap = new RapidSpellAsYouType().AutoCorrectionMap;
					AutocorrectDictionary dictionary = new AutocorrectDictionary();
					foreach (DictionaryEntry entry in builtInMap)
						dictionary.Add(entry.Key, entry.Value);
					settings.AutocorrectTable = dictionary;
				}

				return settings;
			}
		}

		/// <summary>
		/// Creates a new RapidSpellAsYouType object with settings similarity to those in the preferences settings.
		/// </summary>
		/// <returns></returns>
		/// <remarks>The returned <see cref="RapidSpellAsYouType"/> instance is shared, and additional instance information is preserved.
		/// Instance information such as <see cref="RapidSpellAsYouType.AllowMixedCase"/> can be changed by using the <see cref="UpdateAllAsYouTypes"/>
		/// method.</remarks>
		internal static RapidSpellAsYouType CreateAsYouType(IAYTTextBox textBox)
		{
			RapidSpellAsYouType result = new RapidSpellAsYouType();
			result.RapidSpellChecker = CreateSpellChecker();

			initializeAsYouType(result, textBox);

			return result;
		}

		/// <summary>
		/// Removes the specified <see cref="RapidSpellAsYouType"/> object from being updated by the preference settings.
		/// </summary>
		/// <param name="asYouType">The <see cref="RapidSpellAsYouType"/> instance to remove.</param>
		internal static void RemoveAsYouType(RapidSpellAsYouType asYouType)
		{
			foreach (AsYouTypeReference reference in mAsYouTypes)
			{
				if (reference.AsYouType == asYouType)
				{
					// Remove the typing object from the references
					mAsYouTypes.Remove(reference);

					if (reference.TextBox != null)
					{
						// Clear the text component if the text box is still loaded
						try
						{
							reference.AsYouType.RemoveTextComponent(reference.TextBox);
						}
						catch (NullReferenceException)
						{
							//  Catch any "Object reference not set to an instance of an object" exceptions that arise from 
							//  accessing the NFilter.Nullify() method since the RapidSpellAsYouType class was signed with 
							//  a strong name and NFilter.Nullify is not.
						}
						catch (TargetInvocationException x) 
						{
							//  Find the root (inner-most) exception and ignore NullReferenceExceptions if it is one.
							while (true)
							{
								// Walk down nested TargetInvocationException wrappers so the check
								// below sees the innermost cause. Any other root cause is
								// rethrown, so only a NullReferenceException at the bottom is
								// swallowed.
								TargetInvocationException temp = x.InnerException as TargetInvocationException;
								if (temp != null)
									x = temp;
								else
									break;
							}

							if (!(x.InnerException is NullReferenceException))
								throw;
						}
					}

					try
					{
						// Detach RapidSpellChecker instance from RapidSpellAsYouType object
						reference.AsYouType.RapidSpellChecker = new RapidSpellChecker();
					}
					catch (NullReferenceException)
					{
						//  Catch any "Object reference not set to an instance of an object" exceptions that arise from 
						//  accessing the NFilter.Nullify() method since the RapidSpellAsYouType class was signed with 
						//  a strong name and NFilter.Nullify is not.
					}
					catch (TargetInvocationException x)
					{
						//  Find the root (inner-most) exception and ignore NullReferenceExceptions if it is one.
						while (true)
						{
							// Same unwrapping as above. Only a NullReferenceException at the
							// innermost level is ignored; any other exception propagates.
							TargetInvocationException temp = x.InnerException as TargetInvocationException;
							if (temp != null)
								x = temp;
							else
								break;
						}

						if (!(x.InnerException is NullReferenceException))
							throw;
					}

					break;
				}
			}
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable{T}"/> containing the existing <see cref="SpellCheckDictionary"/> instances.
		/// </summary>
		/// <value>The <see cref="IEnumerable{T}"/> containing the <see cref="SpellCheckDictionary"/> instances.</value>
		internal static IEnumerable<SpellCheckDictionary> Dictionaries
		{
			get
			{
				foreach (SpellCheckDictionary dictionary in mDictionaries)
					yield return dictionary;
			}
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable{T}"/> containing the installed <see cref="SpellCheckDictionary"/> instances.
		/// </summary>
		/// <value>The <see cref="IEnumerable{T}"/> containing the <see cref="SpellCheckDictionary"/> instances.</value>
		internal static IEnumerable<SpellCheckDictionary> AvailableDictionaries
		{
			get
			{
				foreach (SpellCheckDictionary dictionary in Dictionaries)
				{
					if (File.Exists(GenerateDictionaryPath(dictionary.FileName)))
						yield return dictionary;
				}
			}
		}

		/// <summary>
		/// Updates all the <see cref="RapidSpellChecker"/> objects created by this library using the current preference settings.
		/// </summary>
		/// <remarks>This method will not update <see cref="RapidSpellAsYouType"/> objects, only <see cref="RapidSpellChecker"/> objects.  Use the
		/// <see cref="UpdateAllAsYouTypes"/> method to update <see cref="RapidSpellAsYouType"/> objects.</remarks>
		internal static void UpdateAllSpellCheckers(Action<RapidSpellChecker> callback)
		{
			// The loop runs backwards so RemoveAt on a collected entry does not skip the next one.
			for (int i = mSpellCheckers.Count - 1; i >= 0; i--)
			{
				RapidSpellChecker sc = mSpellCheckers[i].Target as RapidSpellChecker;
				if (sc == null)
				{
					mSpellCheckers.RemoveAt(i);
					continue;
				}
				if (callback == null)
					updateSpellChecker(sc);
				else
					callback(sc);
			}
		}

		/// <summary>
		/// Updates all the <see cref="RapidSpellAsYouType"/> objects created by this library using the current preference settings.
		/// </summary>
		internal static void UpdateAllAsYouTypes(Action<RapidSpellAsYouType> callback)
		{
			for (int i = mAsYouTypes.Count - 1; i >= 0; i--)
			{
				RapidSpellAsYouType ayt = mAsYouTypes[i].AsYouType;
				IAYTTextBox textBox = mAsYouTypes[i].TextBox;

				// Unreference if the asYouType or textBox is null
				if ((ayt == null) || (textBox == null)) 
				{
					mAsYouTypes.RemoveAt(i);
					continue;
				}

				if (textBox != null)
				{
					if (callback != null)
						callback(ayt);
					else
						updateAsYouType(ayt);

					// A reset after each update reapplies the read-only, enabled and dictionary
					// rules to the box.
					ResetAsYouType(ayt, textBox);
				}
			}
		}

		internal static void ResetAsYouType(RapidSpellAsYouType asYouType, IAYTTextBox textBox)
		{
			// Only attach text components when code is actively spell checking
			asYouType.CheckAsYouType = false;

			// An existing component is left alone; the text box is attached only on the first
			// reset.
			if (asYouType.TextComponent == null)
				asYouType.TextComponent = textBox;

			asYouType.ResetIgnoredWords();
			asYouType.ClearAllHighlights();

			// Only attach text components when code is actively spell checking
			if (!textBox.ReadOnly && textBox.Enabled && CurrentSettings.UnderlineWhileTyping && !string.IsNullOrEmpty(CurrentSettings.Dictionary))
			{
				asYouType.CheckAsYouType = true;
				asYouType.ForceCheckAll();
				asYouType.RepaintUnderlines();
			}
		}

		/// <summary>
		/// Finds the default <see cref="SpellCheckDictionary"/> for the current culture.
		/// </summary>
		internal static SpellCheckDictionary FindDefaultDictionary()
		{
			return FindCultureDictionary(CultureInfo.CurrentCulture.Name, true);
		}

		/// <summary>
		/// Finds the default <see cref="SpellCheckDictionary"/> for the specified culture.
		/// </summary>
		internal static SpellCheckDictionary FindCultureDictionary(string cultureName, bool returnDefault)
		{
			SpellCheckDictionary first = null;
			SpellCheckDictionary secondChoice = null;
			string cultureWithoutSubCulture;
			// A name without a hyphen, such as "fr" or the empty invariant name, is used whole as
			// the base language.
			if (cultureName.IndexOf('-') >= 0)
				cultureWithoutSubCulture = cultureName.Substring(0, cultureName.IndexOf('-'));
			else
				cultureWithoutSubCulture = cultureName;

			foreach (SpellCheckDictionary dictionary in AvailableDictionaries)
			{
				if (first == null)
					first = dictionary;

				// An exact culture match, compared case-insensitively, wins at once. For example,
				// "de-CH" returns the Swiss German dictionary even if "de-DE" was seen earlier.
				if (String.Compare(dictionary.Culture, cultureName, StringComparison.OrdinalIgnoreCase) == 0)
					return dictionary;
				else if (secondChoice == null && dictionary.Culture.IndexOf('-') >= 0 &&
					String.Compare(dictionary.Culture.Substring(0, dictionary.Culture.IndexOf('-')), cultureWithoutSubCulture) == 0)
				{
					secondChoice = dictionary;
				}
			}

			// With returnDefault, an unmatched culture still gets the first installed dictionary.
			// Without it, the result is null. It is also null with returnDefault when no
			// dictionary file is installed at all.
			if (returnDefault)
				return secondChoice ?? first;
			else
				return secondChoice;
		}

		private static void initializeSpellChecker(RapidSpellChecker spellChecker)
		{
			if (spellChecker == null)
				throw new ArgumentNullException("spellChecker");

			// Collected entries are pruned while looking for a duplicate. A checker that is
			// already registered is neither added nor updated again.
			for (int index = mSpellCheckers.Count - 1; index >= 0; index--)
			{
				RapidSpellChecker sc = mSpellCheckers[index].Target as RapidSpellChecker;
				if (sc == spellChecker)
					return;
				if (sc == null)
					mSpellCheckers.RemoveAt(index);
			}

			mSpellCheckers.Add(new WeakReference(spellChecker));
			updateSpellChecker(spellChecker);
		}

		private static void initializeAsYouType(RapidSpellAsYouType asYouType, IAYTTextBox textBox)
		{
			initializeAsYouTypeCore(asYouType, new AsYouTypeReference(asYouType, textBox));
			ResetAsYouType(asYouType, textBox);
		}

		private static void initializeAsYouTypeCore(RapidSpellAsYouType asYouType, AsYouTypeReference reference)
		{
			if (asYouType == null)
				throw new ArgumentNullException("asYouType");

			// Registration is skipped for an already tracked object, and so are the defaults
			// below. A null asYouType is rejected before the list is touched.
			for (int index = mAsYouTypes.Count - 1; index >= 0; index--)
			{
				RapidSpellAsYouType existing = mAsYouTypes[index].AsYouType;
				if (existing == asYouType)
					return;

				if (existing == null)
					mAsYouTypes.RemoveAt(index);
			}

			mAsYouTypes.Add(reference);

			asYouType.IgnoreAllMenuText = Properties.Resources.SpellCheck_Menu_IgnoreAll;
			asYouType.AddMenuText = Properties.Resources.SpellCheck_Menu_AddToDictionary;
			asYouType.RemoveDuplicateWordText = Properties.Resources.SpellCheck_Menu_RemoveRepeat;
			asYouType.CheckDisabledTextBoxes = false;
			asYouType.CheckReadOnlyTextBoxes = false;
			asYouType.IncludeUserDictionaryInSuggestions = true;
			asYouType.V2Parser = true;
			asYouType.ShowSuggestionsContextMenu = true;
			// These defaults are overwritten by updateAsYouType from the user's settings right
			// after.
			asYouType.CheckAsYouType = true;
			asYouType.AutoCorrectEnabled = true;
			asYouType.UnderlineStyle = UnderlineStyle.Squiggle;

			updateAsYouType(asYouType);
		}

		private static void updateSpellChecker(RapidSpellChecker spellChecker)
		{
			SpellCheckSettings settings = CurrentSettings;

			spellChecker.CheckCompoundWords = settings.CheckCompoundWords;

			setDictionary(settings, delegate(string fileName) { spellChecker.DictFilePath = fileName; });
			spellChecker.FindCapitalizedSuggestions = settings.FindCapitalizedSuggestions;
			spellChecker.IgnoreXML = settings.IgnoreXml;
			spellChecker.LanguageParser = (LanguageType)settings.LanguageType;
			spellChecker.LookIntoHyphenatedText = settings.LookIntoHyphenatedText;
			spellChecker.SuggestSplitWords = settings.SuggestSplitWords;
			spellChecker.WarnDuplicates = settings.WarnForDuplicateWords;
			spellChecker.AllowAnyCase = settings.AllowAnyCase;
			spellChecker.AllowMixedCase = settings.AllowMixedCase;
			spellChecker.SetIgnoreCapitalizedWords(settings.IgnoreCapitalizedWords);
			spellChecker.IgnoreURLsAndEmailAddresses = settings.IgnoreUrlsAndEmailAddresses;
			spellChecker.IgnoreWordsWithDigits = settings.IgnoreWordsWithDigits;
			spellChecker.SetIncludeUserDictionaryInSuggestions(settings.UseCustomDictionary);

			// The user dictionary is applied last, after the inclusion flag.
			spellChecker.SetUserDictionary(settings.CustomDictionary);
		}

		private static void updateAsYouType(RapidSpellAsYouType asYouType)
		{
			SpellCheckSettings settings = CurrentSettings;

			// Rechecking is turned off while many properties change so the text is not rechecked
			// once per setter. The finally block restores the caller's flag even if a setter
			// throws. A single ForceCheckAll follows only when the flag was on.
			bool recheckText = asYouType.RecheckTextOnPropertyChange;
			try
			{
				// Prevent rechecking the text until all properties set
				asYouType.RecheckTextOnPropertyChange = false;

				asYouType.AutoCorrectEnabled = settings.UseAutocorrect;
				asYouType.CheckCompoundWords = settings.CheckCompoundWords;

				setDictionary(settings, delegate(string fileName) { asYouType.DictFilePath = fileName; });
				asYouType.FindCapitalizedSuggestions = settings.FindCapitalizedSuggestions;
				asYouType.IgnoreXML = settings.IgnoreXml;
				asYouType.LanguageParser = (LanguageType)settings.LanguageType;
				asYouType.LookIntoHyphenatedText = settings.LookIntoHyphenatedText;
				asYouType.SuggestSplitWords = settings.SuggestSplitWords;
				asYouType.WarnDuplicates = settings.WarnForDuplicateWords;
				asYouType.AllowAnyCase = settings.AllowAnyCase;
				asYouType.AllowMixedCase = settings.AllowMixedCase;

				// Underlining needs both the preference and a configured dictionary name. An empty
				// dictionary would otherwise flag every word.
				asYouType.CheckAsYouType = settings.UnderlineWhileTyping && !String.IsNullOrEmpty(settings.Dictionary);
				asYouType.IgnoreCapitalizedWords = settings.IgnoreCapitalizedWords;
				asYouType.IgnoreURLsAndEmailAddresses = settings.IgnoreUrlsAndEmailAddresses;
				asYouType.IgnoreWordsWithDigits = settings.IgnoreWordsWithDigits;
				asYouType.IncludeUserDictionaryInSuggestions = settings.UseCustomDictionary;
				asYouType.Options.UserDictionary = settings.CustomDictionary;
				// This is set after UserDictionary so the library's own options dialog stays
				// disabled.
				asYouType.Options.Enabled = false;

				AutocorrectDictionary autocorrectTable = settings.AutocorrectTable;
				if (autocorrectTable == null)
				{
					Hashtable builtInMap = new RapidSpellAsYouType().AutoCorrectionMap;
					autocorrectTable = new AutocorrectDictionary();
					foreach (DictionaryEntry entry in builtInMap)
						autocorrectTable.Add(entry.Key, entry.Value);

					settings.AutocorrectTable = autocorrectTable;
				}

				asYouType.AutoCorrectionMap = autocorrectTable;
			}
			finally
			{
				asYouType.RecheckTextOnPropertyChange = recheckText;
			}

			if (recheckText)
				asYouType.ForceCheckAll();
		}

		private static void setDictionary(SpellCheckSettings settings, Action<string> setCallback)
		{
			// First, attempt to set the dictionary normally
			bool success = false;
			try
			{
				setCallback(GenerateDictionaryPath(settings.Dictionary));
				success = true;
			}
			catch (IOException)
			{
			}
			catch (System.Security.SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}

			if (!success)
			{
				// If that fails, attempt to use the local culture
				try
				{
					// FindDefaultDictionary returns null only when no dictionary file is installed
					// next to the assembly.
					SpellCheckDictionary cultureDictionary = FindDefaultDictionary();
					if (cultureDictionary != null)
					{
						setCallback(GenerateDictionaryPath(cultureDictionary.FileName));
						success = true;
					}
				}
				catch (IOException)
				{
				}
				catch (System.Security.SecurityException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
					
			}

			if (!success)
			{
				// If that fails, then clear the dictionary path
				setCallback(String.Empty);
			}
		}

		internal static string GenerateDictionaryPath(string dictionary)
		{
			// A null or empty name gives an empty path rather than the assembly's directory.
			if (!string.IsNullOrEmpty(dictionary))
			{
				// Return the dictionary path
				return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), dictionary);
			}
			return string.Empty;
		}

		/// <summary>
		/// Holds both objects weakly so that tracking a box does not stop its form from being
		/// collected. Either property returns null once its target is gone.
		/// </summary>
		private class AsYouTypeReference
		{
			public AsYouTypeReference(RapidSpellAsYouType asYouType, IAYTTextBox textBox)
			{
				mAsYouType = new WeakReference(asYouType);
				mOwner = new WeakReference(textBox);
			}

			private WeakReference mAsYouType;
			private WeakReference mOwner;

			public RapidSpellAsYouType AsYouType
			{
				get
				{
					return (RapidSpellAsYouType)mAsYouType.Target;
				}
			}

			public IAYTTextBox TextBox
			{
				get
				{
					return mOwner.Target as IAYTTextBox;
				}
			}
		}
	}
}
