/*
 * Shows at most one of four hint texts in a shared frame, choosing which from the player's
 * actions. current_hint picks the text, and 0 means none. Static counters and latches, shared by
 * all instances, stop their checks for good once the player shows the expected behavior. A pending
 * new weapon is stored as its index plus one, with 0 meaning none.
 */
using System;
using UnityEngine;

[Serializable]
public partial class hint_system : MonoBehaviour
{
	public gamefield gamefield_js;

	public map_screen map_js;

	public GameObject hint_frame;

	public GameObject text_1_bombs;

	public GameObject text_2_coins;

	public GameObject text_3_swap;

	public GameObject text_4_weapons;

	public GameObject fx_new_clickable_stuff;

	private int current_hint;

	public static int large_coins_spawned;

	public static int small_coins_spawned;

	public static bool people_get_it_coins;

	public static int i_got_a_new_weapon;

	private GameObject new_weapon_ready_fx;

	public static int amount_of_short_moves;

	public static bool people_get_it_moves;

	/// <summary>
	/// Challenge levels never show hints, and the zoom-in plays only when the frame was closed.
	/// </summary>
	public virtual void open_hint(int the_hint)
	{
		if (!this.map_js.IsChallengeLevel)
		{
			if (!this.hint_frame.active)
			{
				this.hint_frame.active = true;
				this.hint_frame.animation.Play("zoom_in");
			}
			this.current_hint = the_hint;
			this.update_gui();
		}
	}

	public virtual void close_hint(int the_hint)
	{
		// Passing 0 closes any hint; close_hint(3) while hint 2 shows does nothing.
		if (the_hint == this.current_hint || the_hint == 0)
		{
			this.hint_frame.active = false;
			this.current_hint = 0;
			this.update_gui();
		}
	}

	private void update_gui()
	{
		this.text_1_bombs.active = false;
		this.text_2_coins.active = false;
		this.text_3_swap.active = false;
		this.text_4_weapons.active = false;
		if (this.current_hint == 1)
		{
			this.text_1_bombs.active = true;
		}
		if (this.current_hint == 2)
		{
			this.text_2_coins.active = true;
		}
		if (this.current_hint == 3)
		{
			this.text_3_swap.active = true;
		}
		if (this.current_hint == 4)
		{
			this.text_4_weapons.active = true;
		}
	}

	public virtual void check_for_short_moves(Vector2 switcher, Vector2 with)
	{
		const bool flag = true;
		if (!(hint_system.people_get_it_moves == flag))
		{
			// A move is short when both x and y differ by at most one, diagonals included. A
			// larger x gap resets the counter and latches people_get_it_moves, while an adjacent x
			// with a far y changes nothing.
			if (!(with.x != switcher.x + 1f) || !(with.x != switcher.x - 1f) || !(with.x != switcher.x))
			{
				if (with.y == switcher.y + 1f || with.y == switcher.y - 1f || with.y == switcher.y)
				{
					int i = hint_system.amount_of_short_moves;
					hint_system.amount_of_short_moves = checked(i + 1);
					if (hint_system.amount_of_short_moves >= 3)
					{
						this.open_hint(3);
					}
				}
			}
			else
			{
				hint_system.amount_of_short_moves = 0;
				this.close_hint(3);
				hint_system.people_get_it_moves = true;
			}
		}
	}

	public virtual void check_for_large_coins(int value)
	{
		const bool flag = true;
		if (!(hint_system.people_get_it_coins == flag))
		{
			// Values below 4 count as small: eight of them open hint 2, and five large ones close
			// it for good.
			if (value < 4)
			{
				int i = hint_system.small_coins_spawned;
				hint_system.small_coins_spawned = checked(i + 1);
				if (hint_system.small_coins_spawned >= 8)
				{
					this.open_hint(2);
				}
			}
			else
			{
				int i = hint_system.large_coins_spawned;
				hint_system.large_coins_spawned = checked(i + 1);
				if (hint_system.large_coins_spawned >= 5)
				{
					this.close_hint(2);
					hint_system.people_get_it_coins = true;
				}
			}
		}
	}

	public virtual void handle_new_weapons_highlight()
	{
		// Removing the old effect first keeps at most one highlight. In a challenge level the
		// pending weapon stays set.
		this.safely_remove_new_weapon_highlight_fx();
		if (hint_system.i_got_a_new_weapon > 0)
		{
			if (this.map_js.IsChallengeLevel)
			{
				return;
			}
			// For example, new_weapon(2) stores 3, so the highlight goes at readys[2].
			this.new_weapon_ready_fx = (UnityEngine.Object.Instantiate(this.fx_new_clickable_stuff, this.gamefield_js.readys[checked(hint_system.i_got_a_new_weapon - 1)].transform.position, Quaternion.identity) as GameObject);
			this.open_hint(4);
		}
	}

	public virtual void handle_new_weapon_hint_deactivation(int the_id)
	{
		if (the_id == checked(hint_system.i_got_a_new_weapon - 1))
		{
			this.safely_remove_new_weapon_highlight_fx();
			this.close_hint(4);
			hint_system.i_got_a_new_weapon = 0;
		}
	}

	public static void new_weapon(int the_new_weapon)
	{
		hint_system.i_got_a_new_weapon = checked(the_new_weapon + 1);
	}

	public virtual void safely_remove_new_weapon_highlight_fx()
	{
		if (this.new_weapon_ready_fx != null)
		{
			UnityEngine.Object.Destroy(this.new_weapon_ready_fx);
			this.new_weapon_ready_fx = null;
		}
	}
}
