using UnityEngine;

namespace RootMotion
{
	/// <summary>
	/// Logging methods for Final IK components.
	/// </summary>
	public static class Warning
	{
		/// <summary>
		/// One flag is shared by both overloads and every caller. After the first warning from
		/// anywhere, nothing more is logged until it is set back to false.
		/// </summary>
		public static bool logged;
		
		// Log warning only once, allow manually defining the logger method to point to
		public static void Log(string message, Logger logger, bool logInEditMode = false)
		{
			// In editor, log mode must allow logging in edit mode
            if (!logInEditMode && !Application.isPlaying) return;

			// Don't repeat logging
            if (logged) return;

			// A null logger still sets logged, so the one warning is used up without output.
			if (logger != null) logger(message);

            logged = true; // Mark as logged
		}

		public delegate void Logger(string message);
		
		// Log warning only once, allow pinging the transform
		public static void Log(string message, Transform context, bool logInEditMode = false)
		{
            // In editor, log mode must allow logging in edit mode
            if (!logInEditMode && !Application.isPlaying) return;

            // Don't repeat logging
            if (logged) return;
			
			// Passing context lets the editor select that transform when the message is clicked.
			Debug.LogWarning(message, context);
            logged = true; // Mark as logged
		}
	}
}
