/*
 * Runs the shop screen: a first click on an item selects it, shows its buy button and opens the
 * speech bubble with its description, and a second click on the same item buys it. Buying refills
 * or upgrades the weapon, takes the coins and clears the selection. update_gui rebuilds which
 * items and buttons show from the gamefield's weapon_array. exit saves, plays the transition and
 * hands back to the map after one second.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class shop : MonoBehaviour
{
	public gamefield gamefield_js ;
	
	
	public GameObject bubble_object;
	public Transform cash_prefab;
	public TextMesh bubble_text;
	
	public shop_item slice;
	public shop_item meteor;
	public shop_item swap;
	public shop_item supernova;
	public shop_item freeze;
	public shop_item multi;
	public shop_item multi_upgrade;
	
	private string current_text = "";
	private string current_name = "";
	private bool bubble_open;
	private bool exit_pressed;
	
	private shop_item selected_item;
	

	public void  clicked ( shop_item item)
	{
		// Items match by item_name, so a click on a different item only moves the selection.
		if (selected_item != null && selected_item.item_name == item.item_name)
			attempt_purchase();
		else {
			selected_item = item;
			update_gui();
			StartCoroutine(open_bubble());
		}
		
		
	}
	
	public void open_shop(){	// is called by map
		gameObject.SetActiveRecursively(true);
		gamefield_js.shop_message();
		exit_pressed=false;
		update_gui();
	}
	public void exit(){
		if(gamefield_js.trans_effect.animation.isPlaying)return;
		StartCoroutine(exit_shop());
	}
	private void attempt_purchase ()
	{
		// Coins must exceed the cost: a cost of 10 needs at least 11 coins.
		if (gamefield_js.coins > selected_item.cost)
			buy(selected_item.cost);
	}
	
	private void buy ( int price)
	{
		if(selected_item.fill)
			selected_item.make_weapon_ready();
		if( selected_item.upgrade ){
			selected_item.upgrade_weapon();		// for multi only
		}
		gamefield_js.coins = gamefield_js.coins - price;
		
		Instantiate(cash_prefab, cash_prefab.position  , Quaternion.identity);
		
		selected_item = null;		//so that buy must be pressed again before buying
		update_gui();
		thank_you();
	}
	private IEnumerator  open_bubble ( )
	{
		
		gamefield_js.StartCoroutine( gamefield_js.close_msg_prompt());
		
		current_text = selected_item.description;
		
		//already open?
		if (bubble_open) {
			// When the bubble is already open the text is swapped at once, without replaying the
			// animation.
			bubble_text.text = current_text;
			yield break;
		}
		
		bubble_open = true;
		
		//open, then write
		bubble_object.animation.Play("opening");
		while( bubble_object.animation.isPlaying)
			yield return null;
		
		bubble_text.text = current_text;
		
		if ( selected_item ){
			if ( selected_item.name=="multi")
				bubble_text.text = current_text + " " + ( gamefield_js.weapon_array[5].level + 1 )+ " coins !";
			if ( selected_item.name=="multi_upgrade")
				bubble_text.text = current_text ;
		}
	}
	
	
	private void close_bubble ()
	{
		
		if ( !bubble_open )
			return;
		
		bubble_open = false;
		bubble_text.text = "";
		bubble_object.animation.Play("closing");
	}
	
	
	private void thank_you ()
	{
		//might seem like a waste, but feels better I think...
		bubble_text.text = "Thaaaaaank you !" ;
	}
	
	
	private IEnumerator  exit_shop ()
	{
		// Keeps repeated exits from saving and opening the map twice; open_shop clears it.
		if(exit_pressed)	yield break;
		else			exit_pressed=true;
		
		close_bubble();
		gamefield_js.StartCoroutine( gamefield_js.close_msg_prompt());
		
		gamefield_js.save_game();
		gamefield_js.showTransAnim("full");
		
		yield return new WaitForSeconds(1f);
		
		//close
		gameObject.SetActiveRecursively(false);
		//map gets visible in map.show_map() 
		gamefield_js.StartCoroutine( gamefield_js.open_the_map(0));
	}
	
	
	public void update_gui (){
		item_visibility();
		multi_levels();
		freeze_levels();
		// Runs last because activating items recursively also switches on their buy buttons; this
		// hides them all and re-enables only the selected item's.
		buy_button_activation();
	}
	
	private void buy_button_activation ()
	{
		slice.buy_button.active = false;
		meteor.buy_button.active = false;
		swap.buy_button.active = false;
		supernova.buy_button.active = false;
		freeze.buy_button.active = false;
		multi.buy_button.active = false;
		multi_upgrade.buy_button.active= false;
		
		
		if (selected_item)
			selected_item.buy_button.active = true;
	}
	
	
	private void item_visibility()
	{
		
		// Weapons 0 to 3 are offered only when unlocked and not ready, i.e. when they need a
		// refill.
		if (gamefield_js.weapon_array[0].is_ready == 1 || gamefield_js.weapon_array[0].unlocked == 0)
			slice.gameObject.SetActiveRecursively(false);
		else
			slice.gameObject.SetActiveRecursively(true);
		
		
		if (gamefield_js.weapon_array[1].is_ready == 1 || gamefield_js.weapon_array[1].unlocked == 0)
			meteor.gameObject.SetActiveRecursively(false);
		else
			meteor.gameObject.SetActiveRecursively(true);
		
		
		if (gamefield_js.weapon_array[2].is_ready == 1 || gamefield_js.weapon_array[2].unlocked == 0)
			swap.gameObject.SetActiveRecursively(false);
		else
			swap.gameObject.SetActiveRecursively(true);
		
		
		if (gamefield_js.weapon_array[3].is_ready == 1 || gamefield_js.weapon_array[3].unlocked == 0)
			supernova.gameObject.SetActiveRecursively(false);
		else
			supernova.gameObject.SetActiveRecursively(true);
		
	}
	
	
	private void multi_levels ()
	{
		//deactivate
		multi.gameObject.SetActiveRecursively(false);
		multi_upgrade.gameObject.SetActiveRecursively(false);
		
		//multi
		if (gamefield_js.weapon_array[5].is_ready == 0 && gamefield_js.weapon_array[5].unlocked != 0) {
			multi.gameObject.active = true;
			// Only the root and one graphic are activated, not recursively, so the other graphics
			// stay off: level 1 shows graphics[0]. The upgrade, offered up to level 8, shows the
			// next level's graphic; at level 3 multi shows graphics[2] and upgrade graphics[3].
			multi.graphics[(gamefield_js.weapon_array[5].level - 1)].active = true;
		}
		
		//multi_upgrade
		if (gamefield_js.weapon_array[5].level - 1 < 8 && gamefield_js.weapon_array[5].unlocked != 0) {
			multi_upgrade.gameObject.active = true;
			multi_upgrade.graphics[gamefield_js.weapon_array[5].level].active = true;
		}
	}
	
	
	private void freeze_levels ()
	{
		// Hides freeze above level 4 or while locked; otherwise its active state stays as it was.
		if (gamefield_js.weapon_array[4].level > 4 || gamefield_js.weapon_array[4].unlocked == 0)
			freeze.gameObject.SetActiveRecursively(false);
		else
			Debug.Log("Activating freezecoin");
	}
}
