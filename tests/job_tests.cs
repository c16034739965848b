/*
 * Plays each job through the scene that play.start builds, asserting what a player would see.
 * Every test starts from a fresh engine, a deleted or kept PlayerPrefs file, Random seeded with 1
 * and cleared static level and hint fields. Exact coin and score values therefore rest on that
 * seed and the premade boards. Commands go through play.cmd, which fails a test at once if the
 * engine logged any error after a step.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job of shared/JOBS.md, played through the start's scene.</summary>
public class job_tests
{
	[Fact]
	public void new_game_drops_a_premade_board_and_waits_for_the_tutorial()
	{
		var f = play.start();
		Assert.Contains(play.names(f), Array.ConvertAll(scene.start_boards, scene.board));
		// i / 8 and i % 8 walk all 64 cells of the 8 by 8 grid, with the first index as the
		// column.
		Assert.True(Enumerable.Range(0, 64).All(i => f.gamefield_array[i / 8, i % 8].is_on_position()));
		// A new game must start with no weapon unlocked.
		Assert.All(f.weapon_array, w => Assert.Equal(0, w.unlocked));
		Assert.True(f.paused);
		Assert.NotNull(Engine.find("tutorial(Clone)"));
		// The tutorial keeps the game paused until it is skipped, so the pause flag is only
		// checked after the skip and a second of play.
		play.cmd("press skip_tutorial", "wait 1");
		Assert.False(f.paused);
		Assert.Null(Engine.find("tutorial(Clone)"));
	}

	[Fact]
	public void a_swap_that_makes_a_line_clears_it_scores_and_refills()
	{
		var f = play.board();
		play.swap(f);
		Assert.Equal(34, f.coins);
		Assert.True(f.current_score >= 45);
		// Every weapon, locked or not, is expected to have gained exactly as many points as the
		// score.
		Assert.All(f.weapon_array, w => Assert.Equal(f.current_score, w.current_points));
		Assert.False(play.has_line(f));
		Assert.True(Enumerable.Range(0, 64).All(i => !f.gamefield_array[i / 8, i % 8].deleted && f.gamefield_array[i / 8, i % 8].@object));
		// Raises the target out of reach so the extra score below cannot end the level.
		f.next_lvl_score = 100000;
		int score = f.current_score;
		f.gamefield_array[3, 3].points = 15;
		f.gamefield_array[0, 7].@object.transform.position += new Vector3(0, 1, 0);
		// destroy_block is a coroutine reached by reflection, so its result is cast back to
		// IEnumerator. It is started twice on the same cell, and a gain of only 15 shows that the
		// second call does not score a cleared cell again.
		f.StartCoroutine((System.Collections.IEnumerator)play.call(f, "destroy_block", 3, 3, 0f));
		f.StartCoroutine((System.Collections.IEnumerator)play.call(f, "destroy_block", 3, 3, 0f));
		play.cmd("wait 1");
		Assert.Equal(score + 15, f.current_score);
	}

	[Fact]
	public void cleared_tiles_bring_coins_and_a_cleared_coin_flies_into_the_bag()
	{
		var f = play.board();
		f.next_lvl_score = 100000;
		play.ready(f, 0);
		play.cmd("press weapon_slice", "click 3 3", "wait 7");
		var coins = Enumerable.Range(0, 64).Select(i => f.gamefield_array[i / 8, i % 8]).Where(s => s.got_coin).ToList();
		Assert.NotEmpty(coins);
		// Every coin on the board must hold one of the four values 10, 5, 2 or 1.
		Assert.All(coins, s => Assert.Contains(s.got_value, new[] { 10, 5, 2, 1 }));
		// Locked coins are skipped, and First throws if every coin is locked.
		var coin = coins.First(s => !s.is_locked);
		int bag = f.coins;
		// ready recharges the slice before the second shot.
		play.ready(f, 0);
		play.cmd("press weapon_slice", "click " + coin.pos_x + " " + coin.pos_y, "wait 9");
		// At least, not exactly, because the second slice can also clear other coins.
		Assert.True(f.coins >= bag + coin.got_value);
	}

	[Fact]
	public void time_out_ends_the_round_and_yes_restarts_the_level()
	{
		var f = play.board();
		// One second left, so the round times out within the wait.
		f.time_left = 1;
		play.cmd("wait 7");
		Assert.True(f.menu_open);
		Assert.Equal(f.telescope_tex_tryagain, f.shutter_tex.renderer.material.mainTexture);
		Assert.Equal(35, f.coins);
		play.cmd("press yes", "wait 3");
		Assert.False(f.menu_open || f.paused || f.on_map);
		// play.remaining subtracts the time since the private start_time from time_left, and the
		// restart is expected to leave about 150 seconds.
		Assert.InRange(play.remaining(f), 145, 150.5f);
	}

	[Fact]
	public void passing_the_target_raises_the_level_adds_time_saves_and_opens_the_map()
	{
		var f = play.board();
		play.win_level(f);
		Assert.Equal(1, gamefield.current_level);
		Assert.Equal(1, gamefield.max_level);
		Assert.InRange(play.remaining(f), 230, 240);
		// The new maximum level must already be saved when the map opens.
		Assert.Equal(1, PlayerPrefs.GetInt("max level"));
		Assert.True(f.on_map);
		Assert.True(play.shown(Engine.find("level_2")));
		Assert.Equal(1, play.map.worldNb);
	}

	[Fact]
	public void the_map_flies_the_pin_to_a_level_and_a_second_click_starts_it()
	{
		var f = play.board();
		f.weapon_array[0].unlocked = 1;
		f.weapon_array[0].ready_points = 100000;
		play.map.worlds[1].shop_button = null;
		play.win_level(f);
		// The first press only flies the pin to the level and shows it as ready; the second press
		// below starts the level.
		play.cmd("press level_2", "wait 1");
		Assert.Equal(Engine.find("level_2").transform.position, play.map.annha_pin.transform.position);
		Assert.True(play.shown(play.map.annha_pin_ready));
		play.cmd("press level_2", "wait 3");
		Assert.False(f.on_map);
		Assert.Equal(1, gamefield.current_level);
		Assert.Equal("400", f.next_level_score.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void a_challenge_room_cleared_in_its_one_move_opens_the_weapon_choice()
	{
		var f = play.board();
		play.win_level(f);
		// Each challenge button is pressed twice, once to move the pin and once to enter, and the
		// room board must equal the first premade room.
		play.cmd("press challenge_1", "wait 1", "press challenge_1", "wait 3");
		Assert.True(play.map.IsChallengeLevel);
		Assert.Equal(scene.board(scene.rooms[0]), play.names(f));
		// The one swap of cells (2,0) and (3,0) clears the room.
		play.cmd("click 2 0", "click 3 0", "wait 4");
		Assert.Equal(1, f.challenges_completed[0]);
		Assert.Equal(34, f.coins);
		Assert.True(f.choose_weapon_js.gameObject.active);
	}

	[Fact]
	public void choosing_a_weapon_takes_it_on_the_second_click()
	{
		var f = play.board();
		play.win_level(f);
		play.win_challenge();
		// The first press only shows the weapon's text and buy button and leaves it locked; the
		// second press takes it.
		play.cmd("press meteor", "wait 1");
		Assert.Equal(f.choose_weapon_js.meteor.text, f.choose_weapon_js.bubble_text.text);
		Assert.True(f.choose_weapon_js.meteor.buy_button.active);
		Assert.Equal(0, f.weapon_array[1].unlocked);
		play.cmd("press meteor", "wait 3");
		Assert.Equal(1, f.weapon_array[1].unlocked);
		Assert.Equal(1, f.weapon_array[1].is_ready);
		// Taking a weapon also sets the hint counter and saves the weapon under its own key.
		Assert.Equal(2, hint_system.i_got_a_new_weapon);
		Assert.Equal(1, PlayerPrefs.GetInt("got meteor"));
		Assert.False(f.choose_weapon_js.gameObject.active);
		Assert.True(f.on_map);
	}

	[Fact]
	public void a_ready_weapon_fires_on_a_tile_and_clicking_it_again_cancels()
	{
		var f = play.board();
		f.next_lvl_score = 100000;
		play.ready(f, 0);
		// The slice stays shown as ready after its ready_points are raised.
		f.weapon_array[0].ready_points = 1000;
		Assert.True(f.readys[0].active);
		// Collects the stones of row 3 and column 3 before the shot. They are checked with == null
		// because Unity's overloaded == reports destroyed objects as null.
		var cross = Enumerable.Range(0, 8).SelectMany(i => new[] { f.gamefield_array[3, i].@object, f.gamefield_array[i, 3].@object }).ToList();
		play.cmd("press weapon_slice", "click 3 3", "wait 3");
		Assert.All(cross, o => Assert.True(o == null));
		Assert.Equal(0, f.weapon_array[0].is_ready);
		play.ready(f, 1);
		play.cmd("press weapon_meteor");
		// current_weapon holds the weapon index plus one, so meteor at index 1 reads 2 and 0 means
		// no weapon. Pressing the same button again cancels it.
		Assert.Equal(2, play.get<int>(f, "current_weapon"));
		play.cmd("press weapon_meteor");
		Assert.Equal(0, play.get<int>(f, "current_weapon"));
		play.cmd("wait 3");
		play.ready(f, 2);
		// The colour swap weapon needs two neighbouring cells whose swap makes a line, as
		// matching_swap finds them.
		var s = play.matching_swap(f);
		play.cmd("press weapon_swap", "click " + s[0], "click " + s[1], "wait 1");
		Assert.NotNull(Engine.find("color_swap(Clone)"));
		play.cmd("wait 3");
		Assert.Null(Engine.find("color_swap(Clone)"));
	}

	[Fact]
	public void the_shop_sells_a_refill_when_the_coins_exceed_its_cost()
	{
		var f = play.board();
		f.weapon_array[0].unlocked = 1;
		f.weapon_array[0].ready_points = 100000;
		play.win_level(f);
		// Thirty coins against a refill that this test shows to cost 20.
		f.coins = 30;
		// Pressing the shop pin asks first, and the shop only opens after ready.
		play.cmd("press shop_1", "wait 1", "press ready", "wait 2");
		Assert.True(play.shop.gameObject.active);
		play.cmd("press slice", "wait 1");
		Assert.Equal(play.shop.slice.description, play.shop.bubble_text.text);
		play.cmd("press slice", "wait 1");
		Assert.Equal(10, f.coins);
		Assert.Equal(1, f.weapon_array[0].is_ready);
		Assert.Equal("Thaaaaaank you !", play.shop.bubble_text.text);
		play.cmd("press shop_exit", "wait 3");
		Assert.False(play.shop.gameObject.active);
		Assert.True(f.on_map);
		// Leaving the shop saves the coin count.
		Assert.Equal(10, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void the_pause_menu_resumes_returns_to_the_map_and_quits()
	{
		// Uses start without the tutorial skip, so the menu is opened over a paused game.
		var f = play.start();
		play.cmd("press menu", "wait 2");
		Assert.True(f.menu_open && f.paused);
		Assert.Equal(f.telescope_tex_paused, f.shutter_tex.renderer.material.mainTexture);
		play.cmd("press resume", "wait 1");
		Assert.False(f.menu_open || f.paused);
		play.cmd("key menu", "wait 1", "press return_to_map", "wait 3");
		Assert.True(f.on_map && !f.menu_open);
		// Answering no to quit keeps the paused shutter and requests no quit.
		play.cmd("key menu", "wait 1", "press quit", "wait 1.5", "press no", "wait 1.5");
		Assert.Equal(f.telescope_tex_paused, f.shutter_tex.renderer.material.mainTexture);
		Assert.False(Application.quit_requested);
		play.cmd("press quit", "wait 1.5", "press yes");
		Assert.True(Application.quit_requested);
	}

	[Fact]
	public void a_second_start_loads_the_save_and_the_reset_pin_deletes_it()
	{
		var f = play.board();
		play.win_level(f);
		// start(true) keeps the PlayerPrefs file, so the saved progress is loaded and the tutorial
		// is not shown again.
		f = play.start(true);
		Assert.Equal(1, gamefield.max_level);
		Assert.True(f.on_map);
		Assert.Null(Engine.find("tutorial(Clone)"));
		play.cmd("press reset_1", "wait 1", "press ready", "wait 2");
		Assert.Equal(f.telescope_tex_restart, f.shutter_tex.renderer.material.mainTexture);
		play.cmd("press yes", "wait 3");
		// Answering yes deletes the save and sets the level back to 0, and the tutorial returns.
		Assert.False(PlayerPrefs.HasKey("max level"));
		Assert.Equal(0, gamefield.max_level);
		Assert.NotNull(Engine.find("tutorial(Clone)"));
	}

	[Fact]
	public void three_short_swaps_show_the_swap_hint_and_a_long_one_ends_it()
	{
		var f = play.board();
		f.next_lvl_score = 100000;
		// Two short swaps of the same neighbouring pair are not yet enough for the hint.
		play.cmd("click 0 7", "click 1 7", "wait 3", "click 0 7", "click 1 7", "wait 3");
		Assert.False(f.hint_js.text_3_swap.active);
		play.cmd("click 0 7", "click 1 7", "wait 3");
		Assert.True(f.hint_js.text_3_swap.active);
		// A swap between opposite corners counts as long and ends the hint.
		play.cmd("click 0 0", "click 7 7", "wait 3");
		Assert.False(f.hint_js.text_3_swap.active);
		Assert.True(hint_system.people_get_it_moves);
	}

	[Fact]
	public void the_level_message_opens_after_a_second_and_closes_after_its_time()
	{
		var f = play.board();
		play.win_level(f);
		play.cmd("press level_2", "wait 1", "press level_2", "wait 1.5");
		Assert.False(f.normal_level_text.gameObject.active);
		play.cmd("wait 1.5");
		Assert.True(f.normal_level_text.gameObject.active && f.message_prompt.active);
		play.cmd("wait 7");
		Assert.False(f.normal_level_text.gameObject.active || f.message_prompt.active);
	}

	[Fact]
	public void score_digits_coin_bag_and_clock_show_the_state()
	{
		var f = play.board();
		f.current_score = 345;
		f.next_lvl_score = 1000;
		f.coins = 42;
		play.cmd("wait 1.1");
		// score_number1 holds the ones digit, score_number2 the tens and score_number3 the
		// hundreds, so 345 lights indexes 5, 4 and 3. Only these three digits are lit.
		Assert.True(f.score_number1[5].renderer.enabled && f.score_number2[4].renderer.enabled && f.score_number3[3].renderer.enabled);
		Assert.Equal(3, f.score_number1.Concat(f.score_number2).Concat(f.score_number3).Concat(f.score_number4).Count(d => d.renderer.enabled));
		// The coin bag texture is indexed by the coin count.
		Assert.Equal(f.coin_bag_tex[42], f.coin_bag.renderer.material.mainTexture);
		// The shown target is what is still missing: 1000 − 345 = 655.
		Assert.Equal("655", f.next_level_score.GetComponent<TextMesh>().text);
		// The expected text is built from play.remaining minus 120, so it assumes between two and
		// three minutes are left.
		Assert.Equal("02  " + (int)Math.Round(play.remaining(f) - 120), f.clock_digital.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void the_last_level_hangs_the_credits_on_a_premade_board()
	{
		var f = play.board();
		// Selecting place 49 and starting a level sends the game to level 49.
		play.map.current_selected_place = 49;
		f.StartCoroutine(f.start_new_lvl());
		play.cmd("wait 3");
		Assert.Equal(49, gamefield.current_level);
		Assert.Contains(play.names(f), Array.ConvertAll(scene.start_boards, scene.board));
		// Reads the first child of each stone; all 64 names must differ and begin with "credit_".
		var credits = Enumerable.Range(0, 64).Select(i => f.gamefield_array[i / 8, i % 8].@object.transform.GetChild(0).name).Distinct();
		Assert.Equal(64, credits.Count(n => n.StartsWith("credit_")));
	}

	[Fact]
	public void music_plays_its_tracks_in_turn_and_stops_when_switched_off()
	{
		var f = play.board();
		var m = f.music;
		Assert.True(m.audio.isPlaying);
		Assert.Equal(0.18f, m.audio.volume);
		// After 18 seconds the music has moved on to the second track.
		play.cmd("wait 18");
		Assert.Equal(1, m.current_track);
		play.cmd("press music", "wait 1");
		Assert.False(m.audio.isPlaying);
		Assert.Equal(0, m.audio.volume);
		play.cmd("press music", "wait 1");
		Assert.True(m.audio.isPlaying);
	}

	[Fact]
	public void effects_spawn_play_and_remove_themselves()
	{
		var f = play.start();
		Assert.True(Engine.find("tutorial(Clone)").renderer.enabled);
		play.cmd("press skip_tutorial", "wait 1");
		// The three effects spawned by doInstantiate_red_04 must appear at the position of this
		// anchor object.
		Vector3 anchor = Engine.find("obj_red_explosion_04").transform.position;
		play.cmd("send effects doInstantiate_red_04");
		foreach (var name in new[] { "red_confetti(Clone)", "default_explosion(Clone)", "red_sparks(Clone)" })
			Assert.Equal(anchor, Engine.find(name).transform.position);
		play.cmd("wait 1");
		Assert.Null(Engine.find("red_sparks(Clone)"));
		// The bomb coin effect shows a fuse, removes itself, leaves a big explosion, and that
		// explosion removes itself too.
		var bomb = (GameObject)UnityEngine.Object.Instantiate(f.bomb_coin_fx, new Vector3(2, 2, -2), Quaternion.identity);
		play.cmd("wait 0.3");
		Assert.NotNull(Engine.find("bomb_fuse(Clone)"));
		play.cmd("wait 1.3");
		Assert.True(bomb == null);
		Assert.NotNull(Engine.find("big_explosion(Clone)"));
		play.cmd("wait 1.5");
		Assert.Null(Engine.find("big_explosion(Clone)"));
		play.cmd("press menu");
		Assert.True(Engine.find("click(Clone)").audio.isPlaying);
		// With the mouse over the sound button it grows to 1.1; moving the mouse away brings it
		// back to 1.
		Input.set_mouse(9.5f, 5);
		Engine.frame();
		Assert.Equal(1.1f, f.sound_button.transform.localScale.x, 3);
		Input.set_mouse(20, 20);
		Engine.frame();
		Assert.Equal(1f, f.sound_button.transform.localScale.x, 3);
		// Destroying a single stone spawns tile sparks.
		f.gamefield_array[0, 0].destroy_me(false);
		Assert.NotNull(Engine.find("tile_sparks(Clone)"));
	}
}
