/*
 * Runs the game's timed UI and board sequences as hand-built coroutine state machines on the
 * shared gamefield: the message prompt, coins after a bust, the game-over explosion and try-again
 * prompt, the pause menu, the restart prompt, a full reset with a save wipe, and bomb coins. Each
 * generator keeps its arguments, and each GetEnumerator call builds a fresh enumerator whose
 * MoveNext switches on _state to resume where it last yielded. In Unity, yielding default waits
 * one frame and a WaitForSeconds waits that long. Ending with YieldDefault(1) and then false parks
 * the enumerator in state 1, so later calls stop at once. The sequences coordinate only through
 * gamefield flags such as menu_open, msg_prompt_open, yes_pressed, no_pressed, all_stones_in_place
 * and gamefield_is_working, which other coroutines started here also read and write.
 */
using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

public partial class gamefield : MonoBehaviour
{
    [Serializable]
    internal sealed partial class show_msg_generator : GenericGenerator<WaitForSeconds>
    {
        /// <summary>
        /// Text shown inside the message prompt; it is hidden while the prompt opens and switched
        /// on only after the opening animation stops.
        /// </summary>
        internal TextMesh textmesh;

        /// <summary>
        /// When true, the message stays up with no timed close; otherwise it closes after
        /// MessageShowTime for this text.
        /// </summary>
        internal bool infinite_show;

        internal gamefield self_;

        public show_msg_generator(TextMesh textmesh, bool infinite_show, gamefield self_)
        {
            this.textmesh = textmesh;
            this.infinite_show = infinite_show;
            this.self_ = self_;
        }

        /// <summary>
        /// Every call returns a new enumerator with its own _state, so one generator object can be
        /// run more than once without the runs sharing progress.
        /// </summary>
        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new show_msg_enumerator(textmesh, infinite_show, self_);
        }

        [Serializable]
        internal sealed partial class show_msg_enumerator : GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
        {
            internal TextMesh textmesh;

            internal bool infinite_show;

            internal gamefield self_;

            public show_msg_enumerator(TextMesh textmesh, bool infinite_show, gamefield self_)
            {
                this.textmesh = textmesh;
                this.infinite_show = infinite_show;
                this.self_ = self_;
            }

