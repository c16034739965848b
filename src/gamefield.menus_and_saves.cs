/*
 * Runs the game-over sequence, the telescope pause menu with its shutter and yes/no prompts, the
 * sound, music and animation toggles, saving and loading progress through PlayerPrefs, full and
 * partial resets, startup, and swapping or shifting stones on the board. The menu coroutines share
 * the menu_open, menu_opening and menu_closing flags, which keep the open and close animations
 * from overlapping. Prompts clear yes_pressed and no_pressed, show a shutter texture through
 * shutter_show, and then poll those flags every frame until one is set. save_game and
 * load_save_game must use the same PlayerPrefs keys, and the presence of "max level" is what marks
 * a save as existing. Start resets the challenges, loads or resets the game, and then sets the
 * first level threshold.
 */
using UnityEngine;
using System.Collections;

public partial class gamefield : MonoBehaviour
{
    /// <summary>
    /// Only the first call does anything, because game_over is set before the first yield. The
    /// coroutine waits for the board to settle, blasts every stone apart with physics, and then,
    /// for the "coins" and "time" types only, opens the menu and asks whether to try again. Any
    /// other type leaves the exploded board as it is.
    /// </summary>
    private IEnumerator gameover(string type, bool restart)
    {
        if (game_over)
        {
            yield break;
        }
        telescope_menu_button.SetActiveRecursively(false);
        activate_web_buttons(true);
        Debug.Log("gameover");
        if (sound_game_over != null && sound_active)
        {
            AudioSource.PlayClipAtPoint(sound_game_over, transform.position);
        }
        game_over = true;
        freeze_time = true;
        // Waits one frame at a time until stones have landed, the field is idle and the 0.5 s
        // CPU-move delay set by switch_stone or move_row_down has run out. Exploding stones that
        // are still moving would fight their own move_to animations.
        while (!all_stones_in_place || gamefield_is_working || Time.time < next_possible_cpumove)
        {
            yield return null;
        }
        int temp_x = 0;
        while (temp_x < field_x)
        {
            int temp_y = 0;
            while (temp_y < field_y)
            {
                gamefield_array[temp_x, temp_y].dont_move = true;
                if (gamefield_array[temp_x, temp_y].@object)
                {
                    gamefield_array[temp_x, temp_y].@object.AddComponent(typeof(Rigidbody));
                    // The explosion centre uses integer division, so an 8x8 field gives (4, 4, 5),
                    // which sits out along z from the middle of the board.
                    gamefield_array[temp_x, temp_y].@object.rigidbody.AddExplosionForce(5, new Vector3(field_x / 2, field_y / 2, 5), 0, 5, ForceMode.Impulse);
                }
                temp_y++;
            }
            temp_x++;
        }
        if (type == "coins" || type == "time")
        {
            yield return new WaitForSeconds(1);
            paused = true;
            yes_button.SetActiveRecursively(false);
            no_button.SetActiveRecursively(false);
            return_to_map_button.SetActiveRecursively(false);
            resume_button.SetActiveRecursively(false);
            quit_button.SetActiveRecursively(false);
            // The telescope opening animation plays only if the menu isn't already up, so an open
            // pause menu is not animated a second time.
            if (!menu_open)
            {
                telescope.animation.Play("menu_telescope_opening");
            }
            menu_open = true;
            telescope_renderer.enabled = true;
            telescope_2d.animation.Play("telescope_fade_out");
            while (telescope.animation.isPlaying)
            {
                yield return null;
            }
            shutter.SetActiveRecursively(true);
            // Captured before ResetGameNoneDestructive sets coins to 35. A "coins" death then
            // gives 15 coins, and a "time" death puts the old count back: dying on time with 22
            // coins resets to 35 and then restores 22.
            int coins_at_time_of_death = coins;
            // Challenge levels skip the per-run reset and the game-over shutter and go straight to
            // the try-again prompt.
            if (!map_js.IsChallengeLevel)
            {
                ResetGameNoneDestructive();
                if (type == "coins")
                {
                    shutter_tex.renderer.material.mainTexture = telescope_tex_go_coins;
                    coins = 15;
                }
                if (type == "time")
                {
                    shutter_tex.renderer.material.mainTexture = telescope_tex_go_time;
                    coins = coins_at_time_of_death;
                }
                shutter.animation.Play("shutter_comes_down");
                if (menu_shutter_down_sound != null && sound_active)
                {
                    AudioSource.PlayClipAtPoint(menu_shutter_down_sound, Vector3.zero);
                }
                yield return new WaitForSeconds(game_over_shutter_delay);
                // Raises the shutter again; the "tryagain" branch of shutter_show waits for that
                // animation before it swaps the texture and lowers the shutter with yes/no
                // visible.
                MenuClickStart();
            }
            no_pressed = false;
            yes_pressed = false;
            StartCoroutine(shutter_show("tryagain"));
            while (!no_pressed && !yes_pressed)
            {
                yield return null;
            }
            // "No" closes the menu and opens the map after 0.5 s, while "yes" closes the menu and
            // starts a new level. Both coroutines start in the same frame.
            if (no_pressed)
            {
                StartCoroutine(close_menu());
                StartCoroutine(open_the_map(0.5f));
            }
            if (yes_pressed)
            {
                StartCoroutine(close_menu());
                StartCoroutine(start_new_lvl());
            }
        }
    }
    
