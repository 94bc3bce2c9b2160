namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A text per extra language of a project (a summary, a title or a no-update text).
	/// </summary>
	internal class TranslatedTextDictionary : TranslatedItemDictionary<string>
	{
		/// <summary>
		/// A working copy: changes do not touch the project.
		/// </summary>
		public TranslatedTextDictionary(UpdateProject project)
			: this(project, null)
		{
		}

		/// <summary>
		/// A text of the project, which reports a change of it as a change of the named property.
		/// </summary>
		public TranslatedTextDictionary(UpdateProject project, string isDirtyPropertyName)
			: base(project, isDirtyPropertyName)
		{
		}
	}
}