            /// <summary>
            /// Steps across frames: claim the prompt and wait 1s, open it, poll its animation each
            /// frame, reveal the text, and optionally wait and close it. Each guard that returns
            /// false ends the coroutine.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // The 1s gap lets something else open the prompt or clear msg_prompt_open,
                        // and either one cancels this message before it is drawn.
                        if (self_.message_prompt.active || !self_.msg_prompt_open)
                        {
                            return false;
                        }
                        self_.message_prompt.SetActiveRecursively(true);
                        self_.message_prompt.animation.Play("opening");
                        textmesh.gameObject.active = false;
                        // current_textmesh records which text now owns the prompt.
                        self_.current_textmesh = textmesh;
                        break;
                    case 3:
                        break;
                    case 4:
                        // The prompt is closed only if nothing cleared msg_prompt_open during the
                        // wait, so a prompt that is already closing is not closed a second time.
                        if (self_.msg_prompt_open)
                        {
                            self_.StartCoroutine(self_.close_msg_prompt());
                        }
                        YieldDefault(1);
                        return false;
                    default:
                        // A prompt already on screen means another message is showing, so this one
                        // is dropped rather than queued.
                        if (self_.message_prompt.active)
                        {
                            return false;
                        }
                        // The flag is set before the wait so that the state-2 check can tell
                        // whether the claim was withdrawn in the meantime.
                        self_.msg_prompt_open = true;
                        return Yield(2, new WaitForSeconds(1f));
                }
                // Reached from state 2 and again from state 3; it rechecks every frame until the
                // opening animation has finished.
                if (self_.message_prompt.animation.isPlaying)
                {
                    return YieldDefault(3);
                }
                // The prompt may have been closed while the animation played, and in that case the
                // text is never shown.
                if (!self_.msg_prompt_open)
                {
                    return false;
                }
                textmesh.gameObject.active = true;
                // An infinite message leaves the text visible and ends here, so something else has
                // to close the prompt.
                if (infinite_show)
                {
                    return false;
                }
                return Yield(4, new WaitForSeconds(self_.MessageShowTime(textmesh)));
            }
        }
    }

    /// <summary>
    /// Converts the number of tiles destroyed in one bust into coins of value 10, 5, 2 and 1,
    /// placed on random free tiles.
    /// </summary>
    [Serializable]
    internal sealed class create_coins_generator : GenericGenerator<object>
    {
        /// <summary>
        /// Tiles destroyed in the move; first_coin is subtracted from it before the extra coins are
        /// counted.
        /// </summary>
        internal int tiles_busted;

        internal gamefield self_;

        public create_coins_generator(int tiles_busted, gamefield self_)
        {
            this.tiles_busted = tiles_busted;
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new enumerator(tiles_busted, self_);
        }

        [Serializable]
        internal sealed class enumerator : GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
        {
            /// <summary>
            /// Running total in coin units, fed by Mathf.Floor and then split into denominations.
            /// </summary>
            internal float coin_count;

            /// <summary>
            /// Coin counts per value from a greedy split of coin_count, filled by MoveNext.
            /// </summary>
            internal int tens;

            internal int fives;

            internal int twos;

            internal int ones;

            /// <summary>
            /// Attempt counter and last picked tile, reused by place_random_coin on every call.
            /// </summary>
            internal int tries;

            internal int index;

            internal int tile_x;

            internal int tile_y;

            internal object stone;

            internal int tiles_busted;

            internal gamefield self_;

            public enumerator(int tiles_busted, gamefield self_)
            {
                this.tiles_busted = tiles_busted;
                this.self_ = self_;
            }

            /// <summary>
            /// Shortcut into gamefield_array, indexed [column, row].
            /// </summary>
            private game_stone stone_at(int x, int y)
            {
                return self_.gamefield_array[x, y];
            }

            /// <summary>
            /// Picks random tiles until it finds one with no coin, then stores the value, spawns
            /// the prefab and hands the tile to place_coin, locking the tile first when asked. It
            /// gives up after 65 misses, so on a crowded board a coin can be dropped without
            /// notice.
            /// </summary>
            private void place_random_coin(int value, Transform prefab, bool locked)
            {
                tries = 0;
                while (true)
                {
                    // tries is raised before the check, so the break once it exceeds 64 allows
                    // exactly 65 random picks.
                    tries++;
                    // The int overload of Random.Range excludes its upper bound, so the picks stay
                    // within 0..field_x-1 and 0..field_y-1.
                    tile_x = UnityEngine.Random.Range(0, self_.field_x);
                    tile_y = UnityEngine.Random.Range(0, self_.field_y);
                    if (self_.has_tile_no_coins(tile_x, tile_y))
                    {
                        if (locked)
                        {
                            stone_at(tile_x, tile_y).is_locked = true;
                            stone_at(tile_x, tile_y).lock_me(self_.locked_image);
                        }
                        stone_at(tile_x, tile_y).got_value = value;
                        // The coin is spawned at the prefab's own position with no rotation.
                        stone_at(tile_x, tile_y).coin_object = UnityEngine.Object.Instantiate(prefab, prefab.position, Quaternion.identity) as Transform;
                        self_.place_coin(tile_x, tile_y);
                        self_.hint_js.check_for_large_coins(value);
                        break;
                    }
                    if (tries > 64)
                    {
                        break;
                    }
                }
            }

            /// <summary>
            /// No coins are placed until the CPU-move cooldown has passed and all stones are in
            /// place, each polled once per frame; challenge levels never get coins.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 3:
                        break;
                    default:
                        // State 2 has no case of its own, so resuming from it re-enters this
                        // default branch and repeats the time check.
                        if (Time.time < self_.next_possible_cpumove)
                        {
                            return YieldDefault(2);
                        }
                        break;
                }
                // Resuming from state 3 skips the cooldown check and only waits for the board to
                // settle.
                if (!self_.all_stones_in_place)
                {
                    return YieldDefault(3);
                }
                if (self_.map_js.IsChallengeLevel)
                {
                    return false;
                }
                coin_count = 0f;
                // A bust below first_coin earns nothing; reaching it earns one coin, and only the
                // remainder counts toward more.
                if (tiles_busted >= self_.first_coin)
                {
                    coin_count = 1f;
                    tiles_busted -= self_.first_coin;
                }
                else
                {
                    return false;
                }
                tens = 0;
                fives = 0;
                twos = 0;
                ones = 0;
                // Adds one coin per full for_every_other tiles of the remainder, which assumes
                // for_every_other is positive. With first_coin 5, for_every_other 3 and 30 tiles:
                // 1 coin, remainder 25, plus 8, for 9 in total.
                if (tiles_busted >= self_.for_every_other)
                {
                    coin_count += Mathf.Floor(tiles_busted / self_.for_every_other);
                }
                // Greedy split from the largest value down: 9 becomes one five and two twos; 23
                // becomes two tens, one two and one one.
                if (coin_count >= 10f)
                {
                    tens = (int)(coin_count / 10f);
                    coin_count -= tens * 10;
                }
                if (coin_count >= 5f)
                {
                    fives = (int)(coin_count / 5f);
                    coin_count -= fives * 5;
                }
                if (coin_count >= 2f)
                {
                    twos = (int)(coin_count / 2f);
                    coin_count -= twos * 2;
                }
                if (coin_count >= 1f)
                {
                    ones = (int)(coin_count / 1f);
                    coin_count -= ones;
                }
                tries = 0;
                tile_x = default(int);
                tile_y = default(int);
                stone = null;
                // All coins are placed within this single frame, and only the tens are locked onto
                // their tiles.
                for (index = 0; index < tens; index++)
                {
                    place_random_coin(10, self_.coin_10_prefab, true);
                }
                for (index = 0; index < fives; index++)
                {
                    place_random_coin(5, self_.coin_5_prefab, false);
                }
                for (index = 0; index < twos; index++)
                {
                    place_random_coin(2, self_.coin_2_prefab, false);
                }
                for (index = 0; index < ones; index++)
                {
                    place_random_coin(1, self_.coin_1_prefab, false);
                }
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Game-over sequence: the board explodes and, for coin or time losses, the telescope opens
    /// with a try-again prompt.
    /// </summary>
    [Serializable]
    internal sealed class gameover_generator : GenericGenerator<WaitForSeconds>
    {
        /// <summary>
        /// Only "coins" and "time" lead on to the telescope and prompt; any other value ends once
        /// the board has exploded.
        /// </summary>
        internal string type;

        internal gamefield self_;

        public gameover_generator(string type, gamefield self_)
        {
            this.type = type;
            this.self_ = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new enumerator(type, self_);
        }

        [Serializable]
        internal sealed class enumerator : GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
        {
            internal int column;

            internal int row;

            /// <summary>
            /// Read before ResetGameNoneDestructive so that the "time" case can restore the total
            /// afterwards.
            /// </summary>
            internal int coins_before;

            internal string type;

            internal gamefield self_;

            public enumerator(string type, gamefield self_)
            {
                this.type = type;
                this.self_ = self_;
            }

            private game_stone stone_at(int x, int y)
            {
                return self_.gamefield_array[x, y];
            }

            /// <summary>
            /// States 2 to 6 each resume one step: explode, open the telescope, lower the shutter,
            /// ask, and wait for the answer. The first call sets game_over, so a second game-over
            /// coroutine started later quits at once.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        return explode_field();
                    case 3:
                        return open_telescope();
                    case 4:
                        return lower_shutter();
                    case 5:
                        // Reached after the shutter delay. MenuClickStart runs only on this path,
                        // not on the challenge-level path that calls ask_try_again directly.
                        self_.MenuClickStart();
                        return ask_try_again();
                    case 6:
                        return wait_for_answer();
                }
                if (self_.game_over)
                {
                    return false;
                }
                self_.telescope_menu_button.SetActiveRecursively(false);
                self_.activate_web_buttons(true);
                Debug.Log("gameover");
                if (self_.sound_game_over && self_.sound_active)
                {
                    AudioSource.PlayClipAtPoint(self_.sound_game_over, self_.transform.position);
                }
                // game_over guards against re-entry, and time is frozen before the explosion waits
                // begin.
                self_.game_over = true;
                self_.freeze_time = true;
                return explode_field();
            }

            /// <summary>
            /// Waits one frame at a time in state 2 until the stones are in place, the field is
            /// idle and the cooldown has passed, so the explosion starts from a settled board. It
            /// then marks every stone dont_move and gives each stone object a Rigidbody and an
            /// impulse.
            /// </summary>
            private bool explode_field()
            {
                if (!self_.all_stones_in_place || self_.gamefield_is_working || Time.time < self_.next_possible_cpumove)
                {
                    return YieldDefault(2);
                }
                for (column = 0; column < self_.field_x; column++)
                {
                    for (row = 0; row < self_.field_y; row++)
                    {
                        stone_at(column, row).dont_move = true;
                        // Cells without a GameObject get no physics.
                        if (stone_at(column, row).@object)
                        {
                            stone_at(column, row).@object.AddComponent(typeof(Rigidbody));
                            // The centre uses integer halves of the field size, so an 8 by 8 field
                            // blows out from (4, 4, 5). The impulse has force 5 and an upward
                            // modifier of 5.
                            stone_at(column, row).@object.rigidbody.AddExplosionForce(5f, new Vector3(self_.field_x / 2, self_.field_y / 2, 5f), 0f, 5f, ForceMode.Impulse);
                        }
                    }
                }
                if (!(type == "coins") && !(type == "time"))
                {
                    YieldDefault(1);
                    return false;
                }
                return Yield(3, new WaitForSeconds(1f));
            }

            /// <summary>
            /// Pauses the game, hides every menu button, and starts the telescope opening unless
            /// the menu is already open, then goes straight on to lower_shutter.
            /// </summary>
            private bool open_telescope()
            {
                self_.paused = true;
                self_.yes_button.SetActiveRecursively(false);
                self_.no_button.SetActiveRecursively(false);
                self_.return_to_map_button.SetActiveRecursively(false);
                self_.resume_button.SetActiveRecursively(false);
                self_.quit_button.SetActiveRecursively(false);
                if (!self_.menu_open)
                {
                    self_.telescope.animation.Play("menu_telescope_opening");
                }
                self_.menu_open = true;
                self_.telescope_renderer.enabled = true;
                self_.telescope_2d.animation.Play("telescope_fade_out");
                return lower_shutter();
            }

            /// <summary>
            /// Waits in state 4 for the telescope animation. On challenge levels the board is not
            /// reset and the prompt appears at once; otherwise the game is reset and the shutter
            /// texture and coin total depend on type.
            /// </summary>
            private bool lower_shutter()
            {
                if (self_.telescope.animation.isPlaying)
                {
                    return YieldDefault(4);
                }
                self_.shutter.SetActiveRecursively(true);
                coins_before = self_.coins;
                if (self_.map_js.IsChallengeLevel)
                {
                    return ask_try_again();
                }
                self_.ResetGameNoneDestructive();
                if (type == "coins")
                {
                    self_.shutter_tex.renderer.material.mainTexture = self_.telescope_tex_go_coins;
                    // Running out of coins restarts with 15, while a time-out keeps the earlier
                    // total.
                    self_.coins = 15;
                }
                if (type == "time")
                {
                    self_.shutter_tex.renderer.material.mainTexture = self_.telescope_tex_go_time;
                    self_.coins = coins_before;
                }
                self_.shutter.animation.Play("shutter_comes_down");
                if (self_.menu_shutter_down_sound && self_.sound_active)
                {
                    AudioSource.PlayClipAtPoint(self_.menu_shutter_down_sound, Vector3.zero);
                }
                // The shutter gets game_over_shutter_delay seconds before the prompt in state 5.
                return Yield(5, new WaitForSeconds(self_.game_over_shutter_delay));
            }

            /// <summary>
            /// Both answer flags are cleared before the prompt appears, so an earlier press cannot
            /// answer it.
            /// </summary>
            private bool ask_try_again()
            {
                self_.no_pressed = false;
                self_.yes_pressed = false;
                self_.StartCoroutine(self_.shutter_show("tryagain"));
                return wait_for_answer();
            }

            /// <summary>
            /// Polls once per frame in state 6. If both flags are set, both branches run.
            /// </summary>
            private bool wait_for_answer()
            {
                if (!self_.no_pressed && !self_.yes_pressed)
                {
                    return YieldDefault(6);
                }
                if (self_.no_pressed)
                {
                    self_.StartCoroutine(self_.close_menu());
                    // The map opens 0.5 seconds later while the menu closes.
                    self_.StartCoroutine(self_.open_the_map(0.5f));
                }
                if (self_.yes_pressed)
                {
                    self_.StartCoroutine(self_.close_menu());
                    self_.StartCoroutine(self_.start_new_lvl());
                }
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Opens the pause menu behind the telescope and shutter.
    /// </summary>
    [Serializable]
    internal sealed class open_menu_generator : GenericGenerator<object>
    {
        internal gamefield self_;

        public open_menu_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new enumerator(self_);
        }

        [Serializable]
        internal sealed class enumerator : GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
        {
            internal gamefield self_;

            public enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            /// <summary>
            /// Sets up the buttons and plays the telescope, waits for it in state 2, then drops the
            /// shutter with the paused texture.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // menu_opening is set before the first yield and cleared only at the end,
                        // so a call made during the animation, while the menu is closing or while
                        // it is open returns at once.
                        if (self_.menu_opening || self_.menu_closing)
                        {
                            return false;
                        }
                        if (self_.menu_open)
                        {
                            return false;
                        }
                        self_.menu_opening = true;
                        // Any selected weapon, open message prompt and running tutorial are
                        // dropped before the game pauses.
                        self_.deselect_weapon();
                        self_.StartCoroutine(self_.close_msg_prompt());
                        if (self_.new_tutorial)
                        {
                            self_.StartCoroutine(self_.skip_tutorial());
                        }
                        self_.paused = true;
                        self_.telescope_renderer.enabled = true;
                        self_.telescope_2d.animation.Play("telescope_fade_out");
                        self_.yes_button.SetActiveRecursively(false);
                        self_.no_button.SetActiveRecursively(false);
                        self_.telescope_menu_button.SetActiveRecursively(false);
                        self_.resume_button.SetActiveRecursively(true);
                        self_.quit_button.SetActiveRecursively(true);
                        self_.return_to_map_button.SetActiveRecursively(false);
                        self_.activate_web_buttons(true);
                        // Return-to-map is offered only when play is not already on the map.
                        if (!self_.on_map)
                        {
                            self_.return_to_map_button.SetActiveRecursively(true);
                        }
                        if (!self_.menu_open)
                        {
                            self_.telescope.animation.Play("menu_telescope_opening");
                        }
                        break;
                }
                if (self_.telescope.animation.isPlaying)
                {
                    return YieldDefault(2);
                }
                self_.shutter.SetActiveRecursively(true);
                self_.shutter_tex.renderer.material.mainTexture = self_.telescope_tex_paused;
                self_.shutter.animation.Play("shutter_comes_down");
                if (self_.menu_shutter_down_sound && self_.sound_active)
                {
                    AudioSource.PlayClipAtPoint(self_.menu_shutter_down_sound, Vector3.zero);
                }
                // menu_open turns true only once the shutter is coming down; until then
                // menu_opening acts as the guard.
                self_.menu_opening = false;
                self_.menu_open = true;
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Restart prompt that, if confirmed, wipes the save and resets the game.
    /// </summary>
    [Serializable]
    internal sealed class open_reset_generator : GenericGenerator<object>
    {
        internal gamefield self_;

        public open_reset_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new enumerator(self_);
        }

        [Serializable]
        internal sealed class enumerator : GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
        {
            internal gamefield self_;

            public enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            /// <summary>
            /// Raises the telescope and shutter with the "restart" prompt, then polls each frame in
            /// state 2 for an answer.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // Does nothing while any menu is open, including the pause menu.
                        if (self_.menu_open)
                        {
                            return false;
                        }
                        self_.activate_web_buttons(true);
                        self_.telescope_renderer.enabled = true;
                        self_.telescope_2d.animation.Play("telescope_fade_out");
                        if (!self_.menu_open)
                        {
                            self_.telescope.animation.Play("menu_telescope_opening");
                        }
                        self_.menu_open = true;
                        self_.shutter.SetActiveRecursively(true);
                        self_.shutter.animation.Play("shutter_comes_down");
                        if (self_.menu_shutter_down_sound && self_.sound_active)
                        {
                            AudioSource.PlayClipAtPoint(self_.menu_shutter_down_sound, Vector3.zero);
                        }
                        // The answer flags are cleared before the prompt so an old press is not
                        // taken as the reply.
                        self_.no_pressed = false;
                        self_.yes_pressed = false;
                        self_.StartCoroutine(self_.shutter_show("restart"));
                        break;
                }
                if (!self_.no_pressed && !self_.yes_pressed)
                {
                    return YieldDefault(2);
                }
                if (self_.no_pressed)
                {
                    self_.StartCoroutine(self_.close_menu());
                }
                if (self_.yes_pressed)
                {
                    self_.StartCoroutine(self_.close_menu());
                    // all_stones_in_place is forced to true before the save wipe starts.
                    self_.all_stones_in_place = true;
                    self_.StartCoroutine(self_.delete_save_game());
                }
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Full reset back to level 0 with the tutorial.
    /// </summary>
    [Serializable]
    internal sealed class reset_game_generator : GenericGenerator<object>
    {
        internal gamefield self_;

        public reset_game_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new enumerator(self_);
        }

        [Serializable]
        internal sealed class enumerator : GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
        {
            internal gamefield self_;

            public enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            /// <summary>
            /// Clears the board with kill_all_blocks and waits in state 2 while
            /// gamefield_is_working. It then resets weapons, challenges and levels and builds a new
            /// 8 by 8 field.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        self_.StartCoroutine(self_.kill_all_blocks(true));
                        break;
                }
                // Checked right after kill_all_blocks starts and then every frame, so the reset
                // continues only once the field reports idle.
                if (self_.gamefield_is_working)
                {
                    return YieldDefault(2);
                }
                self_.ResetGameNoneDestructive();
                self_.resetWeapons();
                self_.resetChallenges();
                self_.paused = true;
                // max_level and current_level are reached without self_, so they are static
                // members of gamefield.
                max_level = 0;
                current_level = 0;
                // The next threshold is the level-0 step above the current score; for example, 120
                // plus a first step of 500 gives 620.
                self_.next_lvl_score = self_.current_score + self_.next_level_scores[current_level];
                self_.change_background(current_level);
                self_.map_js.setup_after_reset();
                self_.open_now = false;
                self_.trans_effect_renderer.enabled = true;
                self_.trans_effect.animation.Play("opening");
                self_.StartCoroutine(self_.invis_renderer(self_.trans_effect.animation, self_.trans_effect_renderer));
                self_.generate_gamefield(8, 8, true, -1);
                // The tutorial copy is kept in new_tutorial, which open_menu checks before
                // starting skip_tutorial.
                self_.new_tutorial = UnityEngine.Object.Instantiate(self_.tutorial) as GameObject;
                metrics.LogPlay();
                metrics.LogCustomMetric("StartedTutorial", "Tutorial");
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Wipes the save and then restarts the game.
    /// </summary>
    [Serializable]
    internal sealed class delete_save_game_generator : GenericGenerator<WaitForSeconds>
    {
        internal gamefield self_;

        public delete_save_game_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new enumerator(self_);
        }

        [Serializable]
        internal sealed class enumerator : GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
        {
            internal gamefield self_;

            public enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            /// <summary>
            /// PlayerPrefs.DeleteAll removes every stored key; after a 1s wait in state 2,
            /// ResetGame is started.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        Debug.Log("savegame deleted");
                        self_.StartCoroutine(self_.ResetGame());
                        YieldDefault(1);
                        return false;
                    default:
                        PlayerPrefs.DeleteAll();
                        return Yield(2, new WaitForSeconds(1f));
                }
            }
        }
    }

    /// <summary>
    /// Puts a bomb coin on the stone at (x, y).
    /// </summary>
    [Serializable]
    internal sealed class create_bomb_coin_generator : GenericGenerator<object>
    {
        internal int x;

        internal int y;

        internal bool delay;

        internal gamefield self_;

        public create_bomb_coin_generator(int x, int y, bool delay, gamefield self_)
        {
            this.x = x;
            this.y = y;
            this.delay = delay;
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new enumerator(x, y, delay, self_);
        }

        [Serializable]
        internal sealed class enumerator : GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
        {
            internal int x;

            internal int y;

            internal bool delay;

            internal gamefield self_;

            public enumerator(int x, int y, bool delay, gamefield self_)
            {
                this.x = x;
                this.y = y;
                this.delay = delay;
                this.self_ = self_;
            }

            private game_stone stone_at(int column, int row)
            {
                return self_.gamefield_array[column, row];
            }

            /// <summary>
            /// When delay is set, placement waits one frame in state 2; otherwise it happens on the
            /// first call.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        if (delay)
                        {
                            return YieldDefault(2);
                        }
                        break;
                }
                // The stone is flagged and locked before the coin is spawned, and a stone object
                // must exist at (x, y).
                stone_at(x, y).got_bomb_coin = true;
                stone_at(x, y).is_locked = true;
                stone_at(x, y).lock_me(self_.locked_image);
                stone_at(x, y).coin_object = UnityEngine.Object.Instantiate(self_.bomb_coin_prefab, self_.bomb_coin_prefab.position, Quaternion.identity) as Transform;
                // The prefab position acts as an offset: after spawning there, the coin is shifted
                // by the stone's position and then parented so it moves with the stone.
                Transform coin = ((Component)stone_at(x, y).coin_object).transform;
                coin.position = coin.position + stone_at(x, y).@object.transform.position;
                coin.parent = stone_at(x, y).@object.transform;
                self_.StartCoroutine(self_.show_coin(coin.gameObject));
                YieldDefault(1);
                return false;
            }
        }
    }

    [Serializable]
    internal sealed partial class destroy_stone_generator : GenericGenerator<WaitForSeconds>
    {
        /// <summary>
        /// The coordinates and delay are value types, so the generator and each enumerator hold
        /// their own copies.
        /// </summary>
        internal int temp_x;

        internal int temp_y;

        internal float delay;

        internal gamefield self_;

        public destroy_stone_generator(int temp_x, int temp_y, float delay, gamefield self_)
        {
            this.temp_x = temp_x;
            this.temp_y = temp_y;
            this.delay = delay;
            this.self_ = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            // Each run gets its own destroy_stone_enumerator built from these values.
            return new destroy_stone_enumerator(temp_x, temp_y, delay, self_);
        }

        [Serializable]
        internal sealed partial class destroy_stone_enumerator : GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
        {
            internal int temp_x;

            internal int temp_y;

            internal float delay;

            internal gamefield self_;

            public destroy_stone_enumerator(int temp_x, int temp_y, float delay, gamefield self_)
            {
                this.temp_x = temp_x;
                this.temp_y = temp_y;
                this.delay = delay;
                this.self_ = self_;
            }
        }
    }
}
