/*
 * Runs the board's timed sequences as Unity coroutines, each written as a generator class whose
 * enumerator keeps its locals in fields and resumes from the number stored in _state. A stone
 * removal waits until all_stones_in_place is set, then scores the cell, flags it deleted and
 * releases any coin on it. The drop pass walks each column, calls move_row_down once per gap and
 * refills the top rows with new stones. The match pass starts move_and_check when match_three
 * finds a match and settles the combo counters when it finds none, while other coroutines show
 * score popups, set up a level and open the level or world map. All of them read and write shared
 * gamefield state such as gamefield_array, current_combo, on_map and open_now; in every enumerator
 * state 1 means finished, and a step that yields the default value resumes on the next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class gamefield : MonoBehaviour
{
    /// <summary>
    /// Reads one cell of gamefield_array.
    /// </summary>
    private game_stone stone_at(int x, int y)
    {
        // Indexes the array directly with no bounds check, so callers must keep x in 0..field_x-1
        // and y in 0..field_y-1; an out-of-range pair throws IndexOutOfRangeException. An
        // unassigned cell returns null, which is why the removal coroutine tests for null before
        // reading fields.
        return gamefield_array[x, y];
    }

    internal sealed partial class destroy_stone_generator : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal sealed partial class destroy_stone_enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            /// <summary>
            /// Coroutine state machine. State 0 is the first call, 2 resumes the wait for the board
            /// to settle, 3 runs once after the final delay and ends, and 1 means finished. temp_x
            /// and temp_y are the target cell, delay is the pause after the stone is removed.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    case 3:
                        YieldDefault(1);
                        return false;
                    // First entry: validate the cell, then call check_stones_in_place once before
                    // the wait loop below starts polling all_stones_in_place.
                    default:
                        // A cell outside the board ends the coroutine at once. The check has to
                        // come before stone_at, or it would be reading past the array
                        // bounds.
                        if (temp_x < 0 || temp_x > self_.field_x - 1 || temp_y < 0 || temp_y > self_.field_y - 1)
                        {
                            return false;
                        }
                        // An empty cell or a stone already flagged deleted has nothing to score or
                        // destroy, so the coroutine ends without touching the board.
                        if (self_.stone_at(temp_x, temp_y) == null || self_.stone_at(temp_x, temp_y).deleted)
                        {
                            return false;
                        }
                        self_.check_stones_in_place();
                        break;
                }
                // Both the first entry and every resume from state 2 arrive here; while the board
                // is still moving, the coroutine yields null and polls again on the next frame.
                if (!self_.all_stones_in_place)
                {
                    return YieldDefault(2);
                }
                // Another request for this cell may have removed the stone during the wait.
                if (self_.stone_at(temp_x, temp_y).deleted)
                {
                    return false;
                }
                // Only a stone worth points gets a popup, and show_points also adds that value to
                // the score. The checked cast throws OverflowException instead of wrapping if
                // points is beyond the int range.
                if (self_.stone_at(temp_x, temp_y).points > 0)
                {
                    int points = checked((int)self_.stone_at(temp_x, temp_y).points);
                    Vector3 position = new Vector3(temp_x, temp_y, 0f);
                    self_.StartCoroutine(self_.show_points(points, position, self_.stone_at(temp_x, temp_y).multiplier, self_.stone_at(temp_x, temp_y).multiplier_vec));
                }
                // destroy_me runs first with quick_kill, then the stone is flagged deleted, the
                // flag the drop pass looks for, and its destroy-mask entry is cleared. The
                // game_stone itself stays in gamefield_array, so the lines below can still read
                // its coin fields.
                self_.stone_at(temp_x, temp_y).destroy_me(self_.quick_kill);
                self_.stone_at(temp_x, temp_y).deleted = true;
                self_.gamefield_destroy_mask[temp_x, temp_y] = false;
                // A coin needs both the got_coin flag and a live coin_object. Setting parent to
                // null unhooks the coin's transform from the stone's before move_coin takes it
                // over along with got_value.
                if (self_.stone_at(temp_x, temp_y).got_coin && self_.stone_at(temp_x, temp_y).coin_object)
                {
                    self_.stone_at(temp_x, temp_y).coin_object.parent = null;
                    GameObject coin = self_.stone_at(temp_x, temp_y).coin_object.gameObject;
                    self_.StartCoroutine(self_.move_coin(coin, self_.stone_at(temp_x, temp_y).got_value));
                }
                // Each freeze coin stone extends freeze_coin_time by freeze_coin_add_time, so
                // removing two of them adds it twice.
                if (self_.stone_at(temp_x, temp_y).got_freeze_coin)
                {
                    self_.freeze_coin_time = self_.freeze_coin_time + self_.freeze_coin_add_time;
                }
                // The coroutine stays alive for delay seconds after the removal; case 3 then ends
                // it.
                return Yield(3, new WaitForSeconds(delay));
            }
        }
    }

    /// <summary>
    /// Factory for the drop-and-refill pass; each GetEnumerator call gives a fresh enumerator bound
    /// to the same gamefield, so the pass can be started again.
    /// </summary>
    [Serializable]
    internal sealed class drop_stones_generator : Boo.Lang.GenericGenerator<object>
    {
        internal gamefield self_;

        public drop_stones_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new drop_stones_enumerator(self_);
        }

        /// <summary>
        /// Every local of the pass lives in a field because MoveNext returns after each
        /// move_row_down call and must pick up at the same column x and row y on the next frame.
        /// </summary>
        [Serializable]
        internal sealed class drop_stones_enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator
        {
            /// <summary>
            /// Rows of the current column counted as handled; each gap adds its height, and when
            /// the total reaches field_y the row scan of that column stops.
            /// </summary>
            internal int free_offset;

            /// <summary>
            /// Scan cursor; after a gap scan it points at the first non-deleted stone above y, or
            /// at field_y when none was found, and the resume step reads it again.
            /// </summary>
            internal int y_scan;

            /// <summary>
            /// Sum of move_row_down results for the current column, cleared at the start of each
            /// column.
            /// </summary>
            internal int moved_count;

            /// <summary>
            /// Deleted stones counted in the current column. The refill loop counts it down to
            /// zero, which is why each later column starts from zero although it is set to 0 only
            /// on the first call.
            /// </summary>
            internal int deleted_count;

            internal int x;

            /// <summary>
            /// Bottom row of the gap being closed; also the base for spawn heights after the scan.
            /// </summary>
            internal int y;

            /// <summary>
            /// Copy of deleted_count taken before the refill loop, used to space the spawn heights.
            /// </summary>
            internal int deleted_total;

            /// <summary>
            /// Limits freeze coins to one per column refill.
            /// </summary>
            internal bool created_coin;

            internal int stone_type;

            internal GameObject new_freeze_coin;

            internal gamefield self_;

            public drop_stones_enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            public override bool MoveNext()
            {
                // True only on the call that resumes from state 2; it makes the loops skip the
                // per-column setup and the gap scan and go straight to the bookkeeping for the gap
                // just moved.
                bool resuming;
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        resuming = true;
                        break;
                    default:
                        // First call starts at column 0 with every counter cleared.
                        free_offset = 0;
                        y_scan = 0;
                        moved_count = 0;
                        deleted_count = 0;
                        x = 0;
                        resuming = false;
                        break;
                }
                // No initialiser, so a resume continues from the stored x instead of restarting at
                // column 0.
                for (; x < self_.field_x; x++)
                {
                    if (!resuming)
                    {
                        free_offset = 0;
                        moved_count = 0;
                        // Counts this column's deleted stones up front; that count is how many new
                        // stones the refill loop spawns at the top of the column.
                        for (y_scan = 0; y_scan < self_.field_y; y_scan++)
                        {
                            if (self_.stone_at(x, y_scan).deleted)
                            {
                                deleted_count++;
                            }
                        }
                        // Reset only for a fresh column; on resume y keeps the gap's bottom row,
                        // and the inner loop below has no initialiser for the same reason.
                        y = 0;
                    }
                    for (; y < self_.field_y; y++)
                    {
                        if (!resuming)
                        {
                            // Only a deleted cell not yet marked deleted_checked starts a gap;
                            // checked cells already lie inside a gap that was handled.
                            if (!self_.stone_at(x, y).deleted || self_.stone_at(x, y).deleted_checked)
                            {
                                continue;
                            }
                            // Walks up from y past deleted cells, marking each deleted_checked,
                            // until it meets a stone still in play. Example: rows 2 to 4 deleted
                            // and row 5 intact gives y 2, y_scan 5 and move_row_down(x, 2, 3),
                            // then the coroutine yields a frame.
                            for (y_scan = y; y_scan < self_.field_y; y_scan++)
                            {
                                if (!self_.stone_at(x, y_scan).deleted)
                                {
                                    moved_count += self_.move_row_down(x, y, y_scan - y);
                                    return YieldDefault(2);
                                }
                                self_.stone_at(x, y_scan).deleted_checked = true;
                            }
                        }
                        else
                        {
                            // Resumed after move_row_down: clear the flag so the next row is
                            // handled normally.
                            resuming = false;
                            // y_scan is always above y here, so y_scan - 1 stays in range. When
                            // the scan stopped near the top of the column and the cell below
                            // y_scan is a checked stone named "empty", moved_count is also added
                            // to free_offset.
                            if (y_scan + free_offset + 1 >= self_.field_y - 1 && self_.stone_at(x, y_scan - 1).name == "empty" && self_.stone_at(x, y_scan - 1).deleted_checked)
                            {
                                free_offset += moved_count;
                            }
                        }
                        // Adds the gap height y_scan - y both after a resumed move and when the
                        // scan ran off the top with nothing to move. Example: field_y 8 and a gap
                        // from y 5 to y_scan 8 adds 3.
                        free_offset += y_scan - y;
                        // Once all rows are accounted for, break leaves y at the current row,
                        // which the spawn positions below read.
                        if (free_offset == self_.field_y)
                        {
                            break;
                        }
                    }
                    // A game over ends the pass after a column has been compacted but before it is
                    // refilled.
                    if (self_.game_over)
                    {
                        return false;
                    }
                    deleted_total = deleted_count;
                    created_coin = false;
                    // Refills from the lowest vacated top row upward, since new_y = field_y -
                    // deleted_count: with field_y 8 and 3 deleted the new stones go to rows 5, 6
                    // and 7.
                    while (deleted_count > 0)
                    {
                        // Random.Range with float bounds can return its maximum, so staying 0.1
                        // below Length keeps the floor under Length; with 5 stone types the roll
                        // tops out at 4.9 and gives indices 0 to 4.
                        stone_type = (int)Mathf.Floor(UnityEngine.Random.Range(0f, self_.game_stones.Length - 0.1f));
                        int new_y = self_.field_y - deleted_count;
                        // A fresh game_stone replaces the cell's old entry instead of reusing it.
                        self_.gamefield_array[x, new_y] = new game_stone();
                        self_.stone_at(x, new_y).offset_y = new_y;
                        // Challenge levels fill vacated cells with stones named "empty" and no
                        // graphic object.
                        if (!self_.map_js.IsChallengeLevel)
                        {
                            self_.stone_at(x, new_y).name = self_.game_stones[stone_type].name;
                            // Spawn height is y + (deleted_total - deleted_count); with y 8 and
                            // three new stones the graphics appear at 8, 9 and 10, above the
                            // board. When deleted_total is field_y - 1 or more the base is field_y
                            // instead of y.
                            if (deleted_total < self_.field_y - 1)
                            {
                                self_.stone_at(x, new_y).@object = UnityEngine.Object.Instantiate((UnityEngine.Object)self_.game_stones[stone_type].graphic, new Vector3(x, y + deleted_total - deleted_count, 0f), Quaternion.identity) as GameObject;
                            }
                            else
                            {
                                self_.stone_at(x, new_y).@object = UnityEngine.Object.Instantiate((UnityEngine.Object)self_.game_stones[stone_type].graphic, new Vector3(x, self_.field_y + deleted_total - deleted_count, 0f), Quaternion.identity) as GameObject;
                            }
                        }
                        else
                        {
                            self_.stone_at(x, new_y).name = "empty";
                        }
                        self_.stone_at(x, new_y).pos_x = x;
                        self_.stone_at(x, new_y).pos_y = new_y;
                        // The move time handed to the stone is one second from now.
                        self_.stone_at(x, new_y).make_move_time(Time.time + 1f);
                        // Freeze coin chance: the first roll must exceed 0.98, only on normal
                        // levels, at most once per column, and a second roll times 30 must beat
                        // the time still left. With 30 or more seconds left it never triggers;
                        // with 15 left the second roll must exceed 0.5.
                        if (UnityEngine.Random.value > 0.98f && !created_coin && !self_.map_js.IsChallengeLevel && UnityEngine.Random.value * 30f > self_.time_left - (Time.time - self_.start_time))
                        {
                            if (!self_.stone_at(x, new_y).got_coin)
                            {
                                // The stone is locked with locked_image and flagged
                                // got_freeze_coin. The coin copy starts at the prefab's position,
                                // is shifted by the stone object's position and parented to that
                                // object so it follows it.
                                self_.stone_at(x, new_y).is_locked = true;
                                self_.stone_at(x, new_y).lock_me(self_.locked_image);
                                self_.stone_at(x, new_y).got_freeze_coin = true;
                                new_freeze_coin = UnityEngine.Object.Instantiate(self_.freeze_coin_prefab.gameObject, self_.freeze_coin_prefab.position, Quaternion.identity) as GameObject;
                                new_freeze_coin.transform.position = new_freeze_coin.transform.position + self_.stone_at(x, new_y).@object.transform.position;
                                new_freeze_coin.transform.parent = self_.stone_at(x, new_y).@object.transform;
                                created_coin = true;
                            }
                        }
                        deleted_count--;
                    }
                }
                // All columns are done; mark the enumerator finished.
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Factory for one match-check round; every enumerator shares the same gamefield.
    /// </summary>
    [Serializable]
    internal sealed class check_matches_generator : Boo.Lang.GenericGenerator<object>
    {
        internal gamefield self_;

        public check_matches_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new check_matches_enumerator(self_);
        }

        [Serializable]
        internal sealed class check_matches_enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator
        {
            /// <summary>
            /// Result of match_three for this round.
            /// </summary>
            internal bool is_three;

            internal gamefield self_;

            public check_matches_enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // gamefield_is_working stays true for the whole check and is cleared only
                        // when no match is found; a found match leaves it set while move_and_check
                        // carries the chain on.
                        self_.gamefield_is_working = true;
                        is_three = false;
                        // The multiplier setup runs once on entry, not on frames spent waiting for
                        // the board.
                        self_.start_with_corect_multiplier();
                        break;
                }
                // Matches are only checked on a settled board, polled once per frame.
                if (!self_.all_stones_in_place)
                {
                    return YieldDefault(2);
                }
                is_three = self_.match_three();
                if (is_three)
                {
                    // Each matching round adds one to current_combo, which starts from 0 after the
                    // last reset below; move_and_check is started with the chain-explosion delay.
                    self_.current_combo++;
                    self_.StartCoroutine(self_.move_and_check(self_.delay_stone_chainexplosion));
                }
                else
                {
                    // No match here. A combo of exactly 1 means the turn ended after a single
                    // matching round, which counts as a bad combo and may create a bomb coin; any
                    // other value, including 0 when nothing matched at all, resets
                    // bad_combo_counter.
                    if (self_.current_combo == 1)
                    {
                        self_.bad_combo_counter++;
                        self_.attempt_create_bomb_coin();
                    }
                    else
                    {
                        self_.bad_combo_counter = 0;
                    }
                    self_.gamefield_is_working = false;
                    // create_coins receives tile_victims_in_this_combo as it is now, before the
                    // reset below clears the combo state for the next turn.
                    self_.StartCoroutine(self_.create_coins(self_.tile_victims_in_this_combo));
                    self_.current_combo = 0;
                    self_.tile_victims_in_this_combo = 0;
                }
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Factory for one score popup; points, position, multi and multi_vec are copied into each
    /// enumerator.
    /// </summary>
    [Serializable]
    internal sealed class show_points_generator : Boo.Lang.GenericGenerator<object>
    {
        internal int points;

        internal Vector3 position;

        internal bool multi;

        internal Vector2 multi_vec;

        internal gamefield self_;

        public show_points_generator(int points, Vector3 position, bool multi, Vector2 multi_vec, gamefield self_)
        {
            this.points = points;
            this.position = position;
            this.multi = multi;
            this.multi_vec = multi_vec;
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new show_points_enumerator(points, position, multi, multi_vec, self_);
        }

        [Serializable]
        internal sealed class show_points_enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator
        {
            internal int i;

            /// <summary>
            /// Moment the popups are removed, two seconds after the first call.
            /// </summary>
            internal float end_time;

            /// <summary>
            /// Template chosen by point value; stays null when no template matches.
            /// </summary>
            internal Transform point_object;

            internal GameObject new_point;

            internal Vector3 new_position;

            internal Transform multi_object;

            internal GameObject new_point_multi;

            internal int points;

            internal Vector3 position;

            internal bool multi;

            internal Vector2 multi_vec;

            internal gamefield self_;

            public show_points_enumerator(int points, Vector3 position, bool multi, Vector2 multi_vec, gamefield self_)
            {
                this.points = points;
                this.position = position;
                this.multi = multi;
                this.multi_vec = multi_vec;
                this.self_ = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // Score and, outside challenge levels, every weapon's current_points grow
                        // by points even when no popup is shown.
                        self_.current_score += points;
                        self_.do_scores();
                        if (!self_.map_js.IsChallengeLevel)
                        {
                            for (i = 0; i < self_.weapon_array.Length; i++)
                            {
                                self_.weapon_array[i].current_points += points;
                            }
                        }
                        // Without stone_score_prefab the coroutine ends here, after the score is
                        // already updated.
                        if (!self_.stone_score_prefab)
                        {
                            YieldDefault(1);
                            return false;
                        }
                        end_time = Time.time + 2f;
                        point_object = null;
                        // Picks a template by exact value: multiples of 15 from 15 to 150 each
                        // have one, anything above 150 uses points_150, and any other value, such
                        // as 20, leaves point_object null so no number popup appears.
                        if (points == 15)
                        {
                            point_object = self_.points_15;
                        }
                        if (points == 30)
                        {
                            point_object = self_.points_30;
                        }
                        if (points == 45)
                        {
                            point_object = self_.points_45;
                        }
                        if (points == 60)
                        {
                            point_object = self_.points_60;
                        }
                        if (points == 75)
                        {
                            point_object = self_.points_75;
                        }
                        if (points == 90)
                        {
                            point_object = self_.points_90;
                        }
                        if (points == 105)
                        {
                            point_object = self_.points_105;
                        }
                        if (points == 120)
                        {
                            point_object = self_.points_120;
                        }
                        if (points == 135)
                        {
                            point_object = self_.points_135;
                        }
                        if (points == 150)
                        {
                            point_object = self_.points_150;
                        }
                        if (points > 150)
                        {
                            point_object = self_.points_150;
                        }
                        if (point_object)
                        {
                            // The copy keeps the template's position as an offset and adds the
                            // board position, so a 30-point stone at (2, 5) shows at points_30's
                            // position plus (2, 5, 0).
                            new_point = UnityEngine.Object.Instantiate(point_object.gameObject, point_object.position, Quaternion.identity) as GameObject;
                            new_point.transform.position = new_point.transform.position + position;
                            new_position = new_point.transform.position;
                        }
                        // The combo label appears only for a multiplied stone during a chain,
                        // combo 2 or higher; combos 2 to 10 each have a template and anything
                        // above 10 reuses multi_10.
                        if (multi && self_.current_combo > 1)
                        {
                            multi_object = null;
                            if (self_.current_combo == 2)
                            {
                                multi_object = self_.multi_2;
                            }
                            if (self_.current_combo == 3)
                            {
                                multi_object = self_.multi_3;
                            }
                            if (self_.current_combo == 4)
                            {
                                multi_object = self_.multi_4;
                            }
                            if (self_.current_combo == 5)
                            {
                                multi_object = self_.multi_5;
                            }
                            if (self_.current_combo == 6)
                            {
                                multi_object = self_.multi_6;
                            }
                            if (self_.current_combo == 7)
                            {
                                multi_object = self_.multi_7;
                            }
                            if (self_.current_combo == 8)
                            {
                                multi_object = self_.multi_8;
                            }
                            if (self_.current_combo == 9)
                            {
                                multi_object = self_.multi_9;
                            }
                            if (self_.current_combo == 10)
                            {
                                multi_object = self_.multi_10;
                            }
                            if (self_.current_combo > 10)
                            {
                                multi_object = self_.multi_10;
                            }
                            // multi_vec shifts the label from its template position before the
                            // board position is added.
                            new_point_multi = UnityEngine.Object.Instantiate(multi_object.gameObject, multi_object.position + (Vector3)multi_vec, Quaternion.identity) as GameObject;
                            new_point_multi.transform.position = new_point_multi.transform.position + position;
                        }
                        break;
                }
                // Resumes every frame until end_time passes, then removes whichever popups were
                // created.
                if (Time.time < end_time)
                {
                    return YieldDefault(2);
                }
                if (point_object)
                {
                    UnityEngine.Object.Destroy(new_point.gameObject);
                }
                // Unity's object test on new_point_multi is false when it was never set or the
                // object is already destroyed.
                if (new_point_multi)
                {
                    UnityEngine.Object.Destroy(new_point_multi.gameObject);
                }
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Factory for level setup; each enumerator shares the same gamefield.
    /// </summary>
    [Serializable]
    internal sealed class start_new_level_generator : Boo.Lang.GenericGenerator<object>
    {
        internal gamefield self_;

        public start_new_level_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<object> GetEnumerator()
        {
            return new start_new_level_enumerator(self_);
        }

        /// <summary>
        /// Sets up a level over one or two frames: level 49 and normal levels yield once and build
        /// the board in state 3 or 2, while a challenge level builds it in the same call.
        /// </summary>
        [Serializable]
        internal sealed class start_new_level_enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator
        {
            internal gamefield self_;

            public start_new_level_enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        self_.generate_gamefield(8, 8, true, -1);
                        self_.normal_level_message();
                        break;
                    case 3:
                        self_.generate_gamefield(8, 8, true, -1);
                        break;
                    default:
                        self_.paused = false;
                        self_.game_over = false;
                        // current_level is static on gamefield and is taken from the map's
                        // selected place.
                        gamefield.current_level = self_.map_js.current_selected_place;
                        if (!self_.map_js.IsChallengeLevel)
                        {
                            metrics.LogLevelCounterMetric("StartNormalLvl", gamefield.current_level);
                        }
                        else
                        {
                            metrics.LogLevelCounterMetric("StartChallengeLvl", gamefield.current_level);
                        }
                        // Level 49 is always played as a normal level: the challenge flag is
                        // cleared, no time is added, and next frame the board is generated without
                        // the normal level message.
                        if (gamefield.current_level == 49)
                        {
                            self_.map_js.IsChallengeLevel = false;
                            // The target is the current score plus
                            // next_level_scores[current_level], so current_level must be a valid
                            // index into that array.
                            self_.next_lvl_score = self_.current_score + self_.next_level_scores[gamefield.current_level];
                            self_.change_background(gamefield.current_level);
                            return YieldDefault(3);
                        }
                        if (!self_.map_js.IsChallengeLevel)
                        {
                            // Tops the remaining time up to 150 seconds: the added amount is 150
                            // minus the time left, so 40 seconds left adds 110. It is skipped when
                            // the gap between elapsed time and time_left exceeds 150.
                            if (!(Mathf.Abs(Time.time - self_.start_time - self_.time_left) > 150f))
                            {
                                self_.StartCoroutine(self_.addto_time(150f + (Time.time - self_.start_time - self_.time_left)));
                            }
                            self_.next_lvl_score = self_.current_score + self_.next_level_scores[gamefield.current_level];
                            self_.change_background(gamefield.current_level);
                            // Next frame, state 2 generates the 8 by 8 board with -1 as last
                            // argument and shows the normal level message.
                            return YieldDefault(2);
                        }
                        // Challenge backgrounds use floor(level * 2.8), so level 3 picks
                        // background 8.
                        self_.change_background(Mathf.FloorToInt(gamefield.current_level * 2.8f));
                        self_.multiplier_is_over();
                        self_.coin_bag.active = false;
                        self_.next_level_score_challenge.active = true;
                        // Unlike the other paths, the challenge board is built right away with the
                        // selected place as last argument.
                        self_.generate_gamefield(8, 8, true, self_.map_js.current_selected_place);
                        self_.show_challenge_message();
                        break;
                }
                // Every path runs the weapon highlight after the board has been generated.
                self_.hint_js.handle_new_weapons_highlight();
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Factory for opening the level map after delay seconds.
    /// </summary>
    [Serializable]
    internal sealed class attempt_open_map_generator : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal float delay;

        internal gamefield self_;

        public attempt_open_map_generator(float delay, gamefield self_)
        {
            this.delay = delay;
            this.self_ = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new attempt_open_map_enumerator(delay, self_);
        }

        [Serializable]
        internal sealed class attempt_open_map_enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal float delay;

            internal gamefield self_;

            public attempt_open_map_enumerator(float delay, gamefield self_)
            {
                this.delay = delay;
                this.self_ = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // After the wait the weapon is deselected and the transition started; a
                        // nonzero delay adds one more second before show_map, a zero delay shows
                        // the map in this same call.
                        self_.deselect_weapon();
                        self_.StartCoroutine(self_.open_map_begin());
                        if (delay != 0f)
                        {
                            return Yield(3, new WaitForSeconds(1f));
                        }
                        break;
                    case 3:
                        break;
                    default:
                        // First call marks the map as open and clears bad_combo_counter before
                        // waiting.
                        self_.on_map = true;
                        self_.bad_combo_counter = 0;
                        return Yield(2, new WaitForSeconds(delay));
                }
                // show_map runs as a coroutine on map_js, so it belongs to that component rather
                // than to gamefield.
                self_.map_js.StartCoroutine(self_.map_js.show_map());
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Factory for opening the world map after delay seconds.
    /// </summary>
    [Serializable]
    internal sealed class attempt_open_world_map_generator : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal float delay;

        internal gamefield self_;

        public attempt_open_world_map_generator(float delay, gamefield self_)
        {
            this.delay = delay;
            this.self_ = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new attempt_open_world_map_enumerator(delay, self_);
        }

        [Serializable]
        internal sealed class attempt_open_world_map_enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal float delay;

            internal gamefield self_;

            public attempt_open_world_map_enumerator(float delay, gamefield self_)
            {
                this.delay = delay;
                this.self_ = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // on_map is set at once, before the delay.
                        self_.on_map = true;
                        return Yield(2, new WaitForSeconds(delay));
                }
                Debug.Log("gamfield open  world map");
                // After the delay the full transition plays, open_map_begin starts and map_js runs
                // show_world_map.
                self_.showTransAnim("full");
                self_.StartCoroutine(self_.open_map_begin());
                self_.map_js.StartCoroutine(self_.map_js.show_world_map());
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Factory for the map opening transition.
    /// </summary>
    [Serializable]
    internal sealed class open_map_begin_generator : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal gamefield self_;

        public open_map_begin_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new open_map_begin_enumerator(self_);
        }

        [Serializable]
        internal sealed class open_map_begin_enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal gamefield self_;

            public open_map_begin_enumerator(gamefield self_)
            {
                this.self_ = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    case 3:
                        self_.showTransAnim("opening");
                        break;
                    default:
                        // The map object is activated first in both paths.
                        self_.map_js.gameObject.active = true;
                        // With open_now set, the opening transition plays on the next frame;
                        // otherwise the full transition plays and the coroutine waits one second.
                        if (self_.open_now)
                        {
                            return YieldDefault(3);
                        }
                        self_.showTransAnim("full");
                        return Yield(2, new WaitForSeconds(1f));
                }
                // Both paths end by clearing open_now and saving the game.
                self_.open_now = false;
                self_.save_game();
                YieldDefault(1);
                return false;
            }
        }
    }

    [Serializable]
    internal sealed partial class open_end_to_reset_challenge_generator : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal gamefield self_;

        /// <summary>
        /// Holds only the gamefield reference, which every enumerator it returns receives.
        /// </summary>
        public open_end_to_reset_challenge_generator(gamefield self_)
        {
            this.self_ = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new open_end_to_reset_challenge_enumerator(self_);
        }

        [Serializable]
        internal sealed partial class open_end_to_reset_challenge_enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal gamefield self_;

            public open_end_to_reset_challenge_enumerator(gamefield self_)
            {
                this.self_ = self_;
            }
        }
    }
}