    /// <summary>
    /// Shows or hides the three web buttons together; menus turn them on while open and close_menu
    /// turns them off.
    /// </summary>
    private void activate_web_buttons(bool state)
    {
        web_ese_button.SetActiveRecursively(state);
        web_twitter_button.SetActiveRecursively(state);
        web_facebook_button.SetActiveRecursively(state);
    }
    
    /// <summary>
    /// Picks a shutter screen by string. "restart" and "quit" raise the shutter, wait, swap the
    /// texture and lower it with yes/no shown. "paused" hides yes/no and shows resume, quit and,
    /// off the map only, return-to-map. "tryagain" only waits for a shutter animation that is
    /// already playing. Any other string does nothing.
    /// </summary>
    private IEnumerator shutter_show(string type)
    {
        if (type == "restart")
        {
            MenuClickStart();
            // Waiting for the raise animation to finish means the texture swap happens while the
            // shutter is out of view.
            while (shutter.animation.isPlaying)
            {
                yield return null;
            }
            shutter_tex.renderer.material.mainTexture = telescope_tex_restart;
            MenuClickEnd();
        }
        if (type == "quit")
        {
            MenuClickStart();
            while (shutter.animation.isPlaying)
            {
                yield return null;
            }
            shutter_tex.renderer.material.mainTexture = telescope_tex_quit;
            MenuClickEnd();
        }
        if (type == "paused")
        {
            yes_button.SetActiveRecursively(false);
            no_button.SetActiveRecursively(false);
            shutter.animation.Play("shutter_goes_up");
            if (menu_shutter_up_sound != null && sound_active)
            {
                AudioSource.PlayClipAtPoint(menu_shutter_up_sound, Vector3.zero);
            }
            while (shutter.animation.isPlaying)
            {
                yield return null;
            }
            shutter_tex.renderer.material.mainTexture = telescope_tex_paused;
            if (!on_map)
            {
                return_to_map_button.SetActiveRecursively(true);
            }
            resume_button.SetActiveRecursively(true);
            quit_button.SetActiveRecursively(true);
            shutter.animation.Play("shutter_comes_down");
            if (menu_shutter_down_sound != null && sound_active)
            {
                AudioSource.PlayClipAtPoint(menu_shutter_down_sound, Vector3.zero);
            }
        }
        if (type == "tryagain")
        {
            while (shutter.animation.isPlaying)
            {
                yield return null;
            }
            shutter_tex.renderer.material.mainTexture = telescope_tex_tryagain;
            MenuClickEnd();
        }
    }
    
    /// <summary>
    /// First half of a shutter change: hides the pause-menu buttons and raises the shutter.
    /// MenuClickEnd is the second half and brings out the yes/no buttons.
    /// </summary>
    private void MenuClickStart()
    {
        return_to_map_button.SetActiveRecursively(false);
        resume_button.SetActiveRecursively(false);
        quit_button.SetActiveRecursively(false);
        shutter.animation.Play("shutter_goes_up");
        if (menu_shutter_up_sound != null && sound_active)
        {
            AudioSource.PlayClipAtPoint(menu_shutter_up_sound, Vector3.zero);
        }
    }
    
