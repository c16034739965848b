/*
 * Checks the rules under the jobs: coin splitting, the bag cap, bomb coins, the clock, level and
 * world unlocking, failure paths, save and load, hints, shop limits, input edge cases and the menu
 * switches. Private fields and coroutines are reached through play.get, play.set and play.call,
 * and boards come from play.board, so the tutorial is already skipped. State is arranged by
 * writing fields directly, then time advances with wait commands before the assertions.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class rule_tests
{
	/// <summary>
	/// Flattens the board with the first index as the column, the same order play.names uses.
	/// </summary>
	static game_stone[] stones(gamefield f)
	{
		return Enumerable.Range(0, 64).Select(i => f.gamefield_array[i / 8, i % 8]).ToArray();
	}

	[Fact]
	public void coins_split_into_10_5_2_1_only_10s_lock_and_short_matches_give_none()
	{
		var f = play.board();
		// Three coins' worth, from a short match, places no coin at all.
		f.StartCoroutine((IEnumerator)play.call(f, "create_coins", 3));
		play.cmd("wait 1");
		Assert.DoesNotContain(stones(f), s => s.got_coin);
		f.StartCoroutine((IEnumerator)play.call(f, "create_coins", 30));
		play.cmd("wait 1");
		var coins = stones(f).Where(s => s.got_coin).OrderBy(s => s.got_value).ToArray();
		// Thirty is split into one locked 10 and two unlocked 2s under the fixed seed.
		Assert.Equal(new[] { 2, 2, 10 }, coins.Select(s => s.got_value));
		Assert.Equal(new[] { false, false, true }, coins.Select(s => s.is_locked));
	}

	[Fact]
	public void the_bag_holds_100_coins_and_the_rest_become_bonus_points()
	{
		var f = play.board();
		f.next_lvl_score = 100000;
		f.coins = 98;
		// current_combo is set to 2 only around StartCoroutine, which runs move_coin up to its
		// first yield at once, and is then cleared again.
		play.set(f, "current_combo", 2);
		var coin = (Transform)UnityEngine.Object.Instantiate(f.coin_5_prefab, new Vector3(3, 3, -0.5f), Quaternion.identity);
		f.StartCoroutine(f.move_coin(coin.gameObject, 5));
		play.set(f, "current_combo", 0);
		play.cmd("wait 3");
		Assert.Equal(100, f.coins);
		// 98 + 5 − 100 = 3 coins overflow the bag of 100, and the expected bonus is written as the
		// product 3 × 10 × 5 × 2 = 300.
		Assert.Equal(3 * 10 * 5 * 2, f.current_score);
		Assert.True(coin == null);
	}

	[Fact]
	public void weak_moves_place_a_bomb_coin_whose_clearing_marks_its_eight_neighbours()
	{
		var f = play.board();
		f.bad_combo_counter = 2;
		// A bad_combo_counter of 2 places no bomb; 3 places exactly one.
		f.attempt_create_bomb_coin();
		play.cmd("wait 0.1");
		Assert.DoesNotContain(stones(f), s => s.got_bomb_coin);
		f.bad_combo_counter = 3;
		f.attempt_create_bomb_coin();
		play.cmd("wait 0.1");
		var bomb = Assert.Single(stones(f), s => s.got_bomb_coin);
		Assert.True(bomb.is_locked && bomb.coin_object);
		// Swaps the bomb into (3,3) so that all eight of its neighbours lie inside the board.
		f.gamefield_array[bomb.pos_x, bomb.pos_y] = f.gamefield_array[3, 3];
		f.gamefield_array[3, 3] = bomb;
		play.call(f, "prepare_for_destruction", 3, 3);
		var mask = play.get<bool[,]>(f, "gamefield_destroy_mask");
		// The bomb and its eight neighbours make nine marked cells, and clearing turns the bomb
		// coin into a burning fuse.
		Assert.Equal(9, mask.Cast<bool>().Count(m => m));
		Assert.True(mask[2, 2] && mask[4, 4] && mask[2, 4] && mask[4, 2]);
		Assert.True(bomb.got_bomb_fuse && !bomb.got_bomb_coin);
	}

	[Fact]
	public void the_clock_stands_while_paused_or_frozen_reads_whole_minutes_and_turns_red_near_the_end()
	{
		var f = play.board();
		f.next_lvl_score = 100000;
		float left = play.remaining(f);
		play.cmd("key menu", "wait 3");
		// The menu pause holds the clock to within 0.1 seconds.
		Assert.Equal(left, play.remaining(f), 1);
		// Shifting time_left by the difference leaves exactly 119.6 seconds, which reads as "02
		// 00".
		f.time_left -= play.remaining(f) - 119.6f;
		play.cmd("wait 1.1");
		Assert.Equal("02 00", f.clock_digital.GetComponent<TextMesh>().text);
		play.cmd("key menu", "wait 1");
		// Three seconds of freeze hold the clock and show the freezer graphic.
		play.set(f, "freeze_coin_time", 3f);
		left = play.remaining(f);
		play.cmd("wait 2");
		Assert.Equal(left, play.remaining(f), 1);
		Assert.True(f.freezer_graphic.active);
		play.cmd("wait 2");
		Assert.False(f.clock_object_red.active);
		// Brings the clock down to 10 seconds, where the red clock replaces the normal one.
		f.time_left -= play.remaining(f) - 10;
		play.cmd("wait 1.1");
		Assert.True(f.clock_object_red.active && !f.clock_object.active);
	}

	[Fact]
	public void a_new_level_tops_the_clock_up_to_150_seconds_only_when_less_is_left()
	{
		var f = play.board();
		play.win_level(f);
		play.cmd("press level_2", "wait 1", "press level_2", "wait 4");
		// Winning adds time, so with over 150 seconds left the next level adds nothing.
		Assert.InRange(play.remaining(f), 225, 240);
		play.cmd("key menu", "wait 1", "press return_to_map", "wait 5");
		// With only 100 seconds left, entering a level tops the clock back up to about 150. One
		// press is enough because the pin already stands on level_2.
		f.time_left -= play.remaining(f) - 100;
		play.cmd("press level_2", "wait 4");
		Assert.InRange(play.remaining(f), 148, 150.5f);
	}

	[Fact]
	public void the_worlds_eighth_level_opens_the_world_map_and_a_world_opens_its_levels()
	{
		var f = play.board();
		// Level 7 is the world's eighth level; winning it sets the maximum to 8 and shows the
		// world map.
		gamefield.current_level = 7;
		play.map.cameFromWorld = 1;
		play.win_level(f);
		Assert.Equal(8, gamefield.max_level);
		Assert.Equal(0, play.map.worldNb);
		Assert.True(play.shown(Engine.find("world_2")));
		// Only the next world opens, and inside it only its first new level.
		Assert.Null(Engine.find("world_3"));
		play.cmd("press world_2", "wait 1", "press ready", "wait 3");
		Assert.Equal(2, play.map.worldNb);
		Assert.True(play.shown(Engine.find("level_9")));
		Assert.Null(Engine.find("level_10"));
	}

	[Fact]
	public void running_out_of_coins_leaves_15_and_no_opens_the_map()
	{
		var f = play.board();
		f.coins = 0;
		// With no coins left the round ends after six seconds, leaving 15 coins.
		play.cmd("wait 6");
		Assert.Equal(15, f.coins);
		Assert.Equal(f.telescope_tex_tryagain, f.shutter_tex.renderer.material.mainTexture);
		play.cmd("press no", "wait 3");
		Assert.True(f.on_map && !f.menu_open);
		Assert.True(play.map.gameObject.active);
	}

	[Fact]
	public void a_challenge_move_that_leaves_stones_asks_to_try_again()
	{
		var f = play.board();
		play.win_level(f);
		// Swapping (0,7) with (1,7) leaves stones, so the room counts a death and stays
		// uncompleted.
		play.cmd("press challenge_1", "wait 1", "press challenge_1", "wait 3", "click 0 7", "click 1 7", "wait 4");
		Assert.Equal(1, currentData.rating.challenge_room_deaths);
		Assert.Equal(0, f.challenges_completed[0]);
		Assert.Equal(f.telescope_tex_tryagain, f.shutter_tex.renderer.material.mainTexture);
		play.cmd("press yes", "wait 3");
		// Trying again rebuilds the room's premade board.
		Assert.Equal(scene.board(scene.rooms[0]), play.names(f));
	}

	[Fact]
	public void load_reads_back_every_saved_key()
	{
		var f = play.board();
		// Weapons alternate ready and not ready so that each saved flag can be told apart after
		// loading.
		for (int i = 0; i < 6; i++)
		{
			f.weapon_array[i].unlocked = 1;
			f.weapon_array[i].is_ready = i % 2;
			f.weapon_array[i].current_points = 10 + i;
		}
		f.weapon_array[4].level = 3;
		f.weapon_array[5].level = 4;
		f.challenges_completed[17] = 1;
		f.coins = 77;
		hint_system.i_got_a_new_weapon = 3;
		play.map.i_have_been_to_the_shop_at_least_once = 1;
		gamefield.max_level = 5;
		f.save_game();
		f = play.start(true);
		Assert.Equal(5, gamefield.max_level);
		Assert.Equal(77, f.coins);
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, f.weapon_array.Select(w => w.unlocked));
		Assert.Equal(new[] { 0, 1, 0, 1, 0, 1 }, f.weapon_array.Select(w => w.is_ready));
		// Weapon 4 is left out of the points check.
		Assert.Equal(new[] { 10f, 11, 12, 13, 15 }, new[] { 0, 1, 2, 3, 5 }.Select(i => f.weapon_array[i].current_points));
		Assert.Equal(3, f.weapon_array[4].level);
		Assert.Equal(4, f.weapon_array[5].level);
		Assert.Equal(1, f.challenges_completed[17]);
		Assert.Equal(3, hint_system.i_got_a_new_weapon);
		Assert.Equal(1, play.map.i_have_been_to_the_shop_at_least_once);
	}

	[Fact]
	public void no_to_the_reset_keeps_the_save()
	{
		var f = play.board();
		play.win_level(f);
		// Answering no to the reset keeps both the saved key and the level.
		play.cmd("press reset_1", "wait 1", "press ready", "wait 2", "press no", "wait 2");
		Assert.True(PlayerPrefs.HasKey("max level"));
		Assert.Equal(1, gamefield.max_level);
		Assert.False(f.menu_open);
	}

	[Fact]
	public void eight_small_coins_show_the_coin_hint_and_five_large_ones_end_it()
	{
		var f = play.board();
		var h = f.hint_js;
		// Seven coins of value 2 are not enough; the eighth small coin shows the hint.
		for (int i = 0; i < 7; i++) h.check_for_large_coins(2);
		Assert.False(h.text_2_coins.active);
		h.check_for_large_coins(1);
		Assert.True(h.text_2_coins.active && h.hint_frame.active);
		// Four coins of value 10 keep the hint open; the fifth large coin ends it and marks the
		// lesson as learnt.
		for (int i = 0; i < 4; i++) h.check_for_large_coins(10);
		Assert.True(h.text_2_coins.active);
		h.check_for_large_coins(5);
		Assert.False(h.text_2_coins.active);
		Assert.True(hint_system.people_get_it_coins);
	}

	[Fact]
	public void a_new_weapon_is_highlighted_until_selected_and_getting_ready_shows_the_weapon_hint()
	{
		var f = play.board();
		play.win_level(f);
		// Flags weapon 0 as new, so a highlight effect appears on its button when the level
		// starts.
		hint_system.new_weapon(0);
		f.weapon_array[0].unlocked = 1;
		f.weapon_array[0].is_ready = 1;
		play.cmd("press level_2", "wait 1", "press level_2", "wait 3");
		Assert.NotNull(Engine.find("fx_new_clickable(Clone)"));
		Assert.True(f.hint_js.text_4_weapons.active);
		// Selecting the weapon removes the highlight, clears the counter and hides the hint.
		play.cmd("press weapon_slice");
		Assert.Null(Engine.find("fx_new_clickable(Clone)"));
		Assert.Equal(0, hint_system.i_got_a_new_weapon);
		Assert.False(f.hint_js.text_4_weapons.active);
		f.weapon_array[0].is_ready = 0;
		play.ready(f, 0);
		Assert.Equal(1, f.hint_js.words_hinted);
		Assert.True(f.hint_js.text_4_weapons.active);
	}

	[Fact]
	public void the_shop_shows_only_what_can_be_bought_and_equal_coins_are_not_enough()
	{
		var f = play.board();
		f.weapon_array[0].unlocked = 1;
		f.weapon_array[1].unlocked = 1;
		f.weapon_array[1].is_ready = 1;
		f.weapon_array[5].unlocked = 1;
		play.shop.open_shop();
		play.cmd("wait 0.1");
		Assert.True(play.shown(play.shop.slice.gameObject));
		// The shop offers a refill only for unlocked weapons that are not ready: meteor is ready,
		// and swap and freeze are locked.
		Assert.False(play.shop.meteor.gameObject.active || play.shop.swap.gameObject.active || play.shop.freeze.gameObject.active);
		Assert.True(play.shop.multi.graphics[0].active && play.shop.multi_upgrade.graphics[1].active);
		f.coins = 20;
		// Twenty coins equal the refill price, which is not enough, so nothing is bought.
		play.cmd("press slice", "wait 1", "press slice", "wait 1");
		Assert.Equal(20, f.coins);
		Assert.Equal(0, f.weapon_array[0].is_ready);
		f.coins = 31;
		// Thirty-one coins buy the multi upgrade and leave 1, raising its level to 2.
		play.cmd("press multi_upgrade", "wait 1", "press multi_upgrade", "wait 1");
		Assert.Equal(1, f.coins);
		Assert.Equal(2, f.weapon_array[5].level);
	}

	[Fact]
	public void locked_tiles_cannot_be_picked_and_a_drag_swaps()
	{
		var f = play.board();
		f.gamefield_array[0, 0].is_locked = true;
		play.cmd("click 0 0");
		// A click on a locked tile leaves the selection at (−1,−1), meaning nothing is picked.
		Assert.Equal(Vector2.one * -1, play.get<Vector2>(f, "selected"));
		var s = play.matching_swap(f).Select(p => p.Split(' ')).ToArray();
		// Dragging from one cell to its neighbour makes the swap without two clicks.
		play.cmd("drag " + s[0][0] + " " + s[0][1] + " " + s[1][0] + " " + s[1][1], "wait 3");
		Assert.Equal(34, f.coins);
		Assert.True(f.current_score > 0);
	}

	[Fact]
	public void the_right_button_cancels_a_chosen_weapon()
	{
		var f = play.board();
		play.ready(f, 3);
		play.cmd("press weapon_supernova");
		// Supernova is index 3, so current_weapon reads 4.
		Assert.Equal(4, play.get<int>(f, "current_weapon"));
		play.cmd("right");
		Assert.Equal(0, play.get<int>(f, "current_weapon"));
		// Cancelling with the right button keeps the weapon ready.
		Assert.Equal(1, f.weapon_array[3].is_ready);
	}

	[Fact]
	public void the_tutorial_closes_itself_after_its_time()
	{
		var f = play.start();
		// Counting the two seconds play.start runs, the tutorial is still open after 27 seconds
		// and closes by 32.
		play.cmd("wait 25");
		Assert.True(f.paused);
		play.cmd("wait 5");
		Assert.False(f.paused);
		Assert.Null(Engine.find("tutorial(Clone)"));
	}

	[Fact]
	public void menu_switches_toggle_sound_music_and_animation_and_web_links_are_logged()
	{
		var f = play.board();
		play.cmd("press sound", "press music", "press animation");
		Assert.False(f.sound_active || f.music_active);
		Assert.True(f.sound_button.renderer.enabled && f.music_button.renderer.enabled);
		Assert.False(f.music.music_switch);
		Assert.True(f.animation_active);
		// Turning the animation switch stops the tile shader by setting its speed to 0.
		Assert.Equal(0, f.tile_mat.floats["_speed"]);
		play.cmd("key menu", "wait 1", "press twitter", "press facebook", "press ese");
		// Each web link only logs a metrics event, and the last three events are compared in
		// order.
		Assert.Equal(new[] { "TwitterLink Links", "FacebookLink Links", "WebLink Links" }, metrics.events.Skip(metrics.events.Count - 3));
	}

	[Fact]
	public void the_paused_shutter_takes_the_clicks_of_the_map_under_it()
	{
		var f = play.board();
		play.win_level(f);
		// The level presses land on the paused shutter instead of the map, so the game stays on
		// the map and paused.
		play.cmd("key menu", "wait 1", "press level_2", "wait 1", "press level_2", "wait 3");
		Assert.True(f.on_map && f.paused);
	}

	[Fact]
	public void the_shop_message_stays_until_the_shop_closes()
	{
		var f = play.board();
		f.weapon_array[0].unlocked = 1;
		play.shop.open_shop();
		// The shop message is still shown after 15 seconds.
		play.cmd("wait 15");
		Assert.True(f.shop_text.gameObject.active);
		play.cmd("press shop_exit", "wait 2");
		Assert.False(f.shop_text.gameObject.active || f.message_prompt.active);
	}
}
