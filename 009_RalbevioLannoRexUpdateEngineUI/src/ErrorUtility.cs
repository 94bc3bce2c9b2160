namespace Ralbevio.LannoRex.Update.Engine.UI
{
	using System.Text;

	using System;

	/// <summary>
	/// Handle how the error messages are presented to the user, from the
	/// Core into the UI layer.
	/// </summary>
	internal static class ErrorUtility
	{
		/// <summary>
		/// A null error gives an empty string. Each inner message goes on its own line, two spaces
		/// deeper per level: "outer", "  inner", "    innermost".
		/// </summary>
		internal static string GetMessageText( Exception error )
		{
			if ( error == null )
				return string.Empty;
			
			StringBuilder message = new StringBuilder( error.Message );
			int indent = 1;
			while ( error.InnerException != null )
			{
				error = error.InnerException;
				// Put each inner message on its own line, indented by its depth.
				message.AppendLine();
				message.Append( ' ', 2 * indent++ );
				message.Append( error.Message );
			}

			return message.ToString();
		}
	}
}
