using System;
using UnityEngine;

/// <summary>
/// Starts the game: builds its scene, lets the board settle and shows it, then runs the commands
/// typed on standard input until quit (or the game quits). PlayerPrefs go to playerprefs.txt in
/// the working folder, so the next start finds the save.
/// </summary>
public static class program
{
	public static void Main(string[] args)
	{
		scene.build();
		Engine.run_seconds(2);
		Console.Write(host.show());
		string line;
		while ((line = Console.ReadLine()) != null && host.execute(line))
		{
		}
	}
}
