/*
 * Handles the per-frame input and the level flow of the play screen. Update toggles the menu on
 * its key and then calls InputControl, which raycasts the mouse into tiles, weapon buttons, menu,
 * shop, map and weapon-choice buttons, and rebuilds the highlight objects. FixedUpdate runs the
 * coin bag, weapons and clock, and when off the map it also runs the score logic and the settle
 * check. That check sets all_stones_in_place, which gates tile input, challenge scoring and the
 * end of clock bonuses. When do_scores sees a threshold reached it starts a normal or challenge
 * completion, and those end by opening the level map or the world map behind the shared transition
 * animation.
 */
using UnityEngine;
using System.Collections;

public partial class gamefield : MonoBehaviour
{

    /// <summary>
    /// Runs once per frame from Update. A tile is found by rounding the hit position, so each
    /// tile's world x and y must equal its column and row in gamefield_array. The value (-1,-1) in
    /// selected means no tile is selected.
    /// </summary>
    void InputControl()
    {

        // The three highlight objects are destroyed every frame and rebuilt below only when still
        // needed, so each one lasts a single frame unless it is recreated.
        Destroy(this.selected_obj);
        Destroy(this.selected_weapon);
        Destroy(this.mouse_over_obj);

        RaycastHit hit = new RaycastHit();

        // The raycast reaches 100 units. On a miss, all button handling is skipped, but
        // right-click deselect and the weapon highlight at the end still run.
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        button_name clicked_button = null;

        if (Physics.Raycast(ray, out hit, 100))
        {
            // Tile input is ignored while the field is resolving, while the game is paused and
            // while the map is showing.
            if (!(this.gamefield_is_working) && hit.transform.tag == "tile" && !(this.paused) && !(this.on_map))
            {
                if (this.all_stones_in_place)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        // A locked tile can be neither selected nor used as a swap target.
                        if (!this.gamefield_array[(int)Mathf.Round(hit.transform.position.x), (int)Mathf.Round(hit.transform.position.y)].is_locked && !(this.gamefield_is_working))
                        {

                            // First click with no selection: weapons 0 and 3 select the tile,
                            // while weapons 1, 2 and 4 fire at it at once.
                            if (this.selected == Vector2.one * (-1))
                            {
                                if (this.current_weapon == 0)
                                {
                                    this.selected = new Vector2(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y));
                                }

                                else
                                {
                                    if (this.current_weapon == 1)
                                    {
                                        StartCoroutine(this.weapon_x_slice((int)Mathf.Round(hit.transform.position.x), (int)Mathf.Round(hit.transform.position.y)));
                                    }

                                    else
                                    {
                                        if (this.current_weapon == 2)
                                        {
                                            // The meteor receives the rounded floats, unlike the
                                            // other weapons, which receive ints.
                                            StartCoroutine(this.weapon_meteor(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y)));
                                        }
                                        else
                                        {
                                            if (this.current_weapon == 3)
                                            {
                                                this.selected = new Vector2(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y));
                                            }
                                            else
                                            {
                                                if (this.current_weapon == 4)
                                                {
                                                    StartCoroutine(this.weapon_supernova((int)Mathf.Round(hit.transform.position.x), (int)Mathf.Round(hit.transform.position.y)));
                                                }
                                            }
                                        }
                                    }
                                    // A weapon that fires goes back to 0 after one use. Weapon 3
                                    // stays armed because it still needs a second tile.
                                    if (this.current_weapon != 3)
                                    {
                                        this.current_weapon = 0;
                                    }
                                }
                            }
                            else
                            {
                                // Second click: with a plain selection both tiles go to
                                // switch_stone. With weapon 3 the two tiles' names go to
                                // color_swap, unless the same tile was clicked again. In every
                                // case deselect_weapon then clears both the weapon and the
                                // selection.
                                if (this.current_weapon != 3)
                                {
                                    this.switch_stone(this.selected, new Vector2(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y)));
                                }
                                else
                                {
                                    if (!(this.selected.x == Mathf.Round(hit.transform.position.x)) || !(this.selected.y == Mathf.Round(hit.transform.position.y)))
                                    {
                                        // The clicked tile's name is passed first and the selected
                                        // tile's name second.
                                        StartCoroutine(this.color_swap(this.gamefield_array[(int)Mathf.Round(hit.transform.position.x), (int)Mathf.Round(hit.transform.position.y)].name, this.gamefield_array[(int)this.selected.x, (int)this.selected.y].name));
                                    }
                                }
                                this.deselect_weapon();
                            }
                        }
                    }

                    // Releasing over a different tile completes a drag. Example: pressing on (2,3)
                    // selects it in that frame through the branch above, and releasing over (3,3)
                    // calls switch_stone((2,3),(3,3)) and clears the selection. Releasing over the
                    // same tile keeps the selection for a second click.
                    if (Input.GetMouseButtonUp(0))
                    {
                        if (this.selected != new Vector2(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y)) && this.selected != Vector2.one * (-1))
                        {
                            if (!this.gamefield_array[(int)Mathf.Round(hit.transform.position.x), (int)Mathf.Round(hit.transform.position.y)].is_locked)
                            {
                                if (this.current_weapon != 3)
                                {
                                    this.switch_stone(this.selected, new Vector2(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y)));
                                    this.selected = Vector2.one * (-1);
                                }
                                else
                                {
                                    if (!(this.selected.x == Mathf.Round(hit.transform.position.x)) || !(this.selected.y == Mathf.Round(hit.transform.position.y)))
                                    {
                                        StartCoroutine(this.color_swap(this.gamefield_array[(int)Mathf.Round(hit.transform.position.x), (int)Mathf.Round(hit.transform.position.y)].name, this.gamefield_array[(int)this.selected.x, (int)this.selected.y].name));
                                        this.selected = Vector2.one * (-1);
                                        this.current_weapon = 0;
                                    }
                                }
                            }
                            else
                            {
                                // Dropping onto a locked tile cancels the selection without a
                                // swap.
                                this.selected = Vector2.one * (-1);
                            }
                        }



                    }
                    // The hover marker sits at the rounded tile position. Locked tiles get the
                    // negative marker instead.
                    if (this.all_stones_in_place && !this.gamefield_is_working)
                    {
                        if (!this.gamefield_array[(int)Mathf.Round(hit.transform.position.x), (int)Mathf.Round(hit.transform.position.y)].is_locked)
                        {
                            this.mouse_over_obj = MonoBehaviour.Instantiate(this.highlight_mouse_over, new Vector3(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y), 0), Quaternion.identity) as GameObject;
                        }
                        else
                        {
                            this.mouse_over_obj = MonoBehaviour.Instantiate(this.highlight_negative_tile, new Vector3(Mathf.Round(hit.transform.position.x), Mathf.Round(hit.transform.position.y), 0), Quaternion.identity) as GameObject;
                        }
                    }
                }
                else
                {
                    // While stones are still moving any selection is dropped, so no swap can start
                    // before the field settles.
                    this.selected = Vector2.one * (-1);
                }
                // The selection marker is rebuilt only while the field is settled and idle.
                if (this.selected != Vector2.one * (-1) && this.all_stones_in_place && !this.gamefield_is_working)
                {
                    this.selected_obj = MonoBehaviour.Instantiate(this.highlight_selected_tile, new Vector3(this.selected.x, this.selected.y, 0), Quaternion.identity) as GameObject;
                }
            }

            // Weapon buttons: button_name.number indexes weapon_array directly. The normal hover
            // marker appears only when is_ready equals 1. The marker is offset by 0.01 and placed
            // at z -2.9 rather than on the tile plane at 0.
            if (hit.transform.tag == "weapon")
            {
                if (this.weapon_array[hit.transform.GetComponent<button_name>().number].is_ready == 1)
                {
                    this.mouse_over_obj = MonoBehaviour.Instantiate(this.highlight_mouse_over, new Vector3(hit.transform.position.x - 0.01f, hit.transform.position.y - 0.01f, -2.9f), Quaternion.identity) as GameObject;
                }
                else
                {
                    this.mouse_over_obj = MonoBehaviour.Instantiate(this.highlight_negative_tile, new Vector3(hit.transform.position.x - 0.01f, hit.transform.position.y - 0.01f, -2.9f), Quaternion.identity) as GameObject;
                }
                if (Input.GetMouseButtonDown(0))
                {
                    // The press is handed to weapon_clicked with the button number, whether or not
                    // the weapon is ready.
                    this.weapon_clicked(hit.transform.GetComponent<button_name>().number);
                }
            }
            else
            {
                // Menu buttons: after the click effect and the button's default animation, the
                // button_name.type string picks the action. A type that matches no branch does
                // nothing beyond the effect.
                if (hit.transform.tag == "menu_button" && Input.GetMouseButtonDown(0))
                {
                    GameObject go = MonoBehaviour.Instantiate(this.fx_click_button, hit.transform.position, Quaternion.identity) as GameObject;
                    hit.transform.animation.Play();
                    clicked_button = hit.transform.GetComponent<button_name>();
                    if (clicked_button.type == "menu")
                    {

                        StartCoroutine(this.open_menu());
                    }
                    else
                    {
                        if (clicked_button.type == "resume")
                        {
                            this.menu_resume();
                            print("resume");
                        }
                        else
                        {

                            if (clicked_button.type == "return_to_map")
                            {
                                this.menu_return_to_map();

                            }
                            else
                            {
                                if (clicked_button.type == "quit")
                                {
                                    StartCoroutine(this.menu_quit_game());
                                }
                                else
                                {
                                    if (clicked_button.type == "yes")
                                    {
                                        // The yes and no buttons only set flags and take no other
                                        // action here.
                                        this.yes_pressed = true;
                                    }
                                    else
                                    {
                                        if (clicked_button.type == "no")
                                        {
                                            this.no_pressed = true;
                                        }
                                        else
                                        {
                                            if (clicked_button.type == "music")
                                            {
                                                this.toggle_music();
                                            }
                                            else
                                            {
                                                if (clicked_button.type == "sound")
                                                {
                                                    this.toggle_sound();
                                                }
                                                else
                                                {
                                                    if (clicked_button.type == "animation")
                                                    {
                                                        this.toggle_animation();
                                                    }
                                                    else
                                                    {
                                                        if (clicked_button.type == "skiptutorial")
                                                        {
                                                            StartCoroutine(this.skip_tutorial());
                                                        }
                                                        else
                                                        {
                                                            if (clicked_button.type == "ese")
                                                            {
                                                                print("should open ese website now");
                                                                // Each outside-link button logs a metric under the
                                                                // "Links" group before opening its page.
                                                                metrics.LogCustomMetric("WebLink", "Links");
                                                                Application.OpenURL("http://www.studio.example");
                                                            }
                                                            else
                                                            {
                                                                if (clicked_button.type == "facebook")
                                                                {
                                                                    print("should open facebook now");
                                                                    metrics.LogCustomMetric("FacebookLink", "Links");
                                                                    Application.OpenURL("http://www.facebook.com/examplegamepage");
                                                                }
                                                                else
                                                                {
                                                                    if (clicked_button.type == "twitter")
                                                                    {
                                                                        print("should open twitter now");
                                                                        metrics.LogCustomMetric("TwitterLink", "Links");
                                                                        Application.OpenURL("http://twitter.com/#!/examplegame");
                                                                    }
                                                                    else
                                                                    {
                                                                        //! buy  now button
                                                                        if (clicked_button.type == "buynow")
                                                                        {
                                                                            print("should choose your platforms store now");
                                                                            metrics.LogCustomMetric("BuyButtonLink", "Links");
                                                                            this.choose_store_for_platform();
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }

                            }

                        }

                    }
                }
            }
            //! shop btns
            if (hit.transform.tag == "shopitem")
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // A shop item press is forwarded, with the item's shop_item component, to
                    // shop_js.clicked.
                    shop_item shop_btn = hit.transform.GetComponent<shop_item>();
                    this.shop_js.clicked(shop_btn);
                }
            }
            else
            {
                // The shop exit plays the same click effect and animation as menu buttons and then
                // calls shop_js.exit.
                if (hit.transform.tag == "shopexit" && Input.GetMouseButtonDown(0))
                {
                    GameObject.Instantiate(this.fx_click_button, hit.transform.position, Quaternion.identity);
                    hit.transform.animation.Play();
                    this.shop_js.exit();
                }
            }
            //! map btns
            if (hit.transform.tag == "map")
            {
                // Map buttons: the type picks a map_js call. The newlvl and world types pass the
                // button number, the button object and false.
                if (Input.GetMouseButtonDown(0))
                {
                    GameObject.Instantiate(this.fx_click_button, hit.transform.position, Quaternion.identity);
                    hit.transform.animation.Play();
                    clicked_button = hit.transform.GetComponent<button_name>();
                    if (clicked_button.type == "newlvl")
                    {
                        this.map_js.lvl_click(clicked_button.number, hit.transform.gameObject, false);
                    }
                    else
                    {
                        if (clicked_button.type == "world")
                        {
                            this.map_js.SelectNewWorld(clicked_button.number, hit.transform.gameObject, false);
                        }
                        else
                        {
                            if (clicked_button.type == "map_ready")
                            {
                                // start_place runs as a coroutine on map_js, so it is tied to that
                                // component rather than to this one.
                                this.map_js.StartCoroutine(this.map_js.start_place());
                            }
                            else
                            {
                                if (clicked_button.type == "shop")
                                {
                                    // The shop type passes the button's parent position, while
                                    // reset passes the button's own position.
                                    this.map_js.FlyToShop(hit.transform.parent.position);
                                }
                                else
                                {
                                    if (clicked_button.type == "reset")
                                    {
                                        this.map_js.FlyToReset(hit.transform.position);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (hit.transform.tag == "choose")
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // A weapon-choice press is forwarded with the button's weapon_item component.
                    weapon_item choose_btn = hit.transform.GetComponent<weapon_item>();
                    this.choose_weapon_js.clicked(choose_btn);
                }
            }


        }
        // A right click anywhere, including on a ray miss, clears both the weapon and the
        // selection.
        if (Input.GetMouseButtonDown(1))
        {
            this.deselect_weapon();

        }
        // current_weapon counts from 1, so weapon n highlights weapon_array[n-1]. For example,
        // weapon 3 marks weapon_array[2]. The marker is offset by 0.02 from that button.
        if (this.current_weapon != 0)
        {
            this.selected_weapon = MonoBehaviour.Instantiate(this.highlight_selected_tile, this.weapon_array[this.current_weapon - 1].@object.transform.position - new Vector3(0.02f, 0.02f, 0), Quaternion.identity) as GameObject;
        }
    }

    /// <summary>
    /// Starts the level picked on the map. It clears the pause and game-over flags, copies the
    /// map's selected place into the static current_level, logs the start, and then builds the
    /// field. Level 49 takes its own branch, which forces challenge mode off and skips the clock
    /// top-up and the start message.
    /// </summary>
    public virtual IEnumerator start_new_lvl()
    {
        this.paused = false;
        this.game_over = false;

        gamefield.current_level = this.map_js.current_selected_place;

        // Normal and challenge starts are logged under separate counters keyed by level.
        if (!this.map_js.IsChallengeLevel)
        {
            metrics.LogLevelCounterMetric("StartNormalLvl", gamefield.current_level);
        }
        else
        {
            metrics.LogLevelCounterMetric("StartChallengeLvl", gamefield.current_level);
        }


        if (gamefield.current_level != 49)
        {
            if (!this.map_js.IsChallengeLevel)
            {
                // While the clock is within 150 seconds of running out, it is topped up so that
                // 150 seconds are left.
                if (Mathf.Abs(Time.time - this.start_time - this.time_left) <= 150)
                {
                    // Remaining time is time_left minus elapsed. Example: 100 s elapsed with
                    // time_left 200 gives -100, which is within 150, so 50 is added and 150 s
                    // remain. With 160 s remaining the absolute value is 160, so nothing is added.
                    StartCoroutine(this.addto_time(150 + (Time.time - this.start_time - this.time_left)));

                }
                // The threshold is relative to the current score. With a score of 800 and
                // next_level_scores[L] of 1000, the level ends once the score passes 1800.
                this.next_lvl_score = this.current_score + this.next_level_scores[gamefield.current_level];

                this.change_background(gamefield.current_level);
                // The field is generated on the frame after the background swap.
                yield return null;
                this.generate_gamefield(8, 8, true, -1);
                this.normal_level_message();
            }
            else
            {
                // Challenge levels use a scaled background index, floor(L*2.8). For example, level
                // 5 uses background 14, so current_level_background must be long enough for that
                // index.
                this.change_background(Mathf.FloorToInt(gamefield.current_level * 2.8f));
                this.multiplier_is_over();
                // Challenge levels hide the coin bag and show the separate challenge score object.
                // generate_gamefield then receives the selected place instead of -1.
                this.coin_bag.active = false;
                this.next_level_score_challenge.active = true;
                this.generate_gamefield(8, 8, true, this.map_js.current_selected_place);
                this.show_challenge_message();
            }
        }
        else
        {
            // Level 49 always runs as a normal level, even if the map had challenge mode set.
            this.map_js.IsChallengeLevel = false;
            this.next_lvl_score = this.current_score + this.next_level_scores[gamefield.current_level];
            this.change_background(gamefield.current_level);
            yield return null;
            this.generate_gamefield(8, 8, true, -1);

        }
        this.hint_js.handle_new_weapons_highlight();
    }

    /// <summary>
    /// The coin bag, weapons and clock run on every physics step. Score and settle checks run only
    /// off the map. On the map all_stones_in_place is forced false, which blocks tile input and
    /// keeps addto_time waiting.
    /// </summary>
    public virtual void FixedUpdate()
    {
        this.do_coin_bag();
        this.do_weapons();
        this.do_clock();
        if (!this.on_map)
        {

            this.do_scores();
            this.check_stones_in_place();
        }
        else
        {
            this.all_stones_in_place = false;
        }
    }

    public virtual void Update()
    {
        // The menu key opens the menu or closes it, depending on menu_open. InputControl then runs
        // in the same frame.
        if (Input.GetButtonDown("menu"))
        {
            if (this.menu_open)
            {
                StartCoroutine(this.close_menu());
            }
            else
            {
                StartCoroutine(this.open_menu());
            }
        }
        this.InputControl();
    }

    /// <summary>
    /// Starts from true and is cleared by any null cell or any stone not yet at its position.
    /// calc_pos is called for each stone before its check. If field_x+field_y is zero (no field)
    /// the flag stays true. Because null cells clear the flag, code gated on it can read every
    /// cell.
    /// </summary>
    private void check_stones_in_place()
    {
        this.all_stones_in_place = true;
        if (!this.on_map)
        {
            if (this.field_x + this.field_y != 0)
            {
                for (var y = 0; y < this.field_y; y++)
                {
                    for (var x = 0; x < this.field_x; x++)
                    {
                        if (this.gamefield_array[x, y] != null)
                        {
                            this.gamefield_array[x, y].calc_pos(x, y);
                            if (!(this.gamefield_array[x, y].is_on_position()))
                            {
                                this.all_stones_in_place = false;
                            }
                        }
                        else
                        {
                            this.all_stones_in_place = false;
                        }
                    }
                }
            }
        }
        else
        {
            this.all_stones_in_place = false;
        }
    }

    private void change_background(int id)
    {
        // id indexes current_level_background directly, with no clamping.
        this.background_plane.renderer.material.mainTexture = this.current_level_background[id];
    }

    /// <summary>
    /// on_map is set before the delay, so scoring and tile input stop at once. open_map_begin is
    /// started but not awaited. With a non-zero delay, show_map waits one more second to match the
    /// one-second full transition in open_map_begin. With delay 0 both begin in the same frame.
    /// </summary>
    public virtual IEnumerator open_the_map(float delay)
    {
        this.on_map = true;
                this.bad_combo_counter =0;
                yield return new WaitForSeconds(delay);
        this.deselect_weapon();
        this.StartCoroutine(this.open_map_begin());
        if (delay != 0)
        {
            yield return new WaitForSeconds(1);
        }
        this.map_js.StartCoroutine(this.map_js.show_map());

    }

    /// <summary>
    /// Same as open_the_map but for the world map. It plays the full transition itself and starts
    /// open_map_begin and show_world_map together, with no extra wait.
    /// </summary>
    private IEnumerator open_the_world_map(float delay)
    {
        this.on_map = true;
        this.bad_combo_counter = 0;
        yield return new WaitForSeconds(delay);
        print("gamfield open  world map");
        this.showTransAnim("full");
        this.StartCoroutine(this.open_map_begin());
        this.map_js.StartCoroutine(this.map_js.show_world_map());
    }

    /// <summary>
    /// Resets both the armed weapon and the tile selection.
    /// </summary>
    private void deselect_weapon()
    {
        this.current_weapon = 0;
        this.selected = Vector2.one * (-1);
    }

    /// <summary>
    /// Activates the map object before any transition. open_now picks a one-second full cover or a
    /// one-frame wait followed by the opening clip.
    /// </summary>
    private IEnumerator open_map_begin()
    {
        this.map_js.gameObject.active = true;
        if (!this.open_now)
        {
            this.showTransAnim("full");
            yield return new WaitForSeconds(1);
        }
        else
        {
            yield return null;
            this.showTransAnim("opening");
        }

        // open_now is cleared, so later openings use the full cover. The game is saved only after
        // the transition step.
        this.open_now = false;
        this.save_game();
    }

    /// <summary>
    /// Shows the transition renderer, plays the named clip and hides the renderer again once the
    /// clip stops.
    /// </summary>
    public virtual void showTransAnim(string anim)
    {
        this.trans_effect_renderer.enabled = true;
        this.trans_effect.animation.Play(anim);
        this.StartCoroutine(this.invis_renderer(this.trans_effect.animation, this.trans_effect_renderer));
    }

    /// <summary>
    /// Checks the animation once per frame and disables the renderer when it is no longer playing.
    /// </summary>
    private IEnumerator invis_renderer(Animation ani, Renderer render)
    {
        while (ani.isPlaying)
        {
            yield return null;
        }
        render.enabled = false;
    }

    /// <summary>
    /// Runs every physics step while off the map and not in game over. It updates the
    /// remaining-score label and the progress bar and decides level completion or challenge loss.
    /// </summary>
    private void do_scores()
    {
        if (!this.game_over)
        {
            // The score is clamped to 0..2,100,000,000, which is at most 10 digits and fits the 12
            // slots in update_score_gfx.
            this.current_score = Mathf.Clamp(this.current_score, 0, 2100000000);
            TextMesh score_label = null;
            if (this.next_level_score)
            {
                score_label = this.next_level_score.GetComponent<TextMesh>();
            }
            if (gamefield.current_level != 49)
            {
                if (score_label)
                {
                    // Shows the points still needed, never below 0.
                    score_label.text = (string.Empty) + Mathf.Max(this.next_lvl_score - this.current_score, 0);
                }
                if (!this.map_js.IsChallengeLevel)
                {
                    // Example: next_level_scores[L]=1000, next_lvl_score=1500 and score=800 leave
                    // 700 to go, so the bar is |1000-700|/1000 = 0.3, capped at 1.
                    float progress = Mathf.Min(Mathf.Abs((float)this.next_level_scores[gamefield.current_level] - ((float)this.next_lvl_score - (float)this.current_score)) / this.next_level_scores[gamefield.current_level], 1);
                    Vector3 bar_scale = this.progress_bar.transform.localScale;
                    bar_scale.x = progress;
                    this.progress_bar.transform.localScale = bar_scale;
                    // The score must be strictly above the threshold. L < Length-1 lets
                    // NormalLevelCompleted read entry L+1. Requiring !on_map stops repeats,
                    // because LevelCompleted sets on_map.
                    if (this.current_score > this.next_lvl_score && gamefield.current_level < (this.next_level_scores.Length - 1) && this.current_combo == 0 && !(this.paused) && !(this.on_map) && !(this.weapon_active))
                    {
                        this.StartCoroutine(this.NormalLevelCompleted());
                    }
                }
                else
                {
                    Vector3 empty_scale = this.progress_bar.transform.localScale;
                    empty_scale.x = 0;
                    this.progress_bar.transform.localScale = empty_scale;

                    // The scan runs only when settled, which also means no cell is null. The break
                    // leaves only the row loop, and the result is the same either way.
                    if (!(this.gamefield_is_working) && this.all_stones_in_place)
                    {
                        this.all_empty = true;
                        for (var row = 0; row < this.field_y; row++)
                        {
                            for (var col = 0; col < this.field_x; col++)
                            {
                                if (this.gamefield_array[col, row].name != "empty" && !this.gamefield_array[col, row].deleted)
                                {
                                    this.all_empty = false;
                                    break;
                                }
                            }
                        }
                        if (this.all_empty)
                        {
                            // A cleared field counts as a win and records the moves still left in
                            // the rating.
                            currentData.rating.addChallengRoomMoves(this.challenge_room_moves_left);

                            metrics.LogCustomMetric("RatingAdd:Moves:" + this.challenge_room_moves_left);
                            metrics.LogLevelCounterMetric("ChallengeWin", gamefield.current_level);
                            this.StartCoroutine(this.ChallengeLevelCompleted());
                        }
                        else
                        {
                            // The field is not cleared and no moves remain, so this is a loss that
                            // goes to game over with the "coins" reason.
                            if (this.challenge_room_moves_left < 1)
                            {
                                currentData.rating.addChallengRoomDeath();
                                metrics.LogCustomMetric("RatingAdd:ChallengRoomDeath");
                                metrics.LogLevelCounterMetric("ChallengeDeath", gamefield.current_level);
                                this.StartCoroutine(this.gameover("coins", false));

                            }
                        }

                    }
                }

            }
            else
            {
                score_label.text = string.Empty;
            }
            // The digit display is redrawn on every step.
            this.update_score_gfx();
        }
    }

    /// <summary>
    /// Sweeps the field's coins and guarantees at least 3 coins. It then runs the shared
    /// completion, advances the level, sets the next relative threshold, raises max_level if needed
    /// and grants a 90-second bonus.
    /// </summary>
    private IEnumerator NormalLevelCompleted()
    {
        this.suck_all_coins_from_field();
        if (this.coins < 3)
        {
            print("you will die next round you better take these coins:");
            this.coins = 3;
        }
        this.LevelCompleted();
        gamefield.current_level++;

        // This index is in range because do_scores only starts this when the old level was below
        // Length-1.
        this.next_lvl_score = this.current_score + this.next_level_scores[gamefield.current_level];
        if (gamefield.current_level > gamefield.max_level)
        {
            gamefield.max_level = gamefield.current_level;

        }
        print("getting 90 secs bonus");
        // addto_time also keeps the clock frozen until the next field has settled.
        this.StartCoroutine(this.addto_time(90));
        bool DEMO = false;
        if (DEMO && gamefield.current_level >= 3)
        {
            metrics.LogCustomMetric("DemoCompleted");
            print("Demo is over. Please buy full game if you liked it");
            yield return new WaitForSeconds(2);
            this.trans_effect_renderer.enabled = true;
            this.trans_effect.animation.Play("full");
            yield return new WaitForSeconds(1);

            this.demo_screen.SetActiveRecursively(true);
        }
        else
        {
            this.LevelCompletedEnd();
        }
    }

    private void choose_store_for_platform()
    {
    }

    /// <summary>
    /// Runs the shared completion. On a first clear of this challenge with at most 5 weapons it
    /// opens the weapon-choice screen after a one-second full cover and switches the map flags to
    /// the booty room. Otherwise it goes straight to the map.
    /// </summary>
    private IEnumerator ChallengeLevelCompleted()
    {
        this.LevelCompleted();
        if (this.challenges_completed[gamefield.current_level] == 0 && this.count_weapons() <= 5)
        {
            this.trans_effect_renderer.enabled = true;
            this.trans_effect.animation.Play("full");
            yield return new WaitForSeconds(1);
            this.choose_weapon_js.open_weaponscreen();
            this.map_js.IsChallengeLevel = false;
            this.map_js.IsBootyRoom = true;
        }
        else
        {
            this.LevelCompletedEnd();
        }
        // The challenge is marked done only after the branch, so later wins skip the choice
        // screen.
        this.challenges_completed[gamefield.current_level] = 1;
    }

    /// <summary>
    /// Shared completion step. It plays a level-up effect with a random clip when the object
    /// exists, stops scoring, blocks new stone generation, resets the combo counters, closes any
    /// hint and clears the field.
    /// </summary>
    private void LevelCompleted()
    {
        if (this.level_up_object)
        {
            GameObject level_up_fx = MonoBehaviour.Instantiate(this.fx_level_up) as GameObject;
            this.level_up_object_renderer.enabled = true;
            // The int overload of Random.Range excludes the upper bound, so the index is always
            // 0..Length-1.
            this.level_up_object.animation.Play(this.level_up_ani_names[(int)Mathf.Floor(UnityEngine.Random.Range(0, this.level_up_ani_names.Length))]);
            this.StartCoroutine(this.invis_renderer(this.level_up_object.animation, this.level_up_object_renderer));
        }
        // Setting on_map here stops do_scores from starting a second completion on the next step.
        this.on_map = true;
        this.dont_generate = true;
        this.current_combo = 0;
        this.tile_victims_in_this_combo = 0;
        this.hint_js.close_hint(0);
        this.StartCoroutine(this.kill_all_blocks(false));
    }

    /// <summary>
    /// Compares the current level with the number on the current world's eighth level button,
    /// levels[7]. At or beyond it the world map opens, otherwise the level map opens, both after 3
    /// s. Example: button number 15 and current level 15 opens the world map.
    /// </summary>
    private void LevelCompletedEnd()
    {
        button_name last_level_button = this.map_js.worlds[this.map_js.worldNb].levels[7].level_gameObject.GetComponent<button_name>();
        int last_level_number = last_level_button.number;
        if (gamefield.current_level >= last_level_number)
        {
            this.StartCoroutine(this.open_the_world_map(3));

        }
        else
        {
            print("Opening map on lvl complete");
            this.StartCoroutine(this.open_the_map(3));
        }
    }

    /// <summary>
    /// Twelve digit slots, each an array of 10 glyph objects indexed by digit. score_number1 is the
    /// ones digit and score_number12 the leftmost. Each call hides all 120 glyphs and then enables
    /// one glyph per used slot.
    /// </summary>
    private void update_score_gfx()
    {
        string score_text = (string.Empty) + this.current_score;

        int i = 0;
        for (var place = 1; place < 13; place++)
        {
            if (place == 1)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number12[i].renderer.enabled = false;

                }
            }
            if (place == 2)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number11[i].renderer.enabled = false;
                }
            }
            if (place == 3)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number10[i].renderer.enabled = false;
                }
            }
            if (place == 4)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number9[i].renderer.enabled = false;
                }
            }
            if (place == 5)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number8[i].renderer.enabled = false;
                }
            }
            if (place == 6)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number7[i].renderer.enabled = false;
                }
            }
            if (place == 7)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number6[i].renderer.enabled = false;
                }
            }
            if (place == 8)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number5[i].renderer.enabled = false;
                }
            }
            if (place == 9)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number4[i].renderer.enabled = false;
                }
            }
            if (place == 10)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number3[i].renderer.enabled = false;
                }
            }
            if (place == 11)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number2[i].renderer.enabled = false;
                }
            }
            if (place == 12)
            {
                for (i = 0; i < 10; i++)
                {
                    this.score_number1[i].renderer.enabled = false;
                }
            }
            // Slot place shows the character at index len-13+place. Example: for score 4071 (len
            // 4), places 9 to 12 are shown; place 9 reads '4' into score_number4 and place 12
            // reads '1' into score_number1. Leading slots stay hidden, and a score of 0 shows one
            // glyph.
            if (place > Mathf.Abs(score_text.Length - 12))
            {
                if (place == 12)
                {
                    this.score_number1[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 11)
                {
                    this.score_number2[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 10)
                {
                    this.score_number3[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 9)
                {
                    this.score_number4[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 8)
                {
                    this.score_number5[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 7)
                {
                    this.score_number6[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 6)
                {
                    this.score_number7[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 5)
                {
                    this.score_number8[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 4)
                {
                    this.score_number9[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 3)
                {
                    this.score_number10[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 2)
                {
                    this.score_number11[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
                if (place == 1)
                {
                    this.score_number12[int.Parse(score_text.Substring(place - 13 + score_text.Length, 1))].renderer.enabled = true;
                }
            }

        }
    }

    /// <summary>
    /// Runs every physics step. It keeps the coin count in range, updates the bag texture and ends
    /// the game when coins run out.
    /// </summary>
    public virtual void do_coin_bag()
    {
        // Coins are clamped to 0..100, so coin_bag_tex needs 101 entries.
        this.coins = Mathf.Clamp(this.coins, 0, 100);
        // The texture is only swapped when the count differs from the previous step.
        if (this.coin_bag && this.temp_coins != this.coins)
        {
            this.coin_bag.renderer.material.mainTexture = this.coin_bag_tex[Mathf.Clamp(this.coins, 0, 100)];
        }
        // Game over comes once coins have stayed at 0 for more than 10 consecutive steps (the 11th
        // step) with no coin moving and the field idle and settled. Any other state resets the
        // counter.
        if (this.coins == 0 && this.coin_moving == 0 && !(this.gamefield_is_working) && this.all_stones_in_place)
        {
            this.coin_wait++;
            if (!(this.game_over) && this.coin_wait > 10)
            {
                metrics.LogLevelCounterMetric("LevelDeathCoins", gamefield.current_level);
                this.StartCoroutine(this.gameover("coins", false));

            }
        }
        else
        {
            this.coin_wait = 0;
        }
        // The low-coins effect fires only on a one-step drop from exactly 10 to 9. A drop from 10
        // to 8 skips it.
        if (this.coins == 9 && this.temp_coins == 10)
        {
            GameObject low_coins_fx = MonoBehaviour.Instantiate(this.fx_low_on_coins, this.coin_bag.transform.position, Quaternion.identity) as GameObject;
        }
        // temp_coins is updated last, so the checks above compare against the previous step's
        // value.
        this.temp_coins = this.coins;
    }

    /// <summary>
    /// Adds 0.5 to time_left each frame, so 90 takes 180 frames. A value that is not a multiple of
    /// 0.5 rounds up, so 50.3 adds 50.5. Zero or a negative value adds nothing, but the clock still
    /// stays frozen until the field settles.
    /// </summary>
    private IEnumerator addto_time(float time_add)
    {
        this.freeze_time = true;
        float num = time_add;
        while (num > 0)
        {
            // The freeze is set again every frame, so another overlapping call that finishes first
            // cannot unfreeze the clock while this one is still adding.
            this.freeze_time = true;
            this.time_left += 0.5f;
            yield return null;
            num -= 0.5f;
        }
        // The clock stays frozen until every stone is in place.
        while (!this.all_stones_in_place)
        {
            yield return null;
        }
        this.freeze_time = false;
    }
}
