// Stand-in for Unity's Debug (UnityEngine): prints with the level, keeps the lines and the error count for tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		private static readonly object gate = new object();

		public static List<string> Lines { get; } = new List<string>();
		public static int ErrorCount { get; private set; }
		public static int WarningCount { get; private set; }

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { WarningCount++; Write("Warning", message); }
		public static void LogError(object message) { ErrorCount++; Write("Error", message); }
		public static void LogException(Exception exception) { ErrorCount++; Write("Exception", exception); }

		/// <summary>
		/// DrawLine has an empty body in this stub, so nothing is drawn, whereas Unity draws the
		/// line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		private static void Write(string level, object message)
		{
			string line = "[" + level + "] " + message;
			lock (gate) Lines.Add(line);
			Console.WriteLine(line);
		}

		internal static void Reset()
		{
			lock (gate) Lines.Clear();
			ErrorCount = 0;
			WarningCount = 0;
		}
	}
}
