// Stand-in for the Unity engine: Debug (log lines go to Engine.Log; drawing calls do nothing).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Engine.Write(Text(message));
		}

		/// <summary>
		/// The level is only a text prefix here, not Unity's separate log type.
		/// </summary>
		public static void LogWarning(object message)
		{
			Engine.Write("[Warning] " + Text(message));
		}

		public static void LogError(object message)
		{
			Engine.Write("[Error] " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Engine.Write("[Exception] " + exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}
	}
}
