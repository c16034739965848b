/*
 * Builds the game's scene in code: build makes the manager and its screen components, links them
 * to each other, then has one build_ step fill each component's fields with placeholder objects,
 * textures, clips and prefabs. Small helpers each make one kind of object (plain art, buttons,
 * shop or choice items, texts, prefabs, timed effects), and set fills fields whose names hold
 * numbers by reflection. Boards and challenge rooms are written as rows of stone initials, which
 * board turns into comma-joined lists of stone names. The shop and the weapon choice are switched
 * off only after all their children exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does the engine's part of loading the game's scene: makes its objects, sets the Inspector values
/// and the data the scene holds, and gives every piece of art a blank placeholder (a game object
/// with a Renderer and an Animation, a Texture2D, an AudioClip). Templates are made prefabs.
/// The board's cells are x 0-7, y 0-7 at z 0; clickable objects lie beside it or in front of it.
/// </summary>
public static class scene
{
	/// <summary>Board rows from top (y 7) to bottom (y 0); '.' is the "empty" stone.</summary>
	public static string[] start_boards = {
		"pgrgbygb yprgrpry gyypbggb pggbbrbp pyrggbyy grgyggpy gbprbpgp pypbyrbg",
		"gyrppgyg pggrppyb yprrbrby ygygppbb ggbgbbgp pbrbryby rggrgbyy gpbrgyyp",
		"gbybpggr ppbrbypy bgbybppg rgrbgrbr yppbpygp gpbpypry yyrgpprg ypgrybgp",
	};

	/// <summary>Challenge rooms, each cleared by one swap.</summary>
	public static string[] rooms = {
		"........ ........ ........ ........ ........ ........ ........ rr.r....",
		"........ ..b..... ........ ..b..... ..b..... ........ ........ ........",
		"........ ........ ........ ........ ......g. ......g. ....gg.g ........",
		"........ ....r... ....r... .yyry... ........ ........ ........ ........",
		"........ ........ ........ ........ ........ ...pp.p. ........ ........",
		"........ ........ ........ ........ r....... ........ r....... r.......",
		"........ ........ ....b... ....b... ..bb.b.. ........ ........ ........",
		"........ ........ ........ ........ .......p .......p ....ggpg ........",
		"........ ........ ........ .yy.y... ........ ........ ........ ........",
		"........ ........ ...p.... ........ ...p.... ...p.... ........ ........",
		"........ ........ ........ ........ ........ ..r..... ..r..... rr.r....",
		"........ ........ .....y.. .....y.. ..bbyb.. ........ ........ ........",
		"........ ........ ........ ........ ........ ........ ....gg.g ........",
		".y...... ........ .y...... .y...... ........ ........ ........ ........",
		"........ ........ ........ .....p.. .....p.. ...pp.p. ........ ........",
		"........ ........ ........ ........ ........ ...g.... ...g.... rrgr....",
		"........ ........ ........ ........ ..bb.b.. ........ ........ ........",
		"........ ........ ........ ....g... ........ ....g... ....g... ........",
	};

	/// <summary>
	/// board finds a name by its first letter, so the initials must stay distinct; game_stones
	/// follows this order too.
	/// </summary>
	public static string[] stone_names = { "red", "blue", "green", "yellow", "purple", "empty" };
	/// <summary>
	/// The index of a weapon here is its slot in weapon_array, its button number, its row on the
	/// left side and the field name of its choice item.
	/// </summary>
	public static string[] weapon_names = { "slice", "meteor", "swap", "supernova", "freeze", "multi" };
	/// <summary>
	/// Kept in step with weapon_names: the choice screen uses all six and the shop the first five.
	/// </summary>
	static string[] weapon_texts = {
		"Slice: clears the row and column of a tile.",
		"Meteor: hits every stone like the one you pick.",
		"Colour swap: turns one colour into another.",
		"Supernova: blasts the rings around a tile.",
		"Freeze: stops the clock for a while.",
		"Multiplier: multiplies your points for a while.",
	};

	/// <summary>Turns rows of stone initials into the game's list of names, column by column.</summary>
	public static string board(string rows)
	{
		// row[0] is the top row, so row[7 - y] is the row at height y. The outer loop is x, so the
		// list runs column by column: for the first start board the first name comes from
		// row[7][0], 'p', giving "purple", and the second from row[6][0], 'g', giving "green". A
		// letter that matches no name finds null, which Join writes as an empty entry.
		string[] row = rows.Split(' ');
		var names = new List<string>();
		for (int x = 0; x < 8; x++)
			for (int y = 0; y < 8; y++)
				names.Add(row[7 - y][x] == '.' ? "empty" : Array.Find(stone_names, n => n[0] == row[7 - y][x]));
		return string.Join(",", names);
	}

	/// <summary>A blank placeholder for a piece of art: a game object with a Renderer and an Animation.</summary>
	static GameObject art(string name, float x, float y, float z, GameObject parent)
	{
		// Every art object gets a Renderer and an Animation, so game code can hide it or play on
		// it whatever it is.
		var go = new GameObject(name);
		go.AddComponent(typeof(Renderer));
		go.AddComponent(typeof(Animation));
		// The parent is set before the position, and position is in world space, so children are
		// placed at absolute coordinates, not offsets from their parent.
		if (parent) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static T add<T>(GameObject go) where T : Component
	{
		return (T)go.AddComponent(typeof(T));
	}

	/// <summary>Sets an Inspector field by name, for the numbered ones.</summary>
	static void set(object target, string field, object value)
	{
		// GetField finds only public fields; a name with no such field gives null and so a
		// NullReferenceException. It serves fields made in loops, such as "coin_bonus_3000".
		target.GetType().GetField(field).SetValue(target, value);
	}

	static T component<T>(string name) where T : Component
	{
		// The object gets only the one component, with no Renderer or Animation.
		return add<T>(new GameObject(name));
	}

	static GameObject prefab(string name, float x, float y, float z)
	{
		var go = art(name, x, y, z, null);
		Engine.make_prefab(go);
		return go;
	}

	/// <summary>A one-shot effect template that removes itself after the given time.</summary>
	static GameObject effect(string name, float seconds)
	{
		// Effects start at z -1, in front of the board at z 0.
		var go = art(name, 0, 0, -1, null);
		add<self_destruct>(go).selfDestructTime = seconds;
		Engine.make_prefab(go);
		return go;
	}

	static GameObject button(string name, string tag, string type, int number, float x, float y, float z, GameObject parent)
	{
		// The tag picks which handler takes the click, and button_name's type and number tell it
		// which button this is; the collider makes it clickable and puts it in host.show's buttons
		// list.
		var go = art(name, x, y, z, parent);
		go.tag = tag;
		add<BoxCollider>(go);
		var b = add<button_name>(go);
		b.type = type;
		b.number = number;
		return go;
	}

	/// <summary>A clickable item of the shop or the weapon choice, on an object named as it, with its buy button; the screen's field of that name holds it.</summary>
	static T item<T>(MonoBehaviour screen, string name, string tag, float x, float y) where T : abstract_item
	{
		// The item is a child of its screen, so it is switched off with the screen; its buy button
		// is a child of the item, 0.8 lower and a little in front.
		var go = art(name, x, y, -5, screen.gameObject);
		go.tag = tag;
		add<BoxCollider>(go);
		var it = add<T>(go);
		// build_shop changes this afterwards for the multiplier upgrade.
		it.item_name = name;
		it.buy_button = art(name + "_buy", x, y - 0.8f, -5.5f, go);
		set(screen, name, it);
		return it;
	}

	static TextMesh text(string name, float x, float y, float z, GameObject parent)
	{
		return add<TextMesh>(art(name, x, y, z, parent));
	}

	static Texture2D texture(string name)
	{
		return new Texture2D(1, 1) { name = name };
	}

	static AudioClip clip(string name, float length)
	{
		return new AudioClip { name = name, length = length };
	}

	static GameObject[] row_of(string name, int count, float x, float y, float z, GameObject parent)
	{
		var list = new GameObject[count];
		// Names count from 1, such as "freeze_level_1", and all of them share one position.
		for (int i = 0; i < count; i++) list[i] = art(name + "_" + (i + 1), x, y, z, parent);
		return list;
	}

	static GameObject[] prefabs(string name, int count)
	{
		var list = new GameObject[count];
		for (int i = 0; i < count; i++) list[i] = prefab(name + "_" + (i + 1), 0, 0, -1);
		return list;
	}

	/// <summary>Builds the scene the player loads and returns its gamefield.</summary>
	public static gamefield build()
	{
		// The camera sits over the middle of the 8 by 8 board, with every object built here at a
		// greater z.
		component<Camera>("camera").transform.position = new Vector3(3.5f, 3.5f, -10);
		// The manager holds the gamefield, map and shop, and each of these gets a reference back
		// to the gamefield, plus the map for the hint system.
		var manager_js = component<manager>("manager");
		manager_js.menu_button_sound = add<AudioSource>(manager_js.gameObject);
		var field = manager_js.gamefield_js = component<gamefield>("gamefield");
		var map = manager_js.map_js = component<map_screen>("map");
		map.gamefield_js = field;
		var shop_js = manager_js.shop_js = component<shop>("shop");
		shop_js.gamefield_js = field;
		var choose = field.choose_weapon_js = component<choose_weapon>("weapon_choice");
		choose.gamefield_js = field;
		var hints = field.hint_js = component<hint_system>("hint_system");
		hints.gamefield_js = field;
		hints.map_js = map;
		var music = field.music = component<music_playlist>("music_playlist");
		add<AudioSource>(music.gameObject);
		music.music_array = new[] { clip("track_1", 20), clip("track_2", 20), clip("track_3", 20) };

		build_stones(field);
		build_field(field);
		build_menu(field);
		build_weapons(field);
		build_map(map);
		build_shop(shop_js);
		build_choice(choose);
		build_hints(hints);
		build_effects();
		// Switched off last, so that the children made by build_shop and build_choice are switched
		// off along with them.
		shop_js.gameObject.SetActiveRecursively(false);
		choose.gameObject.SetActiveRecursively(false);
		return field;
	}

	static void build_stones(gamefield field)
	{
		// One sparks template is shared as fx_1 by every tile prefab.
		var sparks = new GameObject("tile_sparks");
		sparks.transform.position = new Vector3(0, 0, -1);
		add<ParticleEmitter>(sparks).maxEnergy = 0.5f;
		add<destroy_particle_emitter>(sparks).destroy_in = 0.3f;
		Engine.make_prefab(sparks);
		// game_stones follows stone_names, so "empty" also gets a tile prefab and a slot at index
		// 5.
		field.game_stones = new game_stone[stone_names.Length];
		for (int i = 0; i < stone_names.Length; i++)
		{
			var tile = prefab("tile_" + stone_names[i], 0, 0, 0);
			// host.show leaves objects tagged "tile" out of its buttons list.
			tile.tag = "tile";
			add<BoxCollider>(tile);
			add<tiles>(tile).fx_1 = sparks.transform;
			field.game_stones[i] = new game_stone { name = stone_names[i], graphic = tile };
		}
		// Each layout becomes 64 comma-joined stone names.
		field.premade_start_fields = Array.ConvertAll(start_boards, board);
		field.challenge_rooms = Array.ConvertAll(rooms, board);
		// One counter for each of the 18 rooms.
		field.challenges_completed = new int[rooms.Length];
	}

	static void build_field(gamefield field)
	{
		field.sound_tile_swap = clip("tile_swap", 0.3f);
		field.sound_game_over = clip("game_over", 1);
		field.menu_shutter_down_sound = clip("shutter_down", 0.5f);
		field.menu_shutter_up_sound = clip("shutter_up", 0.5f);
		field.tile_mat = new Material();
		field.trans_effect = art("transition", 3.5f, 3.5f, -9, null);
		field.trans_effect_renderer = field.trans_effect.renderer;
		field.trans_effect_renderer.enabled = false;
		field.progress_bar = art("progress_bar", 3.5f, -1, 0, null);
		field.demo_screen = art("demo_screen", 3.5f, 3.5f, -8, null);
		// The buy button is a child of the demo screen, so the next line hides it too.
		button("buy_now", "menu_button", "buynow", 0, 3.5f, 2, -8, field.demo_screen);
		field.demo_screen.SetActiveRecursively(false);

		field.message_prompt = art("message_prompt", 3.5f, 3.5f, -6, null);
		field.message_prompt_renderer = field.message_prompt.renderer;
		field.challenge_text = text("challenge_text", 3.5f, 3.5f, -6.5f, null);
		field.challenge_text.text = "Challenge room! Clear every stone with one move.";
		field.weapon_text = text("weapon_text", 3.5f, 3.5f, -6.5f, null);
		field.weapon_text.text = "Treasure! Pick a weapon to keep.";
		field.normal_level_text = text("normal_level_text", 3.5f, 3.5f, -6.5f, null);
		field.normal_level_text.text = "Match three stones to reach the target score.";
		field.map_text = text("map_text", 3.5f, 3.5f, -6.5f, null);
		field.map_text.text = "Choose where to go next.";
		field.shop_text = text("shop_text", 3.5f, 3.5f, -6.5f, null);
		field.shop_text.text = "Welcome to the shop!";
		// These texts stay hidden until the game turns one on.
		foreach (var t in new[] { field.challenge_text, field.weapon_text, field.normal_level_text, field.map_text, field.shop_text })
			t.gameObject.active = false;

		field.credits_array = prefabs("credit", 64);
		field.tutorial = art("tutorial", 3.5f, 3.5f, -7, null);
		// After 30 seconds the tutorial removes itself, with "tutorial_close" as its destroy
		// message.
		var tutorial_end = add<self_destruct>(field.tutorial);
		tutorial_end.selfDestructTime = 30;
		tutorial_end.destroyMsg = "tutorial_close";
		add<activate_renderer>(field.tutorial);
		var skip = button("skip_tutorial", "menu_button", "skiptutorial", 0, 6.5f, 0.5f, -7, field.tutorial);
		add<mouse_over_effect>(skip).size_change = new Vector3(0.1f, 0.1f, 0);
		// The tutorial is a template, so what appears in play is a clone; host.show looks for
		// "tutorial(Clone)".
		Engine.make_prefab(field.tutorial);
		field.fx_level_start = effect("fx_level_start", 1);
		field.fx_low_on_coins = effect("fx_low_on_coins", 1);
		field.fx_running_out_of_time = effect("fx_running_out_of_time", 1);
		field.fx_level_up = effect("fx_level_up", 1);

		field.coin_10_prefab = prefab("coin_10", 0, 0, -0.5f).transform;
		field.coin_5_prefab = prefab("coin_5", 0, 0, -0.5f).transform;
		field.coin_2_prefab = prefab("coin_2", 0, 0, -0.5f).transform;
		field.coin_1_prefab = prefab("coin_1", 0, 0, -0.5f).transform;
		field.freeze_coin_prefab = prefab("freeze_coin", 0, 0, -0.5f).transform;
		field.bomb_coin_prefab = prefab("bomb_coin", 0, 0, -0.5f).transform;
		field.locked_image = prefab("lock", 0, 0, -0.3f);
		field.first_coin = 4;
		field.for_every_other = 2;
		field.coinbag_effect_prefab = effect("coinbag_effect", 1).transform;
		// Fills coin_bonus_1000 to coin_bonus_10000: for i 3 the field coin_bonus_3000 gets the
		// prefab "coin_bonus_3".
		for (int i = 1; i <= 10; i++) set(field, "coin_bonus_" + i * 1000, prefab("coin_bonus_" + i, 0, 0, -1));

		var bomb = prefab("bomb_explosion", 0, 0, -2);
		add<ParticleEmitter>(bomb).maxEnergy = 0.5f;
		var blast = add<explosion>(bomb);
		blast.emition_duration = 0.5f;
		// The explosion keeps a reference to its own template object.
		blast.yourself = bomb;
		blast.fuse = effect("bomb_fuse", 0.5f);
		blast.big_explosion = prefab("big_explosion", 0, 0, -2);
		add<ParticleEmitter>(blast.big_explosion).maxEnergy = 0.5f;
		add<destroy_particle_emitter>(blast.big_explosion).destroy_in = 1;
		field.bomb_coin_fx = bomb;

		// Fills points_15 to points_150 in steps of 15: i 10 gives points_150.
		for (int i = 1; i <= 10; i++) set(field, "points_" + i * 15, prefab("points_" + i * 15, 0, 0, -1).transform);
		// Fields multi_2 to multi_10 get the prefabs "combo_2" to "combo_10".
		for (int i = 2; i <= 10; i++) set(field, "multi_" + i, prefab("combo_" + i, 0, 0, -1).transform);
		field.stone_score_prefab = prefab("stone_score", 0, 0, -1).transform;

		field.fx_click_button = prefab("click", 0, 0, -9);
		add<AudioSource>(field.fx_click_button);
		add<sound_script>(field.fx_click_button).sounds = new[] { clip("click", 0.2f) };
		add<self_destruct>(field.fx_click_button).selfDestructTime = 0.5f;
		field.highlight_selected_tile = prefab("highlight_selected", 0, 0, -0.1f);
		field.highlight_negative_tile = prefab("highlight_negative", 0, 0, -0.1f);
		field.highlight_mouse_over = prefab("highlight_mouse_over", 0, 0, -0.1f);

		field.level_up_object = art("level_up", 3.5f, 3.5f, -3, null);
		field.level_up_object_renderer = field.level_up_object.renderer;
		field.level_up_object_renderer.enabled = false;
		field.level_up_ani_names = new[] { "level_up" };

		field.clock_object = art("clock", 1, 8.6f, 0, null);
		field.clock_object_red = art("clock_red", 1, 8.6f, 0, null);
		field.clock_seconds = art("clock_seconds", 1, 8.6f, -0.1f, null);
		field.clock_seconds_red = art("clock_seconds_red", 1, 8.6f, -0.1f, null);
		field.clock_minutes = art("clock_minutes", 1, 8.6f, -0.1f, null);
		field.clock_minutes_red = art("clock_minutes_red", 1, 8.6f, -0.1f, null);
		// The red clock parts start inactive beside the normal ones.
		field.clock_object_red.active = false;
		field.clock_seconds_red.active = false;
		field.clock_minutes_red.active = false;
		// host.show reads this text only while its renderer is enabled.
		field.clock_digital = text("clock_digital", 2, 8.6f, 0, null).gameObject;
		field.freezer_graphic = art("freezer", 1, 8.6f, -0.2f, null);
		field.freezer_graphic.active = false;
		field.clock_freeze_effect = effect("clock_freeze_effect", 1);
		field.clock_melt_effect = effect("clock_melt_effect", 1);

		field.next_level_score = text("next_level_score", 6, 8.6f, 0, null).gameObject;
		field.next_level_score_challenge = text("next_level_score_challenge", 6, 8.6f, 0, null).gameObject;
		field.next_level_score_challenge.GetComponent<TextMesh>().text = "Clear every stone!";
		field.next_level_score_challenge.active = false;
		// The target rises by 100 a level: index 0 needs 300 and index 49 needs 300 + 4900 = 5200.
		field.next_level_scores = new int[50];
		for (int i = 0; i < 50; i++) field.next_level_scores[i] = 300 + 100 * i;
		field.background_plane = art("background", 3.5f, 3.5f, 5, null);
		field.current_level_background = new Texture2D[50];
		for (int i = 0; i < 50; i++) field.current_level_background[i] = texture("background_" + i);
		field.coin_bag = art("coin_bag", -2, 0.5f, 0, null);
		// 101 textures, numbered 0 to 100.
		field.coin_bag_tex = new Texture2D[101];
		for (int i = 0; i <= 100; i++) field.coin_bag_tex[i] = texture("coin_bag_" + i);
		field.score_number_graphics = new Texture2D[10];
		for (int i = 0; i < 10; i++) field.score_number_graphics[i] = texture("digit_" + i);
		// Slot n sits at x 7.5 - 0.5n, so slot 1 is at x 7 and slot 12 at x 1.5; each fills the
		// field score_number plus the slot, with ten digit objects.
		for (int slot = 1; slot <= 12; slot++)
		{
			var digits = new GameObject[10];
			for (int d = 0; d < 10; d++) digits[d] = art("score_" + slot + "_" + d, 7.5f - slot * 0.5f, -1.6f, 0, null);
			set(field, "score_number" + slot, digits);
		}
	}

	static void build_menu(gamefield field)
	{
		field.telescope = art("telescope", 3.5f, 3.5f, -4, null);
		field.telescope_renderer = field.telescope.renderer;
		field.telescope_renderer.enabled = false;
		field.telescope_2d = art("telescope_2d", 9.5f, 7.5f, 0, null);
		field.telescope_tex_go_coins = texture("game over: coins");
		field.telescope_tex_go_time = texture("game over: time");
		field.telescope_tex_paused = texture("paused");
		field.telescope_tex_quit = texture("quit?");
		field.telescope_tex_restart = texture("restart?");
		field.telescope_tex_tryagain = texture("try again?");
		// The shutter covers the board and the map in front of the map's buttons, so it takes their clicks.
		field.shutter = art("shutter", 3.5f, 3.5f, -5.8f, null);
		// The collider is 8 by 8, the size of the board centred at 3.5.
		add<BoxCollider>(field.shutter).size = new Vector3(8, 8, 1);
		field.shutter_tex = art("shutter_tex", 3.5f, 3.5f, -5.9f, field.shutter);
		// Hides the shutter together with its texture child.
		field.shutter.SetActiveRecursively(false);

		// The menu button stays visible while the other menu controls are hidden until the menu
		// opens.
		field.telescope_menu_button = button("menu", "menu_button", "menu", 0, 9.5f, 7.5f, 0, null);
		field.resume_button = button("resume", "menu_button", "resume", 0, 3.5f, 5, -6, null);
		field.return_to_map_button = button("return_to_map", "menu_button", "return_to_map", 0, 3.5f, 4, -6, null);
		field.quit_button = button("quit", "menu_button", "quit", 0, 3.5f, 3, -6, null);
		field.yes_button = button("yes", "menu_button", "yes", 0, 2.5f, 2, -6, null);
		field.no_button = button("no", "menu_button", "no", 0, 4.5f, 2, -6, null);
		field.web_facebook_button = button("facebook", "menu_button", "facebook", 0, 1.5f, 0.5f, -6, null);
		field.web_twitter_button = button("twitter", "menu_button", "twitter", 0, 3.5f, 0.5f, -6, null);
		field.web_ese_button = button("ese", "menu_button", "ese", 0, 5.5f, 0.5f, -6, null);
		foreach (var b in new[] { field.resume_button, field.return_to_map_button, field.quit_button, field.yes_button, field.no_button, field.web_facebook_button, field.web_twitter_button, field.web_ese_button })
			b.SetActiveRecursively(false);
		field.music_button = button("music", "menu_button", "music", 0, 9.5f, 6, 0, null);
		field.sound_button = button("sound", "menu_button", "sound", 0, 9.5f, 5, 0, null);
		field.animation_button = button("animation", "menu_button", "animation", 0, 9.5f, 4, 0, null);
		// Music and sound start with their renderers off while animation's stays on; host.show
		// lists them under marks only while enabled.
		field.music_button.renderer.enabled = false;
		field.sound_button.renderer.enabled = false;
		// Hover growth for the menu controls, not for the three web buttons.
		foreach (var b in new[] { field.telescope_menu_button, field.resume_button, field.return_to_map_button, field.quit_button, field.yes_button, field.no_button, field.music_button, field.sound_button, field.animation_button })
			add<mouse_over_effect>(b).size_change = new Vector3(0.1f, 0.1f, 0);
	}

	static void build_weapons(gamefield field)
	{
		field.weapon_array = new weapon[6];
		field.shadows = new GameObject[6];
		field.readys = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			// Weapons stack down the left side at x -2, slice at y 7 and the multiplier at y 2.
			float y = 7 - i;
			field.weapon_array[i] = new weapon { name = weapon_names[i], graphic = new GameObject[0] };
			// Index 5 is plain art with no collider; the others are buttons tagged "weapon" whose
			// number is the weapon's index.
			field.weapon_array[i].@object = i == 5 ? art("weapon_multi", -2, y, 0, null) : button("weapon_" + weapon_names[i], "weapon", "weapon", i, -2, y, 0, null);
			field.shadows[i] = art("shadow_" + weapon_names[i], -2, y, -0.2f, null);
			// The ready signs' names start with "ready_", so host.show lists the visible ones
			// under marks.
			field.readys[i] = art("ready_" + weapon_names[i], -2, y, -0.3f, null);
		}
		// Freeze has five level graphics, all at (-2, 3).
		field.weapon_array[4].graphic = row_of("freeze_level", 5, -2, 3, -0.1f, null);
		// The multiplier's button is its level graphic: do_weapons leaves its object alone.
		field.weapon_array[5].graphic = new GameObject[9];
		// Nine level buttons, all numbered 5, stacked on the multiplier's own spot at (-2, 2).
		for (int i = 0; i < 9; i++) field.weapon_array[5].graphic[i] = button("weapon_multi_" + (i + 1), "weapon", "weapon", 5, -2, 2, -0.1f, null);
		field.multi_prefab = prefabs("multiplier", 9);
		field.x_slice_obj = effect("x_slice", 1);
		field.meteor_obj = effect("meteor", 1);
		field.supernova_obj = effect("supernova", 1);
		field.color_swap_prefab = effect("color_swap", -1).transform;
		field.color_swap_delay = 0.05f;
	}

	/// <summary>
	/// worlds[0] is the world map with a button a world; worlds 1-7 hold 8 level buttons each and
	/// worlds 1-6 three challenge buttons each, then a checkmark a button, a world-map button, a shop
	/// pin with its shop button and a reset button. Level 50 (index 49) is the credits level, which
	/// is never completed, so world 7's buttons 51-56 never unlock.
	/// </summary>
	static void build_map(map_screen map)
	{
		var root = map.gameObject;
		map.toggle_container = art("toggle_container", 0, 0, 0, null);
		map.current_level_obj = text("current_level", 4, 8.6f, 0, null).gameObject;
		map.fx_new_clickable_stuff_map = effect("fx_new_clickable_map", -1);
		map.fx_for_new_unlocked_level = new GameObject[14];
		map.annha_pin = art("pin", 0, 0, -5.5f, root);
		map.annha_pin_ready = button("ready", "map", "map_ready", 0, 0, 0.7f, -6, map.annha_pin);
		map.worlds = new world[8];
		for (int w = 0; w < 8; w++)
		{
			var world = new world { name = w == 0 ? "world map" : "world " + w };
			world.world_gameObject = art("world_" + w + "_map", 0, 0, -5, root);
			world.world_background = art("world_" + w + "_background", 3.5f, 3.5f, 4, root);
			var levels = new List<level>();
			var parent = world.world_gameObject;
			if (w == 0)
				for (int i = 1; i < 8; i++)
					levels.Add(new level { open_at_level = 8 * (i - 1), level_gameObject = button("world_" + i, "map", "world", i, i - 1, 5, -5, parent) });
			else
			{
				for (int i = 0; i < 8; i++)
				{
					// World w's button i is level 8(w - 1) + i + 1, so world 2's first is level 9,
					// and open_at_level is that number less one.
					int number = 8 * (w - 1) + i + 1;
					levels.Add(new level { open_at_level = number - 1, level_gameObject = button("level_" + number, "map", "newlvl", number, i, 6, -5, parent) });
				}
				// w < 7 leaves world 7 without challenges, so challenges run 1 to 18, one for each
				// room.
				for (int j = 0; j < 3 && w < 7; j++)
				{
					// Example: world 2, j 2 is challenge 6 and opens at 8 + 4 + 1 = 13.
					int number = 3 * (w - 1) + j + 1;
					// Challenge buttons share the type "newlvl" with levels; is_challenge_lvl
					// tells them apart.
					levels.Add(new level { open_at_level = 8 * (w - 1) + 2 * j + 1, is_challenge_lvl = true, level_gameObject = button("challenge_" + number, "map", "newlvl", number, 1.5f + 2 * j, 4, -5, parent) });
				}
				// Same type as the world map's buttons, with number 0, the index of the world map.
				world.worldmap_button = button("worldmap_" + w, "map", "world", 0, 0.5f, 2.5f, -5, parent);
			}
			foreach (var l in levels)
			{
				Vector3 p = l.level_gameObject.transform.position;
				// Each checkmark sits 0.3 right and 0.3 down from its button, a little in front;
				// the "_checkmark" ending lets host.show list the visible ones.
				l.checkmark = art(l.level_gameObject.name + "_checkmark", p.x + 0.3f, p.y - 0.3f, -5.2f, parent);
			}
			world.levels = levels.ToArray();
			var pin = art("shop_pin_" + w, 6.5f, 2.5f, -5, parent);
			// Every world, the world map included, gets its own shop pin and shop button.
			world.shop_button = button("shop_" + w, "map", "shop", 0, 6.5f, 2.5f, -5.1f, pin);
			// The reset button is not stored; its tag and type identify it.
			button("reset_" + w, "map", "reset", 0, 3.5f, 2.5f, -5, parent);
			map.worlds[w] = world;
		}
		// The shop pin is world 1's pin, the parent of its shop button.
		map.shop_pin = map.worlds[1].shop_button.transform.parent.gameObject;
		// Switches off every child of the map's root, so all worlds and the player's pin start
		// hidden while the map object itself stays active.
		foreach (Transform child in root.transform) child.gameObject.SetActiveRecursively(false);
	}

	static void build_shop(shop shop_js)
	{
		var root = shop_js.gameObject;
		shop_js.bubble_object = art("shop_bubble", 3.5f, 1.5f, -5, root);
		shop_js.bubble_text = text("shop_bubble_text", 3.5f, 1.5f, -5.1f, shop_js.bubble_object);
		shop_js.cash_prefab = effect("cash", 1).transform;
		string[] names = { "slice", "meteor", "swap", "supernova", "freeze", "multi", "multi_upgrade" };
		// Costs follow the names by index.
		int[] costs = { 20, 20, 25, 25, 15, 10, 30 };
		for (int i = 0; i < names.Length; i++)
		{
			// Four items a row: indexes 0 to 3 at y 6 and x 1, 3, 5, 7; indexes 4 to 6 at y 4 and
			// x 1, 3, 5.
			float x = 1 + 2 * (i % 4), y = i < 4 ? 6 : 4;
			// The name is also the shop field that item fills by reflection, so the shop needs a
			// field for each of the seven names.
			var it = item<shop_item>(shop_js, names[i], "shopitem", x, y);
			// The upgrade keeps "multi_upgrade" as object and field name but takes "multi" as item
			// name.
			it.item_name = i == 6 ? "multi" : names[i];
			it.cost = costs[i];
			// The six weapons refill; only the last item upgrades.
			it.fill = i < 6;
			it.upgrade = i == 6;
			// Only the multiplier and its upgrade get nine level graphics.
			it.graphics = i < 5 ? new GameObject[0] : row_of(names[i] + "_level", 9, x, y + 0.5f, -5.2f, it.gameObject);
			it.description = i < 5 ? weapon_texts[i] + " Refill it for " + costs[i] + " coins." : i == 5 ? "Refill the multiplier at level" : "Upgrade the multiplier for " + costs[i] + " coins.";
		}
		var exit = art("shop_exit", 7, 0.5f, -5, root);
		// The exit is clickable through its collider and tag, but is not a button_name button.
		exit.tag = "shopexit";
		add<BoxCollider>(exit);
	}

	static void build_choice(choose_weapon choose)
	{
		var root = choose.gameObject;
		choose.speech_bubble = art("choice_bubble", 3.5f, 1.5f, -5, root);
		choose.bubble_text = text("choice_bubble_text", 3.5f, 1.5f, -5.1f, choose.speech_bubble);
		choose.fx_picked_weapon = effect("fx_picked_weapon", 1);
		for (int i = 0; i < 6; i++)
			item<weapon_item>(choose, weapon_names[i], "choose", 1 + 2 * (i % 3), i < 3 ? 6 : 4).text = weapon_texts[i] + " Click it again to take it.";
	}

	static void build_hints(hint_system hints)
	{
		hints.hint_frame = art("hint_frame", 3.5f, -0.5f, -3, null);
		// The four hint texts are children of the frame, so hiding the frame hides them too; the
		// fourth is the weapons hint.
		hints.text_1_bombs = text("hint_bombs", 3.5f, -0.5f, -3.1f, hints.hint_frame).gameObject;
		hints.text_1_bombs.GetComponent<TextMesh>().text = "Bomb coins blast their neighbours.";
		hints.text_2_coins = text("hint_coins", 3.5f, -0.5f, -3.1f, hints.hint_frame).gameObject;
		hints.text_2_coins.GetComponent<TextMesh>().text = "Longer matches give bigger coins.";
		hints.text_3_swap = text("hint_swap", 3.5f, -0.5f, -3.1f, hints.hint_frame).gameObject;
		hints.text_3_swap.GetComponent<TextMesh>().text = "You can swap any two stones, near or far.";
		hints.text_4_weapons = text("hint_weapons", 3.5f, -0.5f, -3.1f, hints.hint_frame).gameObject;
		hints.text_4_weapons.GetComponent<TextMesh>().text = "A weapon is ready: click it, then a stone.";
		hints.hint_frame.SetActiveRecursively(false);
		hints.fx_new_clickable_stuff = effect("fx_new_clickable", -1);
	}

	/// <summary>The effect spawner whose methods animation events call, with its prefabs and anchors.</summary>
	static void build_effects()
	{
		var go = new GameObject("effects");
		var fx = add<instantiate>(go);
		int anchors = 0;
		// Only public GameObject fields of instantiate are filled, in the order GetFields gives
		// them.
		foreach (var f in typeof(instantiate).GetFields())
		{
			if (f.FieldType != typeof(GameObject)) continue;
			// Other fields get a one-second effect named after the field less its first four
			// characters; a "position_" field gets an anchor named after the rest of its name.
			// Anchor n goes to x 10 + n % 4, y -2 - n / 4, four to a row: the sixth, n 5, lands at
			// (11, -3).
			if (!f.Name.StartsWith("position_")) f.SetValue(fx, effect(f.Name.Substring(4), 1));
			else f.SetValue(fx, art(f.Name.Substring(9), 10 + anchors % 4, -2 - anchors++ / 4, -1, go));
		}
	}
}
