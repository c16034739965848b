using UnityEngine;
using System;

[System.Serializable]
public class scores
	{
	/// <summary>
	/// A weapon helper is enabled when the player owns that weapon (unlocked is 1).
	/// </summary>
	public static bool is_weapon_helper_enabled(int id)
		{
		return tools.int_to_bool(gamefield.instance.weapon_array[id].unlocked);
		}
	}