    /// <summary>
    /// Lowers the shutter and enables yes/no, so after this the prompt loops in the callers can be
    /// answered.
    /// </summary>
    private void MenuClickEnd()
    {
        shutter.animation.Play("shutter_comes_down");
        if (menu_shutter_down_sound != null && sound_active)
        {
            AudioSource.PlayClipAtPoint(menu_shutter_down_sound, Vector3.zero);
        }
        yes_button.SetActiveRecursively(true);
        no_button.SetActiveRecursively(true);
    }
    
    /// <summary>
    /// Refuses to run while a transition is in progress or the menu is already open. menu_opening
    /// stays true until the shutter starts down, so close_menu can't start halfway through the
    /// opening.
    /// </summary>
    private IEnumerator open_menu()
    {
        if (menu_opening || menu_closing)
        {
            yield break;
        }
        if (menu_open)
        {
            yield break;
        }
        menu_opening = true;
        deselect_weapon();
        StartCoroutine(close_msg_prompt());
        // A GameObject tests false when null or destroyed, so an open tutorial is skipped when the
        // menu opens.
        if (new_tutorial)
        {
            StartCoroutine(skip_tutorial());
        }
        paused = true;
        telescope_renderer.enabled = true;
        telescope_2d.animation.Play("telescope_fade_out");
        yes_button.SetActiveRecursively(false);
        no_button.SetActiveRecursively(false);
        telescope_menu_button.SetActiveRecursively(false);
        resume_button.SetActiveRecursively(true);
        quit_button.SetActiveRecursively(true);
        // Return-to-map is switched off here and on again below only off the map.
        return_to_map_button.SetActiveRecursively(false);
        activate_web_buttons(true);
        if (!on_map)
        {
            return_to_map_button.SetActiveRecursively(true);
        }
        // The guards above return whenever menu_open is true, so this condition always holds here
        // and the opening animation always plays.
        if (!menu_open)
        {
            telescope.animation.Play("menu_telescope_opening");
        }
        while (telescope.animation.isPlaying)
        {
            yield return null;
        }
        shutter.SetActiveRecursively(true);
        shutter_tex.renderer.material.mainTexture = telescope_tex_paused;
        shutter.animation.Play("shutter_comes_down");
        if (menu_shutter_down_sound != null && sound_active)
        {
            AudioSource.PlayClipAtPoint(menu_shutter_down_sound, Vector3.zero);
        }
        menu_opening = false;
        menu_open = true;
    }
    
    /// <summary>
    /// Does nothing if the menu is closed or mid-transition. Unpausing happens at once, while the
    /// buttons and shutter are only hidden after the telescope closing animation ends.
    /// </summary>
    private IEnumerator close_menu()
    {
        if (!menu_open)
        {
            yield break;
        }
        if (menu_opening || menu_closing)
        {
            yield break;
        }
        menu_closing = true;
        // (-1, -1) means no stone is selected; Start uses the same value.
        selected = Vector2.one * -1;
        telescope_2d.animation.Play("telescope_fade_in");
        telescope.animation.Play("menu_telescope_closing");
        shutter.animation.Play("shutter_goes_up");
        paused = false;
        while (telescope.animation.isPlaying)
        {
            yield return null;
        }
        return_to_map_button.SetActiveRecursively(false);
        resume_button.SetActiveRecursively(false);
        quit_button.SetActiveRecursively(false);
        yes_button.SetActiveRecursively(false);
        no_button.SetActiveRecursively(false);
        shutter.SetActiveRecursively(false);
        activate_web_buttons(false);
        telescope_menu_button.SetActiveRecursively(true);
        telescope_renderer.enabled = false;
        menu_closing = false;
        menu_open = false;
    }
    
