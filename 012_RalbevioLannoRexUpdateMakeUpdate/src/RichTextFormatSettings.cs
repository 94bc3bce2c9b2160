#region Using Directives

using System;

#endregion

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Stores RichTextFormat settings for translations and placebacks.
	/// </summary>
	[Serializable]
	internal class RichTextFormatSettings
	{
		private readonly string mFontName;

		private readonly int mFontSize;

		private readonly bool mBold;

		private readonly bool mUnderline;

		private readonly bool mItalic;

		/// <summary>
		/// Initializes a new instance of the <see cref="RichTextFormatSettings"/> class with
		/// default settings.
		/// </summary>
		public RichTextFormatSettings()
		{
			this.mFontName = "Georgia";
			this.mFontSize = 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RichTextFormatSettings"/> class with
		/// the specified parameters.
		/// </summary>
		/// <param name="fontName">Font Name.</param>
		/// <param name="fontSize">Font Size.</param>
		/// <param name="bold">Refers if Font is bold.</param>
		/// <param name="underline">Refers if Font is underlined.</param>
		/// <param name="italic">Refers if Font is italicized.</param>
		public RichTextFormatSettings(string fontName, int fontSize, bool bold, bool underline, bool italic)
		{
			this.mFontName = fontName;
			this.mFontSize = fontSize;
			this.mBold = bold;
			this.mUnderline = underline;
			this.mItalic = italic;
		}

		/// <summary>
		/// Gets Font Name.
		/// </summary>
		public string FontName
		{
			get
			{
				return this.mFontName;
			}
		}

		/// <summary>
		/// Gets Font Size.
		/// </summary>
		public int FontSize
		{
			get
			{
				return this.mFontSize;
			}
		}

		/// <summary>
		/// Gets Font Bold refers if the Font is bold.
		/// </summary>
		public bool Bold
		{
			get
			{
				return this.mBold;
			}
		}

		/// <summary>
		/// Gets Font Italic refers if the Font is italicized.
		/// </summary>
		public bool Italic
		{
			get
			{
				return this.mItalic;
			}
		}

		/// <summary>
		/// Gets Font Underline refers if the Font is underlined.
		/// </summary>
		public bool Underline
		{
			get
			{
				return this.mUnderline;
			}
		}
	}
}
