using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start does, with its own PlayerPrefs file and a fixed seed, and plays commands.</summary>
public static class play
{
	public static string prefs = Path.Combine(Path.GetTempPath(), "game_tests_playerprefs.txt");

	public static gamefield start(bool keep_save = false)
	{
		Engine.reset();
		if (!keep_save) File.Delete(prefs);
		PlayerPrefs.path = prefs;
		UnityEngine.Random.seed = 1;
		gamefield.max_level = 0;
		gamefield.current_level = 0;
		foreach (var f in typeof(hint_system).GetFields(BindingFlags.Static | BindingFlags.Public))
			f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : 0);
		currentData.rating = new rating();
		scene.build();
		Engine.run_seconds(2);
		return gamefield.instance;
	}

	/// <summary>A new game with the tutorial skipped.</summary>
	public static gamefield board()
	{
		var f = start();
		cmd("press skip_tutorial", "wait 1");
		return f;
	}

	public static map_screen map { get { return manager.instance.map_js; } }
	public static shop shop { get { return manager.instance.shop_js; } }

	/// <summary>Seconds left on the clock.</summary>
	public static float remaining(gamefield f)
	{
		return f.time_left - (Time.time - get<float>(f, "start_time"));
	}

	/// <summary>The board's stone names, column by column, as the game's premade lists are.</summary>
	public static string names(gamefield f)
	{
		var list = new string[64];
		for (int x = 0; x < 8; x++) for (int y = 0; y < 8; y++) list[x * 8 + y] = at(f, x, y);
		return string.Join(",", list);
	}

	public static void swap(gamefield f)
	{
		var s = matching_swap(f);
		cmd("click " + s[0], "click " + s[1], "wait 3");
	}

	/// <summary>Passes the level's target with a match; the map opens.</summary>
	public static void win_level(gamefield f)
	{
		f.current_score = f.next_lvl_score;
		swap(f);
		cmd("wait 7");
	}

	/// <summary>From the map, enters the first challenge room and clears it with its one swap.</summary>
	public static void win_challenge()
	{
		cmd("press challenge_1", "wait 1", "press challenge_1", "wait 3", "click 2 0", "click 3 0", "wait 4");
	}

	/// <summary>Gives the player weapon id fully charged.</summary>
	public static void ready(gamefield f, int id)
	{
		f.weapon_array[id].unlocked = 1;
		f.weapon_array[id].current_points = f.weapon_array[id].ready_points;
		cmd("wait 0.1");
	}

	public static bool shown(GameObject go)
	{
		return go && go.active;
	}

	public static void cmd(params string[] lines)
	{
		foreach (var line in lines)
		{
			host.execute(line);
			Assert.Empty(Engine.errors);
		}
	}

	public static T get<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	public static void set(object o, string name, object value)
	{
		o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
	}

	public static object call(object o, string name, params object[] args)
	{
		return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
	}

	public static string at(gamefield f, int x, int y)
	{
		return f.gamefield_array[x, y].name;
	}

	static string[,] grid(gamefield f)
	{
		var n = new string[8, 8];
		for (int i = 0; i < 8; i++) for (int j = 0; j < 8; j++) n[i, j] = at(f, i, j);
		return n;
	}

	/// <summary>Two neighbouring cells whose swap makes a line of three, as "x1 y1", "x2 y2".</summary>
	public static string[] matching_swap(gamefield f)
	{
		var n = grid(f);
		for (int x = 0; x < 8; x++)
			for (int y = 0; y < 8; y++)
				for (int d = 0; d < 2; d++)
				{
					int x2 = x + (d == 0 ? 1 : 0), y2 = y + d;
					if (x2 > 7 || y2 > 7 || n[x, y] == n[x2, y2]) continue;
					string a = n[x, y];
					n[x, y] = n[x2, y2];
					n[x2, y2] = a;
					bool line = line_at(n, x, y) || line_at(n, x2, y2);
					n[x2, y2] = n[x, y];
					n[x, y] = a;
					if (line) return new[] { x + " " + y, x2 + " " + y2 };
				}
		return null;
	}

	public static bool has_line(gamefield f)
	{
		var n = grid(f);
		for (int i = 0; i < 8; i++) for (int j = 0; j < 8; j++) if (line_at(n, i, j)) return true;
		return false;
	}

	static bool line_at(string[,] n, int x, int y)
	{
		string s = n[x, y];
		if (s == "empty") return false;
		int h = 1, v = 1;
		for (int i = x - 1; i >= 0 && n[i, y] == s; i--) h++;
		for (int i = x + 1; i < 8 && n[i, y] == s; i++) h++;
		for (int j = y - 1; j >= 0 && n[x, j] == s; j--) v++;
		for (int j = y + 1; j < 8 && n[x, j] == s; j++) v++;
		return h >= 3 || v >= 3;
	}
}
