using System;
using UnityEngine;

public partial class hint_system : MonoBehaviour
{
	/// <summary>
	/// Which words hint was shown last: 0 none, 1 "words", 2 "words2".
	/// </summary>
	public int words_hinted;

	public bool enable_weapon_hints = true;

	/// <summary>
	/// Whether the hint's sprite shows: the hint frame's active flag.
	/// </summary>
	public bool sprite_active
	{
		get { return this.hint_frame.active; }
		set { this.hint_frame.active = value; }
	}

	/// <summary>
	/// Records which words hint this is and opens the weapons hint.
	/// </summary>
	public virtual void activate_new_hint(string words)
	{
		this.words_hinted = (words == "words2") ? 2 : 1;
		this.open_hint(4);
	}

	/// <summary>
	/// True for "level_enter # N" when level N is a story level.
	/// </summary>
	public virtual bool got_event(string name)
	{
		for (int i = 0; i < map_screen.story_level_ids.Length; i++)
		{
			if (name == "level_enter # " + map_screen.story_level_ids[i])
			{
				return true;
			}
		}
		return false;
	}
}
