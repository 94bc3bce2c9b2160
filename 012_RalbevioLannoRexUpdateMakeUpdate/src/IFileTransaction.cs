using System;
using System.IO;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A write to a file that takes effect only when committed (see <see cref="LockedFile.BeginTransaction"/>).
	/// </summary>
	internal interface IFileTransaction : IDisposable
	{
		Stream Stream { get; }

		void Commit();

		void Rollback();
	}
}