    /// <summary>
    /// Opens the menu straight onto a restart prompt. "No" just closes it, while "yes" closes it
    /// and wipes the save through delete_save_game, which then runs ResetGame.
    /// </summary>
    public virtual IEnumerator open_reset()
    {
        if (menu_open)
        {
            yield break;
        }
        activate_web_buttons(true);
        telescope_renderer.enabled = true;
        telescope_2d.animation.Play("telescope_fade_out");
        // menu_open was checked above, so this is always true here.
        if (!menu_open)
        {
            telescope.animation.Play("menu_telescope_opening");
        }
        menu_open = true;
        shutter.SetActiveRecursively(true);
        shutter.animation.Play("shutter_comes_down");
        if (menu_shutter_down_sound != null && sound_active)
        {
            AudioSource.PlayClipAtPoint(menu_shutter_down_sound, Vector3.zero);
        }
        no_pressed = false;
        yes_pressed = false;
        StartCoroutine(shutter_show("restart"));
        while (!no_pressed && !yes_pressed)
        {
            yield return null;
        }
        if (no_pressed)
        {
            StartCoroutine(close_menu());
        }
        if (yes_pressed)
        {
            StartCoroutine(close_menu());
            all_stones_in_place = true;
            StartCoroutine(delete_save_game());
        }
    }
    
    /// <summary>
    /// The button renderer is shown while sound is off, so it is visible as a muted marker and
    /// hidden when sound is on.
    /// </summary>
    private void toggle_sound()
    {
        sound_active = !sound_active;
        if (sound_active)
        {
            sound_button.renderer.enabled = false;
        }
        else
        {
            sound_button.renderer.enabled = true;
        }
    }
    
    /// <summary>
    /// Same inverted display as toggle_sound, and the new state is passed on to the music object.
    /// </summary>
    private void toggle_music()
    {
        music_active = !music_active;
        if (music_active)
        {
            music_button.renderer.enabled = false;
        }
        else
        {
            music_button.renderer.enabled = true;
        }
        music.music_on_off(music_active);
    }
    
    /// <summary>
    /// The animation flag and the shader's "_speed" value are set in opposite senses: on gives 0
    /// with the button visible, off gives 340 with it hidden. Start calls this once, so the
    /// starting flag value is flipped at launch.
    /// </summary>
    private void toggle_animation()
    {
        animation_active = !animation_active;
        if (animation_active)
        {
            tile_mat.SetFloat("_speed", 0);
            animation_button.renderer.enabled = true;
            return;
        }
        tile_mat.SetFloat("_speed", 340);
        animation_button.renderer.enabled = false;
    }
    
    /// <summary>
    /// Ignored during game over or with the menu closed. On the map it only closes the menu; off it
    /// the map is opened after 1 s as the menu closes.
    /// </summary>
    private void menu_return_to_map()
    {
        if (game_over || !menu_open)
        {
            return;
        }
        if (!on_map)
        {
            StartCoroutine(open_the_map(1));
        }
        StartCoroutine(close_menu());
    }
    
    /// <summary>
    /// Asks for confirmation before quitting. Application.Quit has no effect in the editor, so
    /// after one frame the paused screen is shown again. The flags are cleared at the end so a
    /// later prompt doesn't see a stale answer.
    /// </summary>
    private IEnumerator menu_quit_game()
    {
        if (!menu_open)
        {
            yield break;
        }
        no_pressed = false;
        yes_pressed = false;
        StartCoroutine(shutter_show("quit"));
        while (!no_pressed && !yes_pressed)
        {
            yield return null;
        }
        if (no_pressed)
        {
            StartCoroutine(shutter_show("paused"));
        }
        if (yes_pressed)
        {
            Application.Quit();
            Debug.Log("App Quit");
            yield return null;
            StartCoroutine(shutter_show("paused"));
        }
        no_pressed = false;
        yes_pressed = false;
    }
    
    private void menu_resume()
    {
        if (!menu_open)
        {
            return;
        }
        StartCoroutine(close_menu());
    }
    
