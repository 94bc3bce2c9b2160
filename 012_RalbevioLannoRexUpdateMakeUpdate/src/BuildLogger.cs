using System;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The log of a build: each line goes out through the project's WriteOutputText event,
	/// indented two spaces per level. The build's own nesting (ExtraIndentLevel) comes before
	/// the nesting that actions set through IUpdateLog (IndentLevel).
	/// </summary>
	internal class BuildLogger : IUpdateLog
	{
		private readonly UpdateProject mProject;
		private int mIndentLevel;

		public BuildLogger(UpdateProject project)
		{
			mProject = project;
		}

		public int ExtraIndentLevel { get; set; }

		/// <summary>
		/// Never below zero, so an extra Unindent has no effect.
		/// </summary>
		public int IndentLevel
		{
			get { return mIndentLevel; }
			set { mIndentLevel = Math.Max(0, value); }
		}

		public void Indent()
		{
			IndentLevel++;
		}

		public void Unindent()
		{
			IndentLevel--;
		}

		public string GetIndentHeader()
		{
			return new string(' ', (ExtraIndentLevel + mIndentLevel) * 2);
		}

		public void WriteLine(string message)
		{
			mProject.OnWriteOutputText(new WriteOutputTextEventArgs(GetIndentHeader() + message));
		}
	}
}
