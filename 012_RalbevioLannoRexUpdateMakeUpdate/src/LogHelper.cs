using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Writes builders' lines to the build log of a <see cref="BuildContext"/>.
	/// </summary>
	internal static partial class LogHelper
	{
		public static void WriteLine(BuildContext context, string format, params object[] args)
		{
			context.Log.WriteLine(args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args));
		}

		public static void WriteLine(Ralbevio.LannoRex.Update.Engine.Core.IUpdateLog log, string format, params object[] args)
		{
			log.WriteLine(args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args));
		}

		/// <summary>
		/// Writes a heading and indents the lines after it until the returned section is disposed.
		/// </summary>
		public static IDisposable CreateLogSection(BuildContext context, string format, params object[] args)
		{
			WriteLine(context, format, args);
			context.Log.Indent();
			return new LogSection(context);
		}

		private sealed class LogSection : IDisposable
		{
			private BuildContext mContext;

			public LogSection(BuildContext context)
			{
				mContext = context;
			}

			public void Dispose()
			{
				if (mContext != null)
				{
					mContext.Log.Unindent();
					mContext = null;
				}
			}
		}
	}
}
