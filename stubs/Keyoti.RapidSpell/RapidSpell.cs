// Stands in for Keyoti RapidSpell's as-you-type checker, checker, user dictionary and text box,
// as the MakeUpdate editor (010, 012) uses them: every setting is kept so that the editor's
// spell-check options round-trip, but no text is checked and nothing is underlined.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Keyoti.RapidSpell
{
	/// <summary>A text box that an as-you-type checker can watch.</summary>
	public interface IAYTTextBox
	{
		bool Enabled { get; }
		bool ReadOnly { get; }
	}

	/// <summary>A text box with the spell-check context-menu settings.</summary>
	public class AYTTextBox : TextBox, IAYTTextBox
	{
		public ContextMenu ContextMenuDefault { get; set; }
		public bool GetFocusOnContextMenu { get; set; }
		public bool ShowCutCopyPasteContextMenu { get; set; }
		public bool ShowCutCopyPasteContextMenuStrip { get; set; }
		public int UnderlineYOffset { get; set; }
	}

	public enum LanguageType
	{
		ENGLISH,
	}

	public enum UnderlineStyle
	{
		Squiggle,
		Dotted,
	}

	/// <summary>The settings shared by the checker and the as-you-type checker.</summary>
	public class RapidSpellChecker
	{
		public UserDictionary userDictionary;
		public bool AllowAnyCase { get; set; }
		public bool AllowMixedCase { get; set; }
		public bool CheckCompoundWords { get; set; }
		public string DictFilePath { get; set; }
		public bool FindCapitalizedSuggestions { get; set; }
		public bool IgnoreURLsAndEmailAddresses { get; set; }
		public bool IgnoreWordsWithDigits { get; set; }
		public bool IgnoreXML { get; set; }
		public LanguageType LanguageParser { get; set; }
		public bool LookIntoHyphenatedText { get; set; }
		public bool SuggestSplitWords { get; set; }
		public bool WarnDuplicates { get; set; }
		public bool IgnoreCapitalizedWords { get; private set; }
		public bool IncludeUserDictionaryInSuggestions { get; private set; }

		public void SetIgnoreCapitalizedWords(bool value)
		{
			IgnoreCapitalizedWords = value;
		}

		public void SetIncludeUserDictionaryInSuggestions(bool value)
		{
			IncludeUserDictionaryInSuggestions = value;
		}

		public void SetUserDictionary(UserDictionary dictionary)
		{
			userDictionary = dictionary;
		}
	}

	/// <summary>The words a user added, kept in a file.</summary>
	public class UserDictionary
	{
		public delegate void ListChangedEventHandler(object sender, EventArgs e);

		public string dictFile;

		public event ListChangedEventHandler ListChanged;

		public UserDictionary(string fileName)
		{
			dictFile = fileName;
		}

		public UserDictionary(string fileName, int wordLimit)
			: this(fileName)
		{
		}

		/// <summary>Adds the dictionary's words (one a line in its file) to the list.</summary>
		public void ReadAll(ArrayList words)
		{
			if (File.Exists(dictFile))
				words.AddRange(File.ReadAllLines(dictFile));
		}

		/// <summary>Replaces the dictionary's words with the list's.</summary>
		public void SaveList(ArrayList words)
		{
			File.WriteAllLines(dictFile, (string[])words.ToArray(typeof(string)));
			ListChangedEventHandler handler = ListChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}

	/// <summary>The options of an as-you-type checker.</summary>
	public class AYTOptions
	{
		public bool Enabled { get; set; } = true;
		public UserDictionary UserDictionary { get; set; }
	}

	/// <summary>Checks a text box as the user types (here: keeps its settings only).</summary>
	public class RapidSpellAsYouType : Component
	{
		private AYTOptions mOptions = new AYTOptions();

		public AYTOptions Options
		{
			get { return mOptions; }
		}

		public RapidSpellChecker RapidSpellChecker { get; set; } = new RapidSpellChecker();
		public IAYTTextBox TextComponent { get; set; }
		public Hashtable AutoCorrectionMap { get; set; } = new Hashtable();
		public bool AutoCorrectEnabled { get; set; }
		public bool CheckAsYouType { get; set; } = true;
		public bool CheckDisabledTextBoxes { get; set; }
		public bool CheckReadOnlyTextBoxes { get; set; }
		public bool RecheckTextOnPropertyChange { get; set; }
		public bool ShowSuggestionsContextMenu { get; set; }
		public bool V2Parser { get; set; }
		public UnderlineStyle UnderlineStyle { get; set; }
		public string AddMenuText { get; set; }
		public string IgnoreAllMenuText { get; set; }
		public string RemoveDuplicateWordText { get; set; }
		public bool AllowAnyCase { get; set; }
		public bool AllowMixedCase { get; set; }
		public bool CheckCompoundWords { get; set; }
		public string DictFilePath { get; set; }
		public bool FindCapitalizedSuggestions { get; set; }
		public bool IgnoreCapitalizedWords { get; set; }
		public bool IgnoreURLsAndEmailAddresses { get; set; }
		public bool IgnoreWordsWithDigits { get; set; }
		public bool IgnoreXML { get; set; }
		public bool IncludeUserDictionaryInSuggestions { get; set; }
		public LanguageType LanguageParser { get; set; }
		public bool LookIntoHyphenatedText { get; set; }
		public bool SuggestSplitWords { get; set; }
		public bool WarnDuplicates { get; set; }

		public void RemoveTextComponent(IAYTTextBox textBox)
		{
			if (TextComponent == textBox)
				TextComponent = null;
		}

		public void ClearAllHighlights()
		{
		}

		public void ForceCheckAll()
		{
		}

		public void RepaintUnderlines()
		{
		}

		public void ResetIgnoredWords()
		{
		}
	}
}
