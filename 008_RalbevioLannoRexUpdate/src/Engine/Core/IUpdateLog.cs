namespace Ralbevio.LannoRex.Update.Engine.Core
{
	/// <summary>
	/// An indented text log that actions, builds and background tasks write to.
	/// </summary>
	public interface IUpdateLog
	{
		void Indent();

		void Unindent();

		void WriteLine(string message);
	}
}