    /// <summary>
    /// Writes progress under fixed string keys that load_save_game must read back exactly. The
    /// freeze_coin slot (index 4) stores its level but not current_points, while the multi slot
    /// (index 5) stores both. Challenge flags 0 to 17 are written one key each.
    /// </summary>
    public virtual void save_game()
    {
        PlayerPrefs.SetInt("max level", max_level);
        PlayerPrefs.SetInt("last score", current_score);
        // "highscore" keeps the best of the current and the stored score.
        PlayerPrefs.SetInt("highscore", Mathf.Max(current_score, PlayerPrefs.GetInt("highscore")));
        // Weapon slots 0 to 5 are saved under the names slice, meteor, swap, supernova,
        // freeze_coin and multi; the index order must match load_save_game.
        PlayerPrefs.SetInt("got slice", weapon_array[0].unlocked);
        PlayerPrefs.SetInt("got slice ready", weapon_array[0].is_ready);
        // The int cast drops any fractional part of the points.
        PlayerPrefs.SetInt("got slice current points", (int)(weapon_array[0].current_points));
        PlayerPrefs.SetInt("got meteor", weapon_array[1].unlocked);
        PlayerPrefs.SetInt("got meteor ready", weapon_array[1].is_ready);
        PlayerPrefs.SetInt("got meteor current points", (int)(weapon_array[1].current_points));
        PlayerPrefs.SetInt("got swap", weapon_array[2].unlocked);
        PlayerPrefs.SetInt("got swap ready", weapon_array[2].is_ready);
        PlayerPrefs.SetInt("got swap current points", (int)(weapon_array[2].current_points));
        PlayerPrefs.SetInt("got supernova", weapon_array[3].unlocked);
        PlayerPrefs.SetInt("got supernova ready", weapon_array[3].is_ready);
        PlayerPrefs.SetInt("got supernova current points", (int)(weapon_array[3].current_points));
        PlayerPrefs.SetInt("got freeze_coin", weapon_array[4].unlocked);
        PlayerPrefs.SetInt("got freeze_coin value", weapon_array[4].level);
        PlayerPrefs.SetInt("got freeze_coin ready", weapon_array[4].is_ready);
        PlayerPrefs.SetInt("got multi", weapon_array[5].unlocked);
        PlayerPrefs.SetInt("got multi ready", weapon_array[5].is_ready);
        PlayerPrefs.SetInt("got multi current points", (int)(weapon_array[5].current_points));
        PlayerPrefs.SetInt("got multi value", weapon_array[5].level);
        PlayerPrefs.SetInt("coins", coins);
        PlayerPrefs.SetInt("ch0", challenges_completed[0]);
        PlayerPrefs.SetInt("ch1", challenges_completed[1]);
        PlayerPrefs.SetInt("ch2", challenges_completed[2]);
        PlayerPrefs.SetInt("ch3", challenges_completed[3]);
        PlayerPrefs.SetInt("ch4", challenges_completed[4]);
        PlayerPrefs.SetInt("ch5", challenges_completed[5]);
        PlayerPrefs.SetInt("ch6", challenges_completed[6]);
        PlayerPrefs.SetInt("ch7", challenges_completed[7]);
        PlayerPrefs.SetInt("ch8", challenges_completed[8]);
        PlayerPrefs.SetInt("ch9", challenges_completed[9]);
        PlayerPrefs.SetInt("ch10", challenges_completed[10]);
        PlayerPrefs.SetInt("ch11", challenges_completed[11]);
        PlayerPrefs.SetInt("ch12", challenges_completed[12]);
        PlayerPrefs.SetInt("ch13", challenges_completed[13]);
        PlayerPrefs.SetInt("ch14", challenges_completed[14]);
        PlayerPrefs.SetInt("ch15", challenges_completed[15]);
        PlayerPrefs.SetInt("ch16", challenges_completed[16]);
        PlayerPrefs.SetInt("ch17", challenges_completed[17]);
        PlayerPrefs.SetInt("i_got_a_new_weapon", hint_system.i_got_a_new_weapon);
        PlayerPrefs.SetInt("i_have_been_to_the_shop_at_least_once", map_js.i_have_been_to_the_shop_at_least_once);
        Debug.Log("saved game");
    }
    
