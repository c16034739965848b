// Stand-in for the Unity 3 engine (UnityEngine): PlayerPrefs kept in a file, Debug printing and
// Application, with the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>Kept in a file (playerprefs.txt in the working folder unless path is set), read at first use and written on each change.</summary>
	public static class PlayerPrefs
	{
		static string file = "playerprefs.txt";
		static Dictionary<string, int> values;

		public static string path
		{
			get { return file; }
			set { file = value; values = null; }
		}

		static Dictionary<string, int> load()
		{
			if (values != null) return values;
			values = new Dictionary<string, int>();
			if (File.Exists(file))
				foreach (var line in File.ReadAllLines(file))
				{
					int tab = line.LastIndexOf('\t');
					if (tab > 0) values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
				}
			return values;
		}

		static void save()
		{
			var lines = new List<string>();
			foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(file, lines);
		}

		public static bool HasKey(string key) { return load().ContainsKey(key); }

		public static int GetInt(string key)
		{
			int v;
			return load().TryGetValue(key, out v) ? v : 0;
		}

		public static void SetInt(string key, int value)
		{
			load()[key] = value;
			save();
		}

		public static void DeleteAll()
		{
			load().Clear();
			save();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static bool runInBackground;
		/// <summary>Set by Quit; the host ends its loop on it.</summary>
		public static bool quit_requested;

		public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
		public static void Quit() { quit_requested = true; }
	}
}
