using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalvabex.Core
{
	/// <summary>
	/// Keeps, per log type, the names of the processes that are running (added when one starts,
	/// removed when it ends) in a file, so they outlive the app.
	/// </summary>
	public static class LogManager
	{
		public enum LogType
		{
			TEXTURE,
			PUSH,
			AllClientProcessing,
		}

		private static string filePath(LogType type)
		{
			return Path.Combine(Application.persistentDataPath, "log", type + ".log");
		}

		private static List<string> read(LogType type)
		{
			string path = filePath(type);
			return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
		}

		private static void write(LogType type, List<string> logs)
		{
			string path = filePath(type);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, logs);
		}

		/// <summary>
		/// ログを追加する
		/// </summary>
		public static void AddLog(LogType type, string log)
		{
			List<string> logs = read(type);
			logs.Add(log);
			write(type, logs);
		}

		/// <summary>
		/// ログを削除する (one entry; nothing when it is not there)
		/// </summary>
		public static void RemoveLog(LogType type, string log)
		{
			List<string> logs = read(type);
			if (logs.Remove(log))
			{
				write(type, logs);
			}
		}
	}
}