    /// <summary>
    /// A save is treated as present only if "max level" exists, and save_game always writes that
    /// key. The other keys are read with GetInt, which returns 0 for missing keys. "highscore" is
    /// not read back here.
    /// </summary>
    public virtual void load_save_game()
    {
        if (PlayerPrefs.HasKey("max level"))
        {
            max_level = PlayerPrefs.GetInt("max level");
            coins = PlayerPrefs.GetInt("coins");
            current_score = PlayerPrefs.GetInt("last score");
            weapon_array[0].unlocked = PlayerPrefs.GetInt("got slice");
            weapon_array[0].is_ready = PlayerPrefs.GetInt("got slice ready");
            weapon_array[0].current_points = PlayerPrefs.GetInt("got slice current points");
            weapon_array[1].unlocked = PlayerPrefs.GetInt("got meteor");
            weapon_array[1].is_ready = PlayerPrefs.GetInt("got meteor ready");
            weapon_array[1].current_points = PlayerPrefs.GetInt("got meteor current points");
            weapon_array[2].unlocked = PlayerPrefs.GetInt("got swap");
            weapon_array[2].is_ready = PlayerPrefs.GetInt("got swap ready");
            weapon_array[2].current_points = PlayerPrefs.GetInt("got swap current points");
            weapon_array[3].unlocked = PlayerPrefs.GetInt("got supernova");
            weapon_array[3].is_ready = PlayerPrefs.GetInt("got supernova ready");
            weapon_array[3].current_points = PlayerPrefs.GetInt("got supernova current points");
            weapon_array[4].unlocked = PlayerPrefs.GetInt("got freeze_coin");
            weapon_array[4].level = PlayerPrefs.GetInt("got freeze_coin value");
            weapon_array[4].is_ready = PlayerPrefs.GetInt("got freeze_coin ready");
            weapon_array[5].unlocked = PlayerPrefs.GetInt("got multi");
            weapon_array[5].is_ready = PlayerPrefs.GetInt("got multi ready");
            weapon_array[5].current_points = PlayerPrefs.GetInt("got multi current points");
            weapon_array[5].level = PlayerPrefs.GetInt("got multi value");
            challenges_completed[0] = PlayerPrefs.GetInt("ch0");
            challenges_completed[1] = PlayerPrefs.GetInt("ch1");
            challenges_completed[2] = PlayerPrefs.GetInt("ch2");
            challenges_completed[3] = PlayerPrefs.GetInt("ch3");
            challenges_completed[4] = PlayerPrefs.GetInt("ch4");
            challenges_completed[5] = PlayerPrefs.GetInt("ch5");
            challenges_completed[6] = PlayerPrefs.GetInt("ch6");
            challenges_completed[7] = PlayerPrefs.GetInt("ch7");
            challenges_completed[8] = PlayerPrefs.GetInt("ch8");
            challenges_completed[9] = PlayerPrefs.GetInt("ch9");
            challenges_completed[10] = PlayerPrefs.GetInt("ch10");
            challenges_completed[11] = PlayerPrefs.GetInt("ch11");
            challenges_completed[12] = PlayerPrefs.GetInt("ch12");
            challenges_completed[13] = PlayerPrefs.GetInt("ch13");
            challenges_completed[14] = PlayerPrefs.GetInt("ch14");
            challenges_completed[15] = PlayerPrefs.GetInt("ch15");
            challenges_completed[16] = PlayerPrefs.GetInt("ch16");
            challenges_completed[17] = PlayerPrefs.GetInt("ch17");
            hint_system.i_got_a_new_weapon = PlayerPrefs.GetInt("i_got_a_new_weapon");
            map_js.i_have_been_to_the_shop_at_least_once = PlayerPrefs.GetInt("i_have_been_to_the_shop_at_least_once");
            // After loading, a fresh 8x8 field is built and the game is paused behind the map,
            // which opens at once.
            generate_gamefield(8, 8, true, -1);
            paused = true;
            StartCoroutine(open_the_map(0));
            return;
        }
        Debug.Log("No Savegame Found");
        // With no save, the full reset runs, which also starts the tutorial.
        StartCoroutine(ResetGame());
    }
    
    /// <summary>
    /// Waits 0.75 s so the "close" animation can play before the tutorial object is destroyed, then
    /// records the skip and updates the pause state.
    /// </summary>
    private IEnumerator skip_tutorial()
    {
        new_tutorial.animation.Play("close");
        yield return new WaitForSeconds(0.75f);
        Destroy(new_tutorial);
        metrics.LogCustomMetric("SkippedTutorial", "Tutorial");
        close_tutorial();
    }
    
    /// <summary>
    /// Only "tutorial_close" is handled; any other message is ignored.
    /// </summary>
    public virtual void message_inbox(string input)
    {
        if (input == "tutorial_close")
        {
            close_tutorial();
        }
    }
    
    private void close_tutorial()
    {
        // An open or opening pause menu keeps the game paused.
        paused = menu_open || menu_opening;
    }
    
