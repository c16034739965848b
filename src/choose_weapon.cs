/*
 * Runs the weapon-choice screen, which shows one object per unlocked weapon. A first click on a
 * weapon selects it, shows only its buy button and opens a speech bubble with its text; a second
 * click on the same weapon picks it. Picking makes the weapon ready, spawns an effect, hides the
 * weapon and starts the exit coroutine, which saves the game, plays the transition and reopens the
 * map. already_picked_weapon blocks further clicks until open_weaponscreen clears it.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class choose_weapon
	: MonoBehaviour
	{
	public gamefield gamefield_js;
	public GameObject speech_bubble;
	public TextMesh bubble_text;
	public GameObject fx_picked_weapon;
	public weapon_item slice;
	public weapon_item meteor;
	public weapon_item swap;
	public weapon_item supernova;
	public weapon_item freeze;
	public weapon_item multi;

	/// <summary>
	/// True from the start of the opening animation until close_bubble runs; opening again while it
	/// is true only swaps the text.
	/// </summary>
	private bool bubble_open;
	private string current_text;
	private weapon_item selected_weapon;
	private bool already_picked_weapon;

	public void open_weaponscreen()
		{
		already_picked_weapon = false;
		this.gameObject.SetActiveRecursively(true);
		gamefield_js.show_weapon_message();
		update_gui();

		map_screen.HideGui();
		}

	public void clicked(weapon_item weapon)
		{
		if(already_picked_weapon)return;

		if(selected_weapon == weapon)
			{
			pick_weapon();
			}
		else
			{
			selected_weapon = weapon;
			buy_button_activation();
			StartCoroutine(open_bubble(weapon));
			}
		}

	/// <summary>
	/// current_text is stored first so that a weapon clicked during the opening animation still has
	/// its text shown when the animation ends; the check after the loop skips this if the bubble
	/// was closed meanwhile.
	/// </summary>
	private IEnumerator open_bubble(weapon_item weapon)
		{
		current_text = weapon.text;
		if(bubble_open)
			{
			bubble_text.text = current_text;
			yield break;
			}
		bubble_open = true;
		gamefield_js.StartCoroutine(gamefield_js.close_msg_prompt());

		speech_bubble.animation.Play("opening");
		while(speech_bubble.animation.isPlaying)yield return null;
		if(bubble_open)bubble_text.text = current_text;
		}

	private void buy_button_activation()
		{
		slice.buy_button.active = false;
		meteor.buy_button.active = false;
		swap.buy_button.active = false;
		supernova.buy_button.active = false;
		freeze.buy_button.active = false;
		multi.buy_button.active = false;

		if(selected_weapon)selected_weapon.buy_button.active = true;
		}

	private void close_bubble()
		{
		if(!bubble_open)return;
		bubble_open = false;
		bubble_text.text = string.Empty;
		speech_bubble.animation.Play("closing");
		}

	private IEnumerator exit_weaponscreen()
		{
		close_bubble();
		update_gui();


		gamefield_js.save_game();

		yield return new WaitForSeconds(0.5f);

		gamefield_js.trans_effect_renderer.enabled = true;
		gamefield_js.trans_effect.animation.Play("full");

		yield return new WaitForSeconds(1);

		this.gameObject.SetActiveRecursively(false);
		gamefield_js.StartCoroutine(gamefield_js.open_the_map(0));
		}

	private void pick_weapon()
		{
		selected_weapon.make_weapon_ready();
		hint_system.new_weapon(selected_weapon.id);

		GameObject new_fx = Instantiate(fx_picked_weapon,selected_weapon.transform.position,Quaternion.identity) as GameObject;

		selected_weapon.gameObject.SetActiveRecursively(false);
		selected_weapon = null;
		already_picked_weapon = true;
		StartCoroutine(exit_weaponscreen());
		}

	private void update_gui()
		{
		// The six weapon objects map to weapon_array entries 0 to 5 in this fixed order.
		tools.activate_obj(slice.gameObject,gamefield_js.weapon_array[0].unlocked);
		tools.activate_obj(meteor.gameObject,gamefield_js.weapon_array[1].unlocked);
		tools.activate_obj(swap.gameObject,gamefield_js.weapon_array[2].unlocked);
		tools.activate_obj(supernova.gameObject,gamefield_js.weapon_array[3].unlocked);
		tools.activate_obj(freeze.gameObject,gamefield_js.weapon_array[4].unlocked);
		tools.activate_obj(multi.gameObject,gamefield_js.weapon_array[5].unlocked);

		buy_button_activation();
		}
	}
