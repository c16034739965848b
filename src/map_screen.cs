/*
 * Drives the level-select map: a click on a level, world, shop or reset marker flies the player
 * pin there, and a second click on the reached spot starts it. The target is kept in
 * current_selected_place and the atShop, atWorldmap and atReset flags. After a one-second
 * transition, start_place reads them to open the shop, switch worlds, start a level or open the
 * reset. show_map rebuilds the view in a fixed order: world, unlocked levels with highlight
 * circles, pin, checkmarks, shop button. World 0 is the world map, and its level slots are the
 * world buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class map_screen : MonoBehaviour {

	private shop shop_js ;
	public gamefield gamefield_js;
	public world[] worlds;
	/// <summary>
	/// World being shown; 0 is the world map, and the story worlds start at 1, the value
	/// setup_after_reset restores.
	/// </summary>
	public int worldNb = 1;
	
	//my special pins
	public GameObject shop_pin;
	
	public GameObject annha_pin;
	public GameObject annha_pin_ready;
	
	public float ship_speed= 7;
	
	public GameObject toggle_container;
	
	/// <summary>
	/// For a level this holds its number minus one, since clicks pass one-based numbers; for a
	/// world it holds the world index.
	/// </summary>
	public int current_selected_place;
	public bool IsChallengeLevel;
	public bool IsBootyRoom;
	/// <summary>
	/// Both are copied from the selection and the world each time a flight begins, so show_map can
	/// put the pin back where the player left.
	/// </summary>
	public int cameFromLvl = -1;
	public int cameFromWorld = -1;

	public int i_have_been_to_the_shop_at_least_once = 0;
	
	/// <summary>
	/// The story levels: the first level of each of the first four worlds.
	/// </summary>
	public static int[] story_level_ids = {0, 8, 16, 24};
	
	private bool atReset;
	private bool atShop;
	private bool atWorldmap;
	private bool isFlying = false;
	
	public GameObject current_level_obj;
	public GameObject fx_new_clickable_stuff_map;
	
	private static map_screen instance;


	public void  Awake (){
		instance = this;
	}


	// Use this for initialization
	public void  Start (){
		shop_js = manager.instance.shop_js;
		
	}
	
	/// <summary>
	/// Stops start_place from running twice during its one-second wait; every branch clears it, and
	/// so does the end of each flight.
	/// </summary>
	bool start_place_in_progress = false;
	
	/// <summary>
	/// With to_game it switches the HUD to gameplay and shows the level one-based, e.g.
	/// current_level 4 shows "5"; the score target and clock appear only for normal levels. Either
	/// way the whole map hierarchy is deactivated.
	/// </summary>
	private void close_map (bool to_game){
		if(to_game){
			
			toggle_container.animation.Play("toggle_container_during_gameplay");
			
			current_level_obj.active= true ;
			TextMesh current_level_text= (TextMesh) current_level_obj.GetComponent(typeof(TextMesh));
			current_level_text.text=(gamefield.current_level+1)+"" ;
			if( !IsChallengeLevel ){
				gamefield_js.next_level_score.active= true;
				gamefield_js.next_level_score_challenge.active= false;
				gamefield_js.clock_digital.renderer.enabled = true;
			}
		}
		gameObject.SetActiveRecursively(false);
	}
	
	public GameObject[] fx_for_new_unlocked_level;
	
	
	//MAIN CALLS
	public void FlyToShop(Vector3 pos){
		if(isFlying)return;
		IsChallengeLevel= false;
		StartCoroutine ( ship_fly_to(pos,false) ); 
		
		atReset= false;
		// Must come after StartCoroutine: ship_fly_to clears atShop before its first yield, so
		// setting it earlier would be undone.
		atShop= true;
	}
	
	private void OpenShop(){
		i_have_been_to_the_shop_at_least_once = 1;
		LvlChange();
		shop_js.open_shop();
		close_map(false);
		delete_all_fx_circles();
	}
	
	public void lvl_click(int lvl,GameObject obj,bool instant){ 
		bool challenge;
		if ( obj.gameObject.name.IndexOf("challenge") != -1 ){
			challenge= true;
		}else{
			challenge= false;
		}
		
		// A second click on the level already selected, of the same level or challenge kind,
		// starts it; while the world map or shop is selected, a click selects again instead.
		if( current_selected_place == lvl-1 && !atWorldmap && !atShop && challenge == IsChallengeLevel){
			StartCoroutine( start_place());
		}else{
			SelectNewLvl(lvl,obj,instant);
		}
	}
	public void SelectNewLvl(int lvl, GameObject obj,bool instant){
		if(isFlying)return;
		if( obj.gameObject.name.IndexOf("level") != -1 )
			IsChallengeLevel= false;
		else if( obj.gameObject.name.IndexOf("challenge") != -1 )
			IsChallengeLevel= true;
		
		atWorldmap= false;
		atReset= false;
		current_selected_place= lvl-1;
		StartCoroutine ( ship_fly_to(obj.transform.position,instant) ); 
	}
	public void SelectNewWorld(int world, GameObject obj,bool instant){
		if(isFlying)return;
		atWorldmap= true;
		atReset= false;
		current_selected_place= world;
		StartCoroutine( ship_fly_to(obj.transform.position, instant) ); 
	}
	public void FlyToReset(Vector3 pos){
		if(isFlying)return;
		StartCoroutine ( ship_fly_to(pos,false) ); 
		
		atWorldmap= false;
		atReset= true;
	}
	/// <summary>
	/// With instant the pin jumps and the coroutine finishes inside StartCoroutine; otherwise it
	/// moves ship_speed units per second until it sits exactly on the target, with the ready pin
	/// hidden meanwhile.
	/// </summary>
	private IEnumerator ship_fly_to(Vector3 to,bool instant){
		cameFromLvl = current_selected_place;
		cameFromWorld = worldNb;
		
		isFlying = true;
		atShop= false;
		
		annha_pin.active= true;
		annha_pin_ready.SetActiveRecursively(false);
		
		if( instant){
			annha_pin.transform.position= to;
		}else{
			while( annha_pin.transform.position != to ){
				annha_pin.transform.position= Vector3.MoveTowards(annha_pin.transform.position,to,ship_speed*Time.deltaTime);
				yield return null;
			}
		}
		isFlying = false;
		annha_pin_ready.SetActiveRecursively(true);
		
		start_place_in_progress = false;
	}
	
	private void LvlChange(){
		gamefield_js.showTransAnim("full");
	}
	
	public IEnumerator start_place(){
		if(start_place_in_progress == true) yield break;
		start_place_in_progress = true;
		
		// Reset is checked first, then shop, then world map, so an atWorldmap that FlyToShop
		// leaves set cannot win over atShop.
		if(atReset){
			gamefield_js.StartCoroutine( gamefield_js.open_reset());
			start_place_in_progress = false;
		}else{
			LvlChange();
			yield return new WaitForSeconds(1f);
			if(atShop){
				OpenShop();
				start_place_in_progress = false;
			}else if(atWorldmap){
				worldNb= current_selected_place;
				StartCoroutine(show_map());
				start_place_in_progress = false;
			}else{
				IsBootyRoom = false;
				gamefield_js.StartCoroutine( gamefield_js.start_new_lvl());
				close_map(true);
				gamefield_js.on_map = false;
				delete_all_fx_circles();
				start_place_in_progress = false;
			}
		}
			

	}
	public IEnumerator show_world_map(){
		yield return new WaitForSeconds(1f);
		atWorldmap=true;
		worldNb = 0;
		StartCoroutine(show_map());
	}
	public IEnumerator show_map(){
		toggle_container.animation.Play("toggle_container_during_map");
		
		HideGui();
		
		// Order matters: SetCorrectLevels spawns circles that SetCompletedMarkers then removes for
		// finished places.
		SetCorrectMap();
		SetCorrectLevels();
		SetPlayerPosition();
		SetCompletedMarkers();
		
		SetShopVisibility();
		
		yield return new WaitForSeconds(1f);
		
	}
	private void SetShopVisibility(){
		bool show=false;
		// The shop is worth showing when any unlocked weapon is not ready, weapon 5 is unlocked at
		// level 8 or below, or weapon 4 is unlocked at level 3 or below.
		for (int x=0;x< gamefield_js.weapon_array.Length;x++){
			if( 						gamefield_js.weapon_array[x].unlocked!=0					&& 		gamefield_js.weapon_array[x].is_ready==0 )
				show=true;
			if( 						gamefield_js.weapon_array[5].unlocked!=0					&&		gamefield_js.weapon_array[5].level<=8 )
				show=true;
			if( 						gamefield_js.weapon_array[4].unlocked!=0					&&		gamefield_js.weapon_array[4].level<=3 )
				show=true;
		}
			
			
		if( show==false ){
			if(worlds[worldNb].shop_button)
				worlds[worldNb].shop_button.SetActiveRecursively(false);
	
		}else{
			
			if(i_have_been_to_the_shop_at_least_once==1)
				return;
			
			delete_new_shop_highlight();
			// Slot 13 of the circle array holds the shop highlight, placed 0.35 units below the
			// button.
			if(worlds[worldNb].shop_button)
			fx_for_new_unlocked_level[13] = Instantiate(fx_new_clickable_stuff_map, worlds[worldNb].shop_button.gameObject.transform.position + new Vector3(0,-0.35f,0),Quaternion.identity) as GameObject ;
		}
	}
	public void delete_new_shop_highlight(){
		if( fx_for_new_unlocked_level[13] != null )
			Destroy(fx_for_new_unlocked_level[13]);
	}
	private void SetCorrectMap(){
		for ( int i=0;i<worlds.Length;i++){
			if( i ==	worldNb ){
				worlds[i].world_gameObject.SetActiveRecursively(true);
				worlds[i].world_background.active= true;
			}else{
				worlds[i].world_gameObject.SetActiveRecursively(false);
				worlds[i].world_background.active=false;
			}
		}
	}
	
	private void SetCorrectLevels(){
		delete_all_fx_circles();
		
		for ( int i=0;i<worlds[worldNb].levels.Length;i++){
			// A level shows once max_level reaches its open_at_level and is circled only when the
			// two are equal: with max_level 10, a level opening at 10 is circled, one at 9 is
			// plain and one at 12 is hidden.
			if( 		worlds[worldNb].levels[i].open_at_level <= gamefield.max_level			){
				worlds[worldNb].levels[i].level_gameObject.active=true ;
				if( worlds[worldNb].levels[i].open_at_level == gamefield.max_level ){
					fx_for_new_unlocked_level[i] = Instantiate(fx_new_clickable_stuff_map, worlds[worldNb].levels[i].level_gameObject.transform.position,Quaternion.identity) as GameObject ;
				}
			}else{
				worlds[worldNb].levels[i].level_gameObject.active=false ;
			}
		}
	}
	private void SetPlayerPosition(){
		annha_pin.active= true;
		if(atShop)return;
		
		// After entering a world from the world map, the pin starts on that world's world-map
		// button with place 0, so starting it makes start_place return to world 0.
		if(atWorldmap && worldNb!=0 ){
			SelectNewWorld(0, worlds[worldNb].worldmap_button,true );
		}else if(worldNb==0){
			// On the world map the pin goes to the button of the world just left; world buttons
			// are one-based, so world 2 uses slot 1.
			if( atShop == false && cameFromWorld!=0)
				SelectNewWorld(cameFromWorld, worlds[0].levels[cameFromWorld-1].level_gameObject,true);
		}else if( !IsChallengeLevel && !IsBootyRoom){
			// Each world holds eight levels: in world 2, cameFromLvl 10 maps to slot 10 - 8 = 2,
			// and a -1 counts as level 0.
			int target =  ConvertLvlToMapPos( cameFromLvl );
			if(cameFromLvl == -1) cameFromLvl = 0;
			SelectNewLvl(cameFromLvl+1 ,worlds[worldNb].levels[target ].level_gameObject,true );
		}
	}
	
	private void SetCompletedMarkers(){
		for ( int i=0;i<worlds[worldNb].levels.Length;i++){
			bool erledigt;
			if( worlds[worldNb].levels[i].is_challenge_lvl){
				int challenge_nb = ConvertLvlToChallengeNumber(i) ;
				if( gamefield_js.challenges_completed[challenge_nb] == 1 ){
					erledigt= true ;
					if( fx_for_new_unlocked_level[i] != null )
						Destroy( fx_for_new_unlocked_level[i] );
				}else{
					erledigt= false ;
				}
			}else{
				int level_nb = ( (button_name) worlds[worldNb].levels[i].level_gameObject.GetComponent(typeof(button_name))).number;
				if(worldNb==0){
					// On the world map a world button counts as done once max_level reaches seven
					// times its number, e.g. world 2 at max_level 14.
					level_nb = level_nb * 7;
					Destroy(fx_for_new_unlocked_level[i] );
				}
				if(gamefield.max_level >= level_nb ){
					erledigt= true ;
					if( fx_for_new_unlocked_level[i] != null )
						Destroy( fx_for_new_unlocked_level[i] );
				}else{
					erledigt= false ;
				}
			}
			worlds[worldNb].levels[i].checkmark.renderer.enabled= erledigt;
		}
	}
	private int ConvertLvlToMapPos(int lvl){
		return Mathf.Max(0,lvl) - (worldNb-1) * 8;
	}
	private int ConvertLvlToChallengeNumber(int i ){
		button_name bn = ( (button_name) worlds[worldNb].levels[i].level_gameObject.GetComponent(typeof(button_name))) as button_name;
		return bn.number-1;
	}
	
	public static void HideGui(){
		instance.current_level_obj.active=false;
		instance.gamefield_js.coin_bag.active= true;
		instance.gamefield_js.next_level_score.active=false ;
		instance.gamefield_js.clock_digital.renderer.enabled = false;
	}

	public void setup_after_reset(){
		close_map(true);
		worldNb = 1;
		current_selected_place = 0;
		cameFromLvl = 0;
		IsChallengeLevel= false;
		delete_new_shop_highlight();
	}
	private void delete_all_fx_circles(){
		for ( int i=0;i<fx_for_new_unlocked_level.Length;i++){
			if( fx_for_new_unlocked_level[i] ){
				Destroy(fx_for_new_unlocked_level[i]);
				fx_for_new_unlocked_level[i]= null;
			}
		}
	}

}