    /// <summary>
    /// kill_all_blocks runs up to its first yield inside StartCoroutine, so on an idle field the
    /// destroy mask is already filled before this loop waits on gamefield_is_working. Then per-run
    /// values, weapons, challenges and level are reset, a new field is generated and a new tutorial
    /// is created.
    /// </summary>
    public virtual IEnumerator ResetGame()
    {
        StartCoroutine(kill_all_blocks(true));
        while (gamefield_is_working)
        {
            yield return null;
        }
        ResetGameNoneDestructive();
        resetWeapons();
        resetChallenges();
        paused = true;
        max_level = 0;
        current_level = 0;
        // current_score was just set to 0 by ResetGameNoneDestructive, so this equals
        // next_level_scores[0].
        next_lvl_score = current_score + next_level_scores[current_level];
        change_background(current_level);
        map_js.setup_after_reset();
        open_now = false;
        trans_effect_renderer.enabled = true;
        trans_effect.animation.Play("opening");
        StartCoroutine(invis_renderer(trans_effect.animation, trans_effect_renderer));
        generate_gamefield(8, 8, true, -1);
        // This instance is what open_menu tests and skip_tutorial closes and destroys.
        new_tutorial = (GameObject)Instantiate(tutorial);
        metrics.LogPlay();
        metrics.LogCustomMetric("StartedTutorial", "Tutorial");
    }
    
    /// <summary>
    /// DeleteAll removes every PlayerPrefs key, highscore included, so the next load_save_game
    /// finds no "max level". ResetGame runs after a 1 s wait.
    /// </summary>
    public virtual IEnumerator delete_save_game()
    {
        PlayerPrefs.DeleteAll();
        yield return new WaitForSeconds(1);
        Debug.Log("savegame deleted");
        StartCoroutine(ResetGame());
    }
    
    /// <summary>
    /// Resets only per-run values (score, 35 coins, 150 time, timers and flags). Weapons,
    /// challenges and max_level are kept, which is why gameover can use this for a retry.
    /// </summary>
    public virtual void ResetGameNoneDestructive()
    {
        freeze_time = false;
        current_score = 0;
        freeze_coin_time = 0;
        coins = 35;
        time_left = 150;
        start_time = Time.time;
        on_map = false;
        game_over = false;
        quick_kill = false;
    }
    
    /// <summary>
    /// Clears one flag per challenge room, so challenges_completed must have at least
    /// challenge_rooms.Length entries.
    /// </summary>
    private void resetChallenges()
    {
        int start = 0;
        int stop = challenge_rooms.Length;
        for (int i = start; i < stop; i++)
        {
            challenges_completed[i] = 0;
        }
    }
    
    /// <summary>
    /// Locks every weapon and resets the freeze_coin level to 0 and the multi level to 1. is_ready
    /// and current_points are left as they are.
    /// </summary>
    private void resetWeapons()
    {
        weapon_array[0].unlocked = 0;
        weapon_array[1].unlocked = 0;
        weapon_array[2].unlocked = 0;
        weapon_array[3].unlocked = 0;
        weapon_array[4].unlocked = 0;
        weapon_array[4].level = 0;
        weapon_array[5].unlocked = 0;
        weapon_array[5].level = 1;
        hint_system.i_got_a_new_weapon = 0;
        hint_js.safely_remove_new_weapon_highlight_fx();
    }
    
    /// <summary>
    /// Sets the static instance in Awake, which Unity runs before any Start, so other components'
    /// Start methods can reach it.
    /// </summary>
    public virtual void Awake()
    {
        instance = this;
        metrics.Initialise();
    }
    
    /// <summary>
    /// Order matters here. Challenges are cleared before loading, so a missing save leaves them at
    /// 0. next_lvl_score is then set to next_level_scores[0] after load_save_game returns, whatever
    /// score was loaded.
    /// </summary>
    public virtual void Start()
    {
        map_js = manager.instance.map_js;
        shop_js = manager.instance.shop_js;
        message_prompt.SetActiveRecursively(false);
        challenge_text.gameObject.active = false;
        open_now = true;
        Application.targetFrameRate = 60;
        Application.runInBackground = true;
        resetChallenges();
        load_save_game();
        next_lvl_score = next_level_scores[0];
        selected = Vector2.one * -1;
        gamefield_is_working = false;
        toggle_animation();
        return;
    }
    
