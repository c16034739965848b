/*
 * Runs the match-three cascade and the coin rewards for the board held in gamefield_array.
 * check_match waits until every stone is in place and calls match_three, which marks runs of three
 * or more equal names in gamefield_destroy_mask. move_and_check then destroys the marked cells
 * ring by ring outward from land_position, drops the loose stones and calls check_match again,
 * raising current_combo each round until no match is found. A destroyed cell that carries a coin
 * sends it to coin_bag through move_coin, which counts coins up to 100 and turns any overflow into
 * bonus score. When sequences keep ending at combo 1, a bomb coin is placed on a random free tile,
 * and marking a bomb also marks its eight neighbours.
 */
using UnityEngine;
using System;
using System.Collections;

public partial class gamefield : MonoBehaviour {

    /// <summary>
    /// Flies one coin to the bag, then adds val to coins one unit at a time. coin_moving stays
    /// raised for the whole flight and count.
    /// </summary>
    public IEnumerator move_coin(GameObject coin, int val) {
        // The combo is captured at the start because check_match resets current_combo to 0 while
        // coins may still be flying.
        int this_coins_combo_value = val * current_combo;
        int this_coins_current_combo = current_combo;
        coin_moving++;
        // MoveTowards never overshoots, so the coin ends exactly on the bag position and the loop
        // stops.
        while (coin_bag.transform.position != coin.transform.position) {
            coin.transform.position = Vector3.MoveTowards(coin.transform.position, coin_bag.transform.position, coin_speed * Time.deltaTime);
            yield return null;
        }
        // The prefab's own position is used as an offset from the bag.
        if (coinbag_effect_prefab) Instantiate(coinbag_effect_prefab, coin_bag.transform.position + coinbag_effect_prefab.transform.position, Quaternion.identity);
        Destroy(coin);
        int bonus_points = 0;
        // Units that arrive while coins is already 100 become bonus points. For example, with val
        // 3 and coins at 99, the first unit makes coins 100 and the other two give bonus_points 2.
        for (int i = 0; i < val; i++) {
            if (coins < 100) {
                coins++;
            } else {
                bonus_points++;
            }
            // The wait happens only while coins is still under 100, so overflow units are counted
            // without delay.
            if (coins < 100) yield return new WaitForSeconds(coin_count_delay);
        }
        coin_moving--;
        if (bonus_points > 0) {
            GameObject bonus_p_object = null;
            // Only counts from 1 to 10 have a matching bonus prefab.
            if (bonus_points == 1) bonus_p_object = Instantiate(coin_bonus_1000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 2) bonus_p_object = Instantiate(coin_bonus_2000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 3) bonus_p_object = Instantiate(coin_bonus_3000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 4) bonus_p_object = Instantiate(coin_bonus_4000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 5) bonus_p_object = Instantiate(coin_bonus_5000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 6) bonus_p_object = Instantiate(coin_bonus_6000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 7) bonus_p_object = Instantiate(coin_bonus_7000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 8) bonus_p_object = Instantiate(coin_bonus_8000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 9) bonus_p_object = Instantiate(coin_bonus_9000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            if (bonus_points == 10) bonus_p_object = Instantiate(coin_bonus_10000, coin_bag.transform.position, Quaternion.identity) as GameObject;
            // Each overflow unit is worth 10 × val × the captured combo. With val 3, combo 2 and 2
            // overflow units, the score rises by 2 × 10 × 6 = 120.
            current_score += bonus_points * (10 * this_coins_combo_value);
            do_scores();
            // Combos above 10 reuse the 10 indicator, which is placed one unit to the right of the
            // bonus object.
            if (this_coins_current_combo > 1) {
                Transform multi_indicator = null;
                if (this_coins_current_combo == 2) multi_indicator = multi_2;
                if (this_coins_current_combo == 3) multi_indicator = multi_3;
                if (this_coins_current_combo == 4) multi_indicator = multi_4;
                if (this_coins_current_combo == 5) multi_indicator = multi_5;
                if (this_coins_current_combo == 6) multi_indicator = multi_6;
                if (this_coins_current_combo == 7) multi_indicator = multi_7;
                if (this_coins_current_combo == 8) multi_indicator = multi_8;
                if (this_coins_current_combo == 9) multi_indicator = multi_9;
                if (this_coins_current_combo == 10) multi_indicator = multi_10;
                if (this_coins_current_combo > 10) multi_indicator = multi_10;
                GameObject new_multi_indicator = Instantiate(multi_indicator.gameObject, bonus_p_object.transform.position + new Vector3(1, 0, 0), Quaternion.identity) as GameObject;
            }
            yield return new WaitForSeconds(2);
            Destroy(bonus_p_object);
        }
    }

    /// <summary>
    /// Sends every coin still on the board to the bag, scoring each with its cell's got_value.
    /// </summary>
    private void suck_all_coins_from_field() {
        for (int i = 0; i < field_x; i++) {
            for (int i2 = 0; i2 < field_y; i2++) {
                if (gamefield_array[i, i2].got_coin) {
                    if (gamefield_array[i, i2].coin_object) {
                        // Unparenting detaches the coin from the tile, so the tile's movement or
                        // destruction no longer carries it along.
                        gamefield_array[i, i2].coin_object.parent = null;
                        StartCoroutine(move_coin(gamefield_array[i, i2].coin_object.gameObject, gamefield_array[i, i2].got_value));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A tile counts as a free spot for a new bomb coin only when it sits in place, is neither
    /// marked nor deleted, and holds no coin, freeze coin or bomb coin.
    /// </summary>
    private bool has_tile_no_coins(int x, int y) {
        if (gamefield_array[x, y].is_on_position() && !gamefield_destroy_mask[x, y] && !gamefield_array[x, y].deleted && !gamefield_array[x, y].got_coin && !gamefield_array[x, y].got_freeze_coin && !gamefield_array[x, y].got_bomb_coin) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when no cell passes has_tile_no_coins. That includes a board where every tile
    /// is moving or marked, and a board with zero width or height.
    /// </summary>
    private bool have_all_tiles_coins() {
        bool i = true;
        for (int i2 = 0; i2 < field_x; i2++) {
            for (int i3 = 0; i3 < field_y; i3++) {
                if (has_tile_no_coins(i2, i3)) {
                    i = false;
                }
            }
        }
        return i;
    }

    public void attempt_create_bomb_coin() {
        if (have_all_tiles_coins() || map_js.IsChallengeLevel) {
            return;
        }
        // bad_combo_counter is not reset here. Once it reaches the limit, every further sequence
        // that ends at combo 1 places another bomb until check_match resets the counter.
        if (bad_combo_counter >= max_bad_combos_for_bomb) {
            int i = UnityEngine.Random.Range(0, field_x);
            int i2 = UnityEngine.Random.Range(0, field_y);
            if (has_tile_no_coins(i, i2)) {
                StartCoroutine(create_bomb_coin(i, i2, false));
            } else {
                // Retries with a new random cell. The check at the top has just confirmed that a
                // free cell exists. Because create_bomb_coin without delay sets its flags before
                // StartCoroutine returns, each retry sees the current board.
                attempt_create_bomb_coin();
            }
        }
    }

    /// <summary>
    /// With delay true the tile changes one frame later; with false the flags are set before
    /// StartCoroutine returns.
    /// </summary>
    private IEnumerator create_bomb_coin(int x, int y, bool delay) {
        if (delay) yield return null;
        gamefield_array[x, y].got_bomb_coin = true;
        gamefield_array[x, y].is_locked = true;
        gamefield_array[x, y].lock_me(locked_image);
        // The prefab's position is kept as an offset and the tile object's position is added to
        // it. The coin is then parented to the tile so it moves with it.
        gamefield_array[x, y].coin_object = Instantiate(bomb_coin_prefab, bomb_coin_prefab.position, Quaternion.identity) as Transform;
        gamefield_array[x, y].coin_object.transform.position = gamefield_array[x, y].coin_object.transform.position + gamefield_array[x, y].@object.transform.position;
        gamefield_array[x, y].coin_object.transform.parent = gamefield_array[x, y].@object.transform;
        StartCoroutine(show_coin(gamefield_array[x, y].coin_object.gameObject));
    }

    /// <summary>
    /// Removes one cell. Calls for an out-of-range, null or already deleted cell end at once.
    /// </summary>
    private IEnumerator destroy_block(int temp_x, int temp_y, float delay) {
        if (temp_x < 0 || temp_x > field_x - 1 || temp_y < 0 || temp_y > field_y - 1) yield break;
        if (gamefield_array[temp_x, temp_y] == null)
            yield break;
        if (gamefield_array[temp_x, temp_y].deleted) yield break;
        // Destruction waits until no stone is still moving.
        check_stones_in_place();
        while (!all_stones_in_place) yield return null;
        // Another request for this cell may have removed the stone during the wait.
        if (gamefield_array[temp_x, temp_y].deleted) yield break;
        // The points were set by prepare_for_destruction, and the popup is placed at the cell's
        // grid coordinates.
        if (gamefield_array[temp_x, temp_y].points > 0) {
            StartCoroutine(show_points((int)gamefield_array[temp_x, temp_y].points, new Vector3(temp_x, temp_y, 0), gamefield_array[temp_x, temp_y].multiplier, gamefield_array[temp_x, temp_y].multiplier_vec));
        }
        gamefield_array[temp_x, temp_y].destroy_me(quick_kill);
        gamefield_array[temp_x, temp_y].deleted = true;
        // Clearing the mask entry makes has_tile_no_coins and later passes treat the cell as
        // handled.
        gamefield_destroy_mask[temp_x, temp_y] = false;
        if (gamefield_array[temp_x, temp_y].got_coin) {
            if (gamefield_array[temp_x, temp_y].coin_object) {
                gamefield_array[temp_x, temp_y].coin_object.parent = null;
                StartCoroutine(move_coin(gamefield_array[temp_x, temp_y].coin_object.gameObject, gamefield_array[temp_x, temp_y].got_value));
            }
        }
        if (gamefield_array[temp_x, temp_y].got_freeze_coin) {
            // Each destroyed freeze coin adds freeze_coin_add_time to the remaining freeze time.
            freeze_coin_time += freeze_coin_add_time;
        }
        if (gamefield_array[temp_x, temp_y].got_bomb_coin) {
        }
        // This closing wait paces the non-quick path, because destroy_blocks_set_for_delete yields
        // on this coroutine.
        yield return new WaitForSeconds(delay);
    }

    /// <summary>
    /// Visits marked cells in rings by rounded distance from land_position, from 0 to 11, and
    /// counts each one in tile_victims_in_this_combo.
    /// </summary>
    private IEnumerator destroy_blocks_set_for_delete(float delay) {
        all_blocks_deleted = false;
        alter_start_pos_if_fuses();
        for (int i = 0; i < 12; i++) {
            for (int temp_x = 0; temp_x < field_x; temp_x++) {
                for (int temp_y = 0; temp_y < field_y; temp_y++) {
                    // With land_position (0,0), cell (1,1) is 1.41 away and falls in ring 1, while
                    // cell (2,1) is 2.24 away and falls in ring 2. Cells 12 or more away are not
                    // visited in this pass.
                    if (Mathf.Round(Vector2.Distance(new Vector2(this.land_position.x, this.land_position.y), new Vector2(temp_x, temp_y))) == i && gamefield_destroy_mask[temp_x, temp_y]) {
                        tile_victims_in_this_combo++;
                        // quick_kill starts every destroy_block at once, so all_blocks_deleted is
                        // set once they have started, not once they have finished. Otherwise each
                        // cell is awaited in turn.
                        if (quick_kill) {
                            StartCoroutine(destroy_block(temp_x, temp_y, delay));
                        } else {
                            yield return StartCoroutine(destroy_block(temp_x, temp_y, delay));
                        }
                    }
                }
            }
        }
        // land_position goes back to the origin, so the next pass starts from the corner unless
        // fuses move it.
        land_position = new Vector2(0, 0);
        all_blocks_deleted = true;
    }

    /// <summary>
    /// Moves the destruction centre to the average of the fused bomb cells and clears their fuse
    /// flags. Fuses at (2,3) and (4,5) give (3,4). With no fuses, land_position is left unchanged.
    /// </summary>
    private void alter_start_pos_if_fuses() {
        Vector2 values = new Vector2();
        int i = 0;
        for (int i2 = 0; i2 < field_x; i2++) {
            for (int i3 = 0; i3 < field_y; i3++) {
                if (gamefield_array[i2, i3].got_bomb_fuse) {
                    gamefield_array[i2, i3].got_bomb_fuse = false;
                    i++;
                    values += new Vector2(i2, i3);
                }
            }
        }
        if (i > 0) {
            land_position = values / i;
        }
    }

    /// <summary>
    /// Runs the stone-drop logic as a coroutine by handing back the enumerator of
    /// drop_stones_generator.
    /// </summary>
    IEnumerator move_loose_blocks() {
        return new drop_stones_generator(this).GetEnumerator();
    }

    private void start_with_corect_multiplier() {
        // A combo of 0 marks a new sequence, which starts at start_multi.
        if (current_combo == 0) current_combo = start_multi;
    }

    private IEnumerator check_match() {
        gamefield_is_working = true;
        bool found_something = false;
        start_with_corect_multiplier();
        while (!all_stones_in_place) yield return null;
        // A found match raises the combo, and move_and_check later starts check_match again, so
        // this repeats until no match is left.
        found_something = match_three();
        if (found_something) {
            current_combo++;
            StartCoroutine(move_and_check(delay_stone_chainexplosion));
        } else {
            // A sequence that ends at combo exactly 1 counts as bad and may place a bomb; any
            // other value resets the count.
            if (current_combo == 1) {
                bad_combo_counter++;
                attempt_create_bomb_coin();
            } else {
                bad_combo_counter = 0;
            }
            gamefield_is_working = false;
            // create_coins receives the number of tiles destroyed over the whole sequence before
            // both counters reset.
            StartCoroutine(create_coins(tile_victims_in_this_combo));
            current_combo = 0;
            tile_victims_in_this_combo = 0;
        }
    }

    /// <summary>
    /// Treats each non-"empty" cell as the centre of a horizontal and a vertical run, and returns
    /// true if any run was found.
    /// </summary>
    private bool match_three() {
        bool returnBool = false;
        for (int i = 0; i < field_x; i++) {
            for (int i2 = 0; i2 < field_y; i2++) {
                if (gamefield_array[i, i2].name != "empty") {
                    // Both x neighbours must share the centre's name, so edge cells are never
                    // centres. A run at x 0..4 is found from centres 1, 2 and 3, so its cells are
                    // marked repeatedly with the same points.
                    if (i - 1 >= 0 && i + 1 < field_x && gamefield_array[i - 1, i2].name == gamefield_array[i, i2].name && gamefield_array[i + 1, i2].name == gamefield_array[i, i2].name) {
                        multiplier_to_tile(i, i2);
                        prepare_for_destruction(i - 1, i2);
                        prepare_for_destruction(i, i2);
                        prepare_for_destruction(i + 1, i2);
                        bool boolTemp = true;
                        // Extends right from the right neighbour until the first differing name.
                        // After that the flag skips the rest of the loop.
                        for (int i3 = i + 1; i3 < field_x; i3++) {
                            if (!boolTemp) continue;
                            if (gamefield_array[i3, i2].name == gamefield_array[i, i2].name) {
                                prepare_for_destruction(i3, i2);
                            } else {
                                boolTemp = false;
                            }
                        }
                        returnBool = true;
                    }
                    // Same test along y, extending upward.
                    if (i2 - 1 >= 0 && i2 + 1 < field_y && gamefield_array[i, i2 - 1].name == gamefield_array[i, i2].name && gamefield_array[i, i2 + 1].name == gamefield_array[i, i2].name) {

                        multiplier_to_tile(i, i2);
                        prepare_for_destruction(i, i2 - 1);
                        prepare_for_destruction(i, i2);
                        prepare_for_destruction(i, i2 + 1);
                        bool boolTemp2 = true;
                        for (int i4 = i2 + 1; i4 < field_y; i4++) {
                            if (!boolTemp2) continue;
                            if (gamefield_array[i, i4].name == gamefield_array[i, i2].name) {
                                prepare_for_destruction(i, i4);
                            } else {
                                boolTemp2 = false;
                            }
                        }
                        returnBool = true;
                    }
                }
            }
        }
        return returnBool;
    }

    private IEnumerator move_and_check(float delay) {
        StartCoroutine(destroy_blocks_set_for_delete(delay));
        while (!all_blocks_deleted) yield return null;
        StartCoroutine(move_loose_blocks());
        // check_match starts after a fixed 0.1 s rather than after the drop ends, and then waits
        // for all_stones_in_place itself.
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(check_match());
    }

    private void prepare_for_destruction(int x, int y) {
        // Out-of-range cells are ignored, so a bomb at the edge marks only the neighbours that
        // exist.
        if (x < 0 || x > field_x - 1 || y < 0 || y > field_y - 1) return;
        // The value uses combo + 1 because current_combo is raised only after match_three returns.
        // With points_a_block 10 and combo 2, a block is worth 30.
        gamefield_array[x, y].points = points_a_block * (current_combo + 1);
        gamefield_destroy_mask[x, y] = true;
        if (gamefield_array[x, y].got_bomb_coin) {
            // The bomb flag is cleared before recursing, so neighbour calls that reach this cell
            // again do not explode it a second time. Neighbouring bombs still chain, and the fuse
            // moves the destruction centre.
            gamefield_array[x, y].got_bomb_coin = false;
            gamefield_array[x, y].got_bomb_fuse = true;
            prepare_for_destruction(x - 1, y - 1);
            prepare_for_destruction(x, y - 1);
            prepare_for_destruction(x + 1, y - 1);
            prepare_for_destruction(x - 1, y + 1);
            prepare_for_destruction(x, y + 1);
            prepare_for_destruction(x + 1, y + 1);
            prepare_for_destruction(x - 1, y);
            prepare_for_destruction(x + 1, y);
            bomb_fx(x, y);
        }
    }

    private void bomb_fx(int x, int y) {
        // The effect is placed at the grid coordinates plus the prefab's x and y offset, keeping
        // the prefab's z.
        Instantiate(bomb_coin_fx, new Vector3(x + bomb_coin_fx.transform.position.x, y + bomb_coin_fx.transform.position.y, bomb_coin_fx.transform.position.z), Quaternion.identity);
    }

    private void multiplier_to_tile(int x, int y) {
        // Only the centre of a run is flagged, and destroy_block passes this flag and vector to
        // show_points.
        gamefield_array[x, y].multiplier = true;
        gamefield_array[x, y].multiplier_vec = new Vector2(0, 1);
    }

    /// <summary>
    /// Uses the same generator-wrapping pattern as move_loose_blocks, so the popup runs as a
    /// coroutine.
    /// </summary>
    public IEnumerator show_points(int points, Vector3 position, bool multi, Vector2 multi_vec) {
        return new show_points_generator(points, position, multi, multi_vec, this).GetEnumerator();
    }
}
