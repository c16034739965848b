/*
 * Keeps the state and part of the logic of a match-three board: a grid of game_stone cells, the
 * message prompt, board generation and coin spawning, plus many scene references and tuning values
 * set in the inspector. generate_gamefield clears the previous board, records the new size in
 * field_x and field_y, and fills each cell either from a random stone or from a comma-separated
 * layout string. The message coroutines share msg_prompt_open and current_textmesh, so a close
 * request can cancel a prompt that is still opening. create_coins waits until Time.time passes
 * next_possible_cpumove and all_stones_in_place is true, turns a count of busted tiles into coins
 * and places them on random tiles that has_tile_no_coins accepts.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class gamefield : MonoBehaviour {
	private shop shop_js;
	private map_screen map_js;
	public hint_system hint_js;
	public choose_weapon choose_weapon_js;
	
	//Gameobjects
	public GameObject demo_screen;
	public AudioClip sound_tile_swap;
	public AudioClip sound_game_over;
	public bool sound_active = true;
	public bool music_active = true;
	public bool animation_active = true;
	public music_playlist music;
	private float last_move_time;
	public Material tile_mat;
	public GameObject trans_effect;
	public Renderer trans_effect_renderer;
	public GameObject progress_bar;

	//Other
	public game_stone[] game_stones;
	public string[] challenge_rooms;
	public string[] premade_start_fields;
	public int[] challenges_completed;
	/// <summary>
	/// The grid is fixed at 8 by 8, and field_x and field_y mark the part in use, so board sizes
	/// passed to generate_gamefield must not exceed 8 in either direction.
	/// </summary>
	public game_stone[,] gamefield_array = new game_stone[8,8]; //game_stone[field_x,field_y]
	/// <summary>
	/// Runs parallel to gamefield_array, and clear_gamefield resets it to false across the active
	/// area.
	/// </summary>
	public bool[,] gamefield_destroy_mask = new bool[8,8]; //game_stone[field_x,field_y]

	public static int match_number = 3;
	/// <summary>
	/// field_x and field_y hold the active board size; generate_gamefield sets them only after
	/// clear_gamefield has run, so the clear still walks the previous board's area.
	/// </summary>
	private int field_x;
	private int field_y;
	/// <summary>
	/// Linear search by name that returns the first match, or -1 if there is none;
	/// generate_gamefield uses the result as an index without checking it, so every name in a
	/// layout string must match an entry in game_stones.
	/// </summary>
	private int return_tile_id(string name) {
		for(int i=0; i<game_stones.Length; i++)
			if(game_stones[i].name == name)
				return i;
		return -1;
	}
	
	///Message System
	//Message Prompt
	public GameObject message_prompt;
	public Renderer message_prompt_renderer;
	public TextMesh challenge_text;
	public TextMesh weapon_text;
	public TextMesh normal_level_text;
	public TextMesh map_text;
	public TextMesh shop_text;
	public float message_base_duration = 1f;
	public float message_length_modifier = .03f;
	public float message_newbie_factor = 8;
	/// <summary>
	/// Base time plus a cost per character, plus a bonus that shrinks as max_level grows; for
	/// example a 20-character text at max_level 3 gives 1 + 20*0.03 + 8/4 = 3.6 seconds with the
	/// default values.
	/// </summary>
	private float MessageShowTime(TextMesh textmesh) {
		var number = textmesh.text.Length;
		var temp_time = message_base_duration + number * message_length_modifier;
		temp_time += message_newbie_factor / (max_level+1);
		return temp_time;
	}
	public GameObject[] credits_array;
	public GameObject tutorial;
	public GameObject fx_level_start;
	public GameObject fx_low_on_coins;
	public GameObject fx_running_out_of_time;
	public GameObject fx_level_up;
	/// <summary>
	/// Reset to 1 whenever generate_gamefield loads a challenge room layout.
	/// </summary>
	private int challenge_room_moves_left = 1;
	/// <summary>
	/// create_coins does nothing until Time.time passes this value.
	/// </summary>
	private float next_possible_cpumove;
	
	private bool gamefield_is_working = true;
	//MESSAGES
	IEnumerator show_msg(TextMesh textmesh, bool infinite_show) {
		if(message_prompt.active) yield break;
		msg_prompt_open = true;
		yield return new WaitForSeconds(1);
		// Checked again after the delay, because another prompt may have opened or a close may
		// have cleared the flag in the meantime.
		if(message_prompt.active || msg_prompt_open == false) yield break;
		message_prompt.SetActiveRecursively(true);
		message_prompt.animation.Play("opening");
		textmesh.gameObject.active = false;
		current_textmesh = textmesh;
		while(message_prompt.animation.isPlaying) yield return null;
		// A close during the opening animation clears the flag, so the text is not revealed under
		// the closing animation.
		if(msg_prompt_open == false) yield break;
		textmesh.gameObject.active = true;
		if(infinite_show) yield break;
		// The display time comes from the length of the text shown.
		yield return new WaitForSeconds(MessageShowTime(textmesh));
		// Closes only if nothing has closed the prompt during the display time.
		if(msg_prompt_open) StartCoroutine(close_msg_prompt());
	}
	private bool msg_prompt_open = false;
	private TextMesh current_textmesh;
	/// <summary>
	/// Does nothing unless a prompt is open or opening; it clears the flag first so that any
	/// show_msg still waiting stops at its next check.
	/// </summary>
	public IEnumerator close_msg_prompt() {
		if(msg_prompt_open == false) yield break;
		msg_prompt_open = false;
		if(current_textmesh) current_textmesh.gameObject.active = false;
		message_prompt.animation.Play("closing");
		while(message_prompt.animation.isPlaying) yield return null;
		// The prompt is deactivated only after the closing animation has finished, so the
		// animation can still play on it.
		message_prompt.SetActiveRecursively(false);
	}
	private void show_challenge_message() {
		StartCoroutine(show_msg(challenge_text,false));
	}
	public void show_weapon_message() {
		StartCoroutine(show_msg(weapon_text,true));
	}
	private void normal_level_message() {
		StartCoroutine(show_msg(normal_level_text,false));
	}
	public void shop_message() {
		StartCoroutine(show_msg(shop_text,true));
	}
	
	/// <summary>
	/// Walks the active grid column by column and parents one credits_array entry to each tile,
	/// taking entries in order; credits_array needs at least field_x * field_y entries. Each entry
	/// spawns at (0,9,-2) in world space before it is parented, and then moves with its tile.
	/// </summary>
	public void this_is_finally_the_last_function_in_the_game_before_the_beta_so_yeah_credits() {
		GameObject GO = null;
		int i=0;
		for(int x=0; x < field_x; x++) {
			for(int y=0; y < field_y; y++) {
				GO = Instantiate(credits_array[i],new Vector3(0,9,-2),Quaternion.identity) as GameObject;
				GO.transform.parent = gamefield_array[x,y].@object.transform;
				i++;
			}
		}
	}
	
	/// <summary>
	/// Skips empty cells; before the first board is generated field_x and field_y are zero, so
	/// nothing is visited.
	/// </summary>
	private void clear_gamefield() {
		for(var x = 0; x < field_x; x++) {
			for(var y = 0; y < field_y; y++) {
				gamefield_destroy_mask[x,y] = false;
				if(gamefield_array[x,y] != null)
					gamefield_array[x,y].destroy_me(true);
			}
		}
	}
	
	/// <summary>
	/// On level 49 a premade layout is always used. A ch_level of -1 picks a random start field;
	/// any other value picks that challenge room. Layout entries are read in the same order as the
	/// loops, all yy for xx 0 and then xx 1, so on an 8 by 8 board entry j is xx*8+yy, and the
	/// string must hold at least x*y entries.
	/// </summary>
	private void generate_gamefield(int x, int y, bool premade, int ch_level) {
		GameObject explosion_sound = Instantiate(fx_level_start) as GameObject;
		clear_gamefield();
		field_x = x;
		field_y = y;
		if(current_level == 49)
			premade = true;
		int j = 0;
		int tile_id;
		string[] tile_names = null;
		if(premade == true) {
			if(ch_level == -1)
				tile_names = premade_start_fields[(int)Mathf.Floor(Random.Range(0,premade_start_fields.Length-0.1f))].Split(","[0]);
			else {
				tile_names = challenge_rooms[ch_level].Split(","[0]);
				challenge_room_moves_left = 1;
			}
		}
		for(var xx = 0; xx < x; xx++) {
			for(var yy = 0; yy < y; yy++) {
				// Uses the same flooring technique as the start-field pick, and it runs for every
				// cell even when a premade layout decides the tile.
				var rand_tile = (int)Mathf.Floor(Random.Range(0,game_stones.Length-0.1f));
				gamefield_array[xx,yy] = new game_stone();
				if(premade == false) {
					gamefield_array[xx,yy].name = game_stones[rand_tile].name;
					gamefield_array[xx,yy].graphic = game_stones[rand_tile].graphic;
					// Each tile spawns nine units above its grid row.
					gamefield_array[xx,yy].@object = Instantiate(gamefield_array[xx,yy].graphic,new Vector3(xx,yy+9,0),Quaternion.identity) as GameObject;
				}
				else {
					// A leading "1" marks a cell that also gets a bomb coin. The prefix is
					// stripped before the name lookup, so "1" followed by a tile name yields a
					// bomb coin on that tile.
					if(tile_names[j].Substring(0,1) == "1") {
						StartCoroutine(create_bomb_coin(xx,yy,true));
						tile_names[j] = tile_names[j].Substring(1,tile_names[j].Length-1);
					}
					tile_id = return_tile_id(tile_names[j]);
					gamefield_array[xx,yy].name = game_stones[tile_id].name;
					gamefield_array[xx,yy].graphic = game_stones[tile_id].graphic;
					gamefield_array[xx,yy].@object = Instantiate(gamefield_array[xx,yy].graphic,new Vector3(xx,yy+9,0),Quaternion.identity) as GameObject;
					j++;
				}
				
				gamefield_array[xx,yy].offset_y = 8;
				gamefield_array[xx,yy].pos_x = xx;
				gamefield_array[xx,yy].pos_y = yy;
			}
		}
		// The credits come last because they parent to the tile objects created by the loops
		// above.
		if(current_level == 49)
			this_is_finally_the_last_function_in_the_game_before_the_beta_so_yeah_credits();
	}
	
	
	/// Coins
	public Transform coin_10_prefab;
	public Transform coin_5_prefab;
	public Transform coin_2_prefab;
	public Transform coin_1_prefab;
	public GameObject locked_image;
	public float show_coin_delay = 1f;
	public int first_coin;
	public float for_every_other;
	/// <summary>
	/// The coin may be destroyed during the delay, so it is checked before its renderer is turned
	/// back on.
	/// </summary>
	private IEnumerator show_coin(GameObject @object) {
		@object.renderer.enabled = false; //We hide the coin BEFORE it appears, because they are animated but the animation has to synchronise
			//with when the tiles swaps place. Which happens after the coin appears for a fraction of time which looks a little ugly.
		yield return new WaitForSeconds(show_coin_delay);
		if(@object)
			@object.renderer.enabled = true;
	}
	
	/// <summary>
	/// The first first_coin tiles earn one coin and every further for_every_other tiles earn
	/// another. The total is then split greedily into 10, 5, 2 and 1 pieces. With first_coin 4,
	/// for_every_other 2 and 13 tiles: 1 + floor(9/2) = 5, which gives one 5-coin; a total of 17
	/// would give a 10, a 5 and a 2.
	/// </summary>
	private IEnumerator create_coins(int tiles_busted) {
		while(Time.time < next_possible_cpumove) yield return null;
		while(all_stones_in_place == false) yield return null;
		// Challenge levels never receive coins.
		if(map_js.IsChallengeLevel) yield break;
		float coin = 0;
		if(tiles_busted >= first_coin) {
			coin = 1;
			tiles_busted -= first_coin;
		}
		else
			yield break;
		int coin_of_value_ten = 0;
		int coin_of_value_five = 0;
		int coin_of_value_two = 0;
		int coin_of_value_one = 0;
		if(tiles_busted >= for_every_other)
			coin += Mathf.Floor(tiles_busted / for_every_other);
		if(coin >= 10) {
			coin_of_value_ten = (int)(coin / 10);
			coin -= coin_of_value_ten * 10;
		}
		if(coin >= 5) {
			coin_of_value_five = (int)(coin / 5);
			coin -= coin_of_value_five * 5;
		}
		if(coin >= 2) {
			coin_of_value_two = (int)(coin / 2);
			coin -= coin_of_value_two * 2;
		}
		if(coin >= 1) {
			coin_of_value_one = (int)coin;
			coin -= coin_of_value_one;
		}
		int[] coin_counts = { coin_of_value_ten, coin_of_value_five, coin_of_value_two, coin_of_value_one };
		int[] coin_values = { 10, 5, 2, 1 };
		Transform[] coin_prefabs = { coin_10_prefab, coin_5_prefab, coin_2_prefab, coin_1_prefab };
		for(int kind = 0; kind < coin_values.Length; kind++) {
			for(int i = 0; i < coin_counts[kind]; i++) {
				int tries = 0;
				// Tries random cells for each coin; tries is counted before the limit check, so a
				// coin gets at most 65 attempts and is dropped if none of them finds a free tile.
				while(true) {
					tries++;
					int x = Random.Range(0, field_x);
					int y = Random.Range(0, field_y);
					if(has_tile_no_coins(x,y)) {
						if(coin_values[kind] == 10) { //Large coins lock their tile
							gamefield_array[x,y].is_locked = true;
							// lock_me receives locked_image, which is used for the locked tile.
							gamefield_array[x,y].lock_me(locked_image);
						}
						gamefield_array[x,y].got_value = coin_values[kind];
						// The coin is created at the prefab's own position, and place_coin adds
						// the tile's position, so the prefab position acts as an offset from the
						// tile.
						gamefield_array[x,y].coin_object = Instantiate(coin_prefabs[kind], coin_prefabs[kind].position, Quaternion.identity) as Transform;
						place_coin(x,y);
						// The hint system is told the value of each coin that is placed.
						hint_js.check_for_large_coins(coin_values[kind]);
						break;
					}
					if(tries > 64)
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Marks the cell as holding a coin, moves the coin by the tile's position and parents it to
	/// the tile so it follows the tile; show_coin keeps it hidden for show_coin_delay.
	/// </summary>
	private void place_coin(int x, int y) {
		gamefield_array[x,y].got_coin = true;
		Component coin = gamefield_array[x,y].coin_object as Component;
		coin.transform.position = coin.transform.position + gamefield_array[x,y].@object.transform.position;
		coin.transform.parent = gamefield_array[x,y].@object.transform;
		StartCoroutine(show_coin(coin.gameObject));
	}
	
	public bool game_over = false;
	public float game_over_shutter_delay = 2;
	public bool menu_open = false;
	private float start_time;
	public GameObject telescope;
	public Renderer telescope_renderer;
	public GameObject telescope_2d;
	public Texture2D telescope_tex_go_coins;
	public Texture2D telescope_tex_go_time;
	public Texture2D telescope_tex_paused;
	public Texture2D telescope_tex_quit;
	public Texture2D telescope_tex_restart;
	public Texture2D telescope_tex_tryagain;
	
	public GameObject shutter;
	public GameObject shutter_tex;
	public GameObject telescope_menu_button;
	public GameObject yes_button;
	public GameObject no_button;
	public GameObject return_to_map_button;
	public GameObject quit_button;
	public GameObject resume_button;
	public GameObject web_facebook_button;
	public GameObject web_twitter_button;
	public GameObject web_ese_button;
	public GameObject music_button;
	public GameObject sound_button;
	public GameObject animation_button;
	public bool paused = false;
	public bool on_map = false;
	private bool yes_pressed = false;
	private bool no_pressed = false;
	public AudioClip menu_shutter_down_sound;
	public AudioClip menu_shutter_up_sound;
	public bool menu_opening = false;
	public bool menu_closing = false;
	private GameObject new_tutorial;
	
	///DIE CHECKER
	public static gamefield instance;
	public Vector2 land_position;
	/// <summary>
	/// create_coins waits until this is true before placing any coins.
	/// </summary>
	private bool all_stones_in_place = false;
	private bool quick_kill = false;
	private bool dont_generate = false;

	public float coin_speed = 8f;
	public float coin_count_delay = 0.2f;
	public Transform coinbag_effect_prefab;
	private int coin_moving = 0;
	public GameObject coin_bonus_1000;
	public GameObject coin_bonus_2000;
	public GameObject coin_bonus_3000;
	public GameObject coin_bonus_4000;
	public GameObject coin_bonus_5000;
	public GameObject coin_bonus_6000;
	public GameObject coin_bonus_7000;
	public GameObject coin_bonus_8000;
	public GameObject coin_bonus_9000;
	public GameObject coin_bonus_10000;
	public Transform bomb_coin_prefab;
	public GameObject bomb_coin_fx;
	private int max_bad_combos_for_bomb = 3;
	private int tile_victims_in_this_combo = 0;
	private bool weapon_active = false;
	private bool all_blocks_deleted = false;
	public float delay_stone_chainexplosion = 0.2f;
	public float delay_player_control = 0.2f;
	public int bad_combo_counter = 0;
	public Transform points_15;
	public Transform points_30;
	public Transform points_45;
	public Transform points_60;
	public Transform points_75;
	public Transform points_90;
	public Transform points_105;
	public Transform points_120;
	public Transform points_135;
	public Transform points_150;
	
	public Transform multi_2;
	public Transform multi_3;
	public Transform multi_4;
	public Transform multi_5;
	public Transform multi_6;
	public Transform multi_7;
	public Transform multi_8;
	public Transform multi_9;
	public Transform multi_10;
	
	private Vector2 selected;
	private Vector2 change_with;
	private GameObject mouse_over_obj;
	private GameObject selected_obj;
	private GameObject selected_weapon;
	public GameObject fx_click_button;
	public GameObject highlight_selected_tile;
	public GameObject highlight_negative_tile;
	public GameObject highlight_mouse_over;
	public Transform stone_score_prefab;
	public GameObject level_up_object;
	public Renderer level_up_object_renderer;
	public string[] level_up_ani_names;
	public GameObject clock_seconds;
	public GameObject clock_seconds_red;
	public GameObject clock_minutes;
	public GameObject clock_minutes_red;
	public GameObject clock_object;
	public GameObject clock_object_red;
	public GameObject clock_digital;
	public GameObject clock_freeze_effect;
	public GameObject clock_melt_effect;
	public int red_seconds_left = 15;
	public float time_left = 60f;
	public GameObject next_level_score;
	public GameObject next_level_score_challenge;
	/// <summary>
	/// These are static, so their values are shared across instances; MessageShowTime reads
	/// max_level and generate_gamefield checks current_level against 49.
	/// </summary>
	public static int max_level;
	public static int current_level;
	public int[] next_level_scores;
	public int next_lvl_score;
	public GameObject background_plane;
	public Texture2D[] current_level_background;
	public GameObject coin_bag;
	public Texture2D[] coin_bag_tex;
	public int coins = 35;
	public int current_score;
	public Texture2D[] score_number_graphics;
	public GameObject[] score_number1;
	public GameObject[] score_number2;
	public GameObject[] score_number3;
	public GameObject[] score_number4;
	public GameObject[] score_number5;
	public GameObject[] score_number6;
	public GameObject[] score_number7;
	public GameObject[] score_number8;
	public GameObject[] score_number9;
	public GameObject[] score_number10;
	public GameObject[] score_number11;
	public GameObject[] score_number12;
	public int points_a_block = 15;
	private int current_combo;
	private bool open_now;
	private bool all_empty = true;
	private int coin_wait;
	private int temp_coins;
	private float freeze_coin_time;
	public GameObject freezer_graphic;
	public float freeze_coin_add_time = 10;
	public Transform freeze_coin_prefab;
	private int minutes_left;
	private int seconds_left;
	private bool freeze_time;
	private float temp_time;
	public GameObject[] shadows;
	public GameObject[] readys;
	public weapon[] weapon_array;
	private int current_weapon;
	public float multi_duration = 10f;
	public GameObject[] multi_prefab;
	public GameObject current_multi_in_world;
	private int start_multi;
	public GameObject x_slice_obj;
	public float x_slice_delay = 0.06f;
	public GameObject meteor_obj;
	public float meteor_delay = 0.2f;
	public GameObject supernova_obj;
	public float supernova_delay_tiles = 0.1f;
	public Transform color_swap_prefab;
	public float color_swap_delay;
	
}