    /// <summary>
    /// In a challenge level with no moves left the swap is ignored. Otherwise the CPU-move delay is
    /// pushed 0.5 s ahead, even when a cell is swapped with itself.
    /// </summary>
    public virtual void switch_stone(Vector2 switcher, Vector2 with)
    {
        if (map_js.IsChallengeLevel && challenge_room_moves_left < 1)
        {
            return;
        }
        next_possible_cpumove = Time.time + 0.5f;
        if (switcher == with)
        {
            return;
        }
        if (sound_tile_swap != null && sound_active)
        {
            AudioSource.PlayClipAtPoint(sound_tile_swap, transform.position);
        }
        game_stone switcher_stone = null;
        game_stone with_stone = null;
        switcher_stone = gamefield_array[(int)switcher.x, (int)switcher.y];
        with_stone = gamefield_array[(int)with.x, (int)with.y];
        Vector3 switcher_stone_position = switcher_stone.@object.transform.position;
        // The two stones are put at different depths (-0.5 and -1) so they never share a z while
        // they slide past each other.
        switcher_stone_position.z = -0.5f;
        switcher_stone.@object.transform.position = switcher_stone_position;
        Vector3 with_stone_position = with_stone.@object.transform.position;
        with_stone_position.z = -1;
        with_stone.@object.transform.position = with_stone_position;
        // The array entries are swapped first, and each stone is then sent to its new cell, so
        // move_to gets the coordinates it will finally hold.
        gamefield_array[(int)switcher.x, (int)switcher.y] = with_stone;
        gamefield_array[(int)with.x, (int)with.y] = switcher_stone;
        gamefield_array[(int)with.x, (int)with.y].move_to((int)with.x, (int)with.y);
        gamefield_array[(int)switcher.x, (int)switcher.y].move_to((int)switcher.x, (int)switcher.y);
        hint_js.check_for_short_moves(switcher, with);
        if (!map_js.IsChallengeLevel)
        {
            // Outside challenge levels a swap costs one coin only when the two stones' names
            // differ; in challenge levels it uses one move instead. check_match then runs with
            // land_position set to the target cell.
            if (gamefield_array[(int)switcher.x, (int)switcher.y].name != gamefield_array[(int)with.x, (int)with.y].name)
            {
                coins--;
            }
        }
        else
        {
            challenge_room_moves_left--;
        }
        land_position = with;
        StartCoroutine(check_match());
    }
    
    /// <summary>
    /// Shifts column x down from row y: each row below the top takes the stone from row i + by,
    /// clamped to the top row, and the top row gets a new empty stone. For field_y 8, y 5, by 2:
    /// row 5 gets row 7, row 6 gets row 7, row 7 gets a new stone.
    /// </summary>
    public virtual int move_row_down(int x, int y, int by)
    {
        next_possible_cpumove = Time.time + 0.5f;
        int i = 0;
        int what_to_say = 0;
        for (i = y; i < field_y; i++)
        {
            if (i < field_y - 1)
            {
                gamefield_array[x, i] = gamefield_array[x, Mathf.Min(field_y - 1, i + by)];
            }
            if (i == field_y - 1)
            {
                gamefield_array[x, i] = new game_stone();
                // The top row is reached once whenever y < field_y, so the return value is -1 in
                // that case and 0 otherwise.
                what_to_say--;
            }
            // Only cells not marked deleted are animated to their new row.
            if (!gamefield_array[x, i].deleted)
            {
                gamefield_array[x, i].move_to(x, i);
            }
        }
        return what_to_say;
    }
    
    /// <summary>
    /// Waits until the field is idle, marks every cell in gamefield_destroy_mask, and records
    /// whether the kill should be quick.
    /// </summary>
    public virtual IEnumerator kill_all_blocks(bool quick)
    {
        while (gamefield_is_working)
        {
            yield return null;
        }
        for (int temp_x = 0; temp_x < field_x; temp_x++)
        {
            for (int temp_y = 0; temp_y < field_y; temp_y++)
            {
                gamefield_destroy_mask[temp_x, temp_y] = true;
            }
        }
        quick_kill = quick;
    }
}
