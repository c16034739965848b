/*
 * Drives the game from typed text: execute splits a command into words, turns it into mouse
 * presses, key presses or a SendMessage, runs engine frames so the game reacts, and reports
 * whether play goes on. show turns the game's state into text: a header line, the open screens,
 * the 8 by 8 board, the visible texts, the marks and the clickable objects with their positions.
 * Commands that change the game end with settle_frames more frames. The only state the commands
 * share is settle_frames, the engine's Input and its object list.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the player's part: runs one typed command (click, drag, press, right, key, wait, send,
/// show, quit) through the engine stand-in's input and frames.
/// </summary>
public static class host
{
	/// <summary>Frames run after each command, so its effect shows.</summary>
	public static int settle_frames = 5;

	/// <summary>
	/// Parses with the invariant culture, so "1.5" reads the same on any machine locale; text that
	/// is not a number throws FormatException.
	/// </summary>
	static float number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Press and release fall in separate frames, so the game sees the button go down in one frame
	/// and up in the next, as with a real click.
	/// </summary>
	static void click(float x, float y, int button)
	{
		Input.set_mouse(x, y);
		Input.press_mouse(button);
		Engine.frame();
		Input.release_mouse(button);
		Engine.frame();
	}

	/// <summary>Runs one command; false when the player quits.</summary>
	public static bool execute(string line)
	{
		// A null separator splits on any whitespace and RemoveEmptyEntries drops runs of it, so
		// "click   1 2" gives three words.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// A blank line does nothing and keeps the loop reading.
		if (w.Length == 0) return true;
		// The lookup runs for every command with a second word, even click, whose second word is a
		// number; only press and send use the result.
		GameObject target = w.Length > 1 ? Engine.find(w[1]) : null;
		switch (w[0])
		{
			case "click":
				click(number(w[1]), number(w[2]), 0);
				break;
			case "drag":
				// Press at the start point, move while held, then release, one frame apart each,
				// so the game sees a down, a held move and an up.
				Input.set_mouse(number(w[1]), number(w[2]));
				Input.press_mouse(0);
				Engine.frame();
				Input.set_mouse(number(w[3]), number(w[4]));
				Engine.frame();
				Input.release_mouse(0);
				Engine.frame();
				break;
			case "press":
				// Only objects with a Collider count, so a bare text or graphic is refused; the
				// click goes to the object's world x and y.
				if (!target || !target.GetComponent<Collider>())
				{
					Console.WriteLine("nothing to press named " + w[1]);
					return true;
				}
				click(target.transform.position.x, target.transform.position.y, 0);
				break;
			case "right":
				// A right click lands wherever the mouse already is.
				click(Input.mousePosition.x, Input.mousePosition.y, 1);
				break;
			case "key":
				Input.press_button(w[1]);
				Engine.frame();
				break;
			case "wait":
				// wait returns straight away: the time run is the settling, so no extra settle
				// frames follow.
				Engine.run_seconds(number(w[1]));
				return !Application.quit_requested;
			case "send":
				if (!target)
				{
					Console.WriteLine("no active object named " + w[1]);
					return true;
				}
				// Calls the method named by the third word on the object's components.
				target.SendMessage(w[2]);
				Engine.frame();
				break;
			case "show":
				// show only reads, so no frames run and the game does not move on.
				Console.Write(show());
				return true;
			case "quit":
				// false ends the read loop in program.Main.
				return false;
			default:
				Console.WriteLine("commands: click X Y, drag X1 Y1 X2 Y2, press NAME, right, key menu, wait SECONDS, send NAME MESSAGE, show, quit");
				return true;
		}
		// Every command that reaches here gets settle_frames more frames, then play goes on unless
		// the game asked to quit.
		Engine.run(settle_frames);
		return !Application.quit_requested;
	}

	static string text_of(GameObject go)
	{
		// Gives "-" for a missing or inactive object; an active one must carry a TextMesh.
		return go && go.active ? go.GetComponent<TextMesh>().text : "-";
	}

	/// <summary>One short token a cell: stone initial ('.' empty), coin value, L lock, B bomb, F freeze, x deleted.</summary>
	static string cell(game_stone s)
	{
		// Example: a red stone with a coin of value 5 that is locked gives "r5L"; an empty cell
		// gives ".".
		if (s == null) return "?";
		string t = s.name == "empty" ? "." : s.name.Substring(0, 1);
		if (s.got_coin) t += s.got_value;
		if (s.is_locked) t += "L";
		if (s.got_bomb_coin) t += "B";
		if (s.got_freeze_coin) t += "F";
		if (s.deleted) t += "x";
		return t;
	}

	/// <summary>What the player sees: board, level, score, coins, clock, open screens, texts, marks and buttons.</summary>
	public static string show()
	{
		gamefield f = gamefield.instance;
		map_screen map = manager.instance.map_js;
		var sb = new StringBuilder();
		// Levels are stored from 0 and shown from 1.
		sb.AppendLine("level " + (gamefield.current_level + 1) + " (max " + (gamefield.max_level + 1) + ")  score " + f.current_score + "  coins " + f.coins
			+ "  clock " + (f.clock_digital.renderer.enabled ? text_of(f.clock_digital) : "-") + "  to go " + text_of(f.next_level_score));
		var screens = new StringBuilder();
		// Each flag adds its own word, so several screens can be listed together.
		if (!f.on_map) screens.Append(map.IsChallengeLevel ? " challenge room" : " board");
		if (Engine.find("tutorial(Clone)")) screens.Append(" tutorial");
		if (map.gameObject.active && f.on_map) screens.Append(" map (world " + map.worldNb + ")");
		if (manager.instance.shop_js.gameObject.active) screens.Append(" shop");
		if (f.choose_weapon_js.gameObject.active) screens.Append(" weapon-choice");
		if (f.menu_open) screens.Append(" menu");
		if (f.shutter.active) screens.Append(" shutter: " + f.shutter_tex.renderer.material.mainTexture);
		if (f.paused) screens.Append(" (paused)");
		if (f.game_over) screens.Append(" (game over)");
		sb.AppendLine("screens:" + screens);
		// Rows go from y 7 down to y 0, so the top row prints first, in the order the boards in
		// scene are written.
		for (int y = 7; y >= 0; y--)
		{
			sb.Append("  " + y + " ");
			// Padding to 5 keeps the columns under the footer; a longer token pushes the rest of
			// its row right.
			for (int x = 0; x < 8; x++) sb.Append(cell(f.gamefield_array[x, y]).PadRight(5) + " ");
			sb.AppendLine();
		}
		sb.AppendLine("    0     1     2     3     4     5     6     7");
		var texts = new StringBuilder();
		var buttons = new StringBuilder();
		var marks = new StringBuilder();
		foreach (var go in Engine.objects)
		{
			if (!go.active) continue;
			var tm = go.GetComponent<TextMesh>();
			// The clock and the score to go are left out here because the header line already
			// shows them.
			if (tm && tm.text != "" && go != f.clock_digital && go != f.next_level_score) texts.Append("  " + go.name + ": " + tm.text + "\n");
			// A mark is listed only while its renderer is enabled, so hidden checkmarks, buy
			// buttons, ready signs and toggles that are off do not appear.
			if (go.renderer && go.renderer.enabled && (go.name.EndsWith("_checkmark") || go.name.EndsWith("_buy") || go.name.StartsWith("ready_") || go == f.music_button || go == f.sound_button || go == f.animation_button))
				marks.Append(" " + go.name);
			// Board tiles and the shutter are left out, and the rest are listed with the positions
			// that click X Y takes.
			if (go.GetComponent<Collider>() && go.tag != "tile" && go != f.shutter)
				buttons.Append(" " + go.name + " (" + go.transform.position.x.ToString(CultureInfo.InvariantCulture) + " " + go.transform.position.y.ToString(CultureInfo.InvariantCulture) + ")");
		}
		sb.Append(texts);
		sb.AppendLine("marks:" + marks);
		sb.AppendLine("buttons:" + buttons);
		return sb.ToString();
	}
}
