/*
 * Runs the level countdown clock and the weapon bar for the game field. do_clock pushes the time
 * budget forward while time is stopped; then, at most once a second, it counts down freeze time,
 * works out minutes and seconds left, turns the clock hands, fills the digital readout, swaps to
 * the red clock near the end and starts game over when time runs out. do_weapons marks weapons
 * ready, starts hints, scales charge shadows, shows ready markers and then refreshes the freeze
 * and multiplier graphics. Clicking slots 0–3 only selects a targeted weapon, while slots 4 and 5
 * fire at once. The targeted coroutines set weapon_active, which blocks clicks, mark tiles for
 * destruction and end in weapon_fired, which clears the flag and starts move_and_check.
 */
using System;
using System.Collections;


public partial class gamefield : UnityEngine.MonoBehaviour
{
	private void do_clock()
	{
		// Adding deltaTime to time_left every frame that one of these holds cancels the elapsed
		// time, so the remaining time, time_left - (Time.time - start_time), stays constant. The
		// clock therefore stands still while frozen, paused, on the map, during freeze-coin time,
		// in challenge levels and in level 49.
		if ((((this.freeze_time || this.paused) 
			|| 0 < this.freeze_coin_time) 
			|| this.on_map) 
			|| this.map_js.IsChallengeLevel
			|| current_level == 49)
		{
			this.time_left += UnityEngine.Time.deltaTime;
		}
		
		// The block runs when at least one second has passed since temp_time, or on every frame
		// while freeze_time is set.
		if (!((UnityEngine.Time.time < (this.temp_time + 1)) && (!this.freeze_time)))
		{
			this.temp_time = UnityEngine.Time.time;
			// The freeze graphic is only started when it is not already shown and its zoom animation
			// is not playing, so the once-a-second pass does not restart it or spawn a second freeze
			// effect.
			if ((((0 < this.freeze_coin_time) && (!this.freezer_graphic.animation.IsPlaying("zoom_in"))) && (!map_js.IsChallengeLevel)) && !this.freezer_graphic.active)
			{
				this.freezer_graphic.active = true;
				this.freezer_graphic.animation.Play("zoom_in", UnityEngine.PlayMode.StopAll);
				UnityEngine.Object.Instantiate(this.clock_freeze_effect, this.freezer_graphic.transform.position, UnityEngine.Quaternion.identity);
			}
			
			// The melt effect spawns only on the pass where the overlay is still active, so it
			// appears once per freeze period.
			if (((0 >= this.freeze_coin_time) && this.freezer_graphic.active))
			{
				this.freezer_graphic.active = false;
				UnityEngine.Object.Instantiate(this.clock_melt_effect, this.freezer_graphic.transform.position, UnityEngine.Quaternion.identity);
			}
			
			if (((0 >= this.freeze_coin_time) && (!this.freezer_graphic.animation.isPlaying)))
			{
				this.freezer_graphic.active = false;
			}
			
			// freeze_coin_time counts whole seconds down by one per pass; while it is above zero
			// the first check in this method also holds the level time still.
			if ((((0 < this.freeze_coin_time) && (!this.paused)) && ((!this.freeze_time) && (!this.on_map))))
			{
				this.freeze_coin_time = (this.freeze_coin_time - 1);
			}
			
			// The elapsed-minus-bonus value is negative while time remains; rounded to whole seconds,
			// its ceiling in minutes, negated, yields whole minutes left; e.g. 30 s into a 150 s budget
			// gives ceil(-120/60) = -2, times -1 = 2.
			this.minutes_left = global::System.Convert.ToInt32(((UnityEngine.Mathf.Ceil(UnityEngine.Mathf.Round((UnityEngine.Time.time - this.start_time) - this.time_left) / 60)) * (- 1)));
			this.minutes_left = global::System.Convert.ToInt32(((UnityEngine.Mathf.Ceil(UnityEngine.Mathf.Round((UnityEngine.Time.time - this.start_time) - this.time_left) / 60)) * (- 1)));
			// Remainder of the same rounded value, made positive; e.g. -125 % 60 = -5,
			// giving 5 seconds.
			this.seconds_left = global::System.Convert.ToInt32(UnityEngine.Mathf.Abs(UnityEngine.Mathf.Round((UnityEngine.Time.time - this.start_time) - this.time_left) % 60));
			UnityEngine.TextMesh textmesh = null;
			// Hands and readout are updated only while the rounded remaining time is zero or more,
			// or during freeze_time, so past zero they stay where they last were.
			if (((0 <= UnityEngine.Mathf.Round(this.time_left - (UnityEngine.Time.time - this.start_time))) || this.freeze_time))
			{
				if (this.clock_seconds)
				{
					UnityEngine.Vector3 temp_vec = this.clock_seconds.transform.eulerAngles;
					// The angle comes from the elapsed-minus-bonus value; e.g. with 150 s left,
					// (-150/60 + 1) * -360 = 540, which is half a turn. The minute hand gets
					// -150/3600 * -360 = 15 degrees.
					temp_vec.z = ((((UnityEngine.Time.time - this.start_time) - this.time_left) / 60 + 1) * (- 360));
					this.clock_seconds.transform.eulerAngles = temp_vec;
				}
				
				if (this.clock_minutes)
				{
					UnityEngine.Vector3 temp_vec1 = this.clock_minutes.transform.eulerAngles;
					temp_vec1.z = (((UnityEngine.Time.time - this.start_time) - this.time_left) / 3600 * (- 360));
					this.clock_minutes.transform.eulerAngles = temp_vec1;
				}
				
				if (this.clock_seconds_red)
				{
					UnityEngine.Vector3 temp_vec2 = this.clock_seconds_red.transform.eulerAngles;
					temp_vec2.z = ((((UnityEngine.Time.time - this.start_time) - this.time_left) / 60 + 1) * (- 360));
					this.clock_seconds_red.transform.eulerAngles = temp_vec2;
				}
				
				if (this.clock_minutes_red)
				{
					UnityEngine.Vector3 temp_vec3 = this.clock_minutes_red.transform.eulerAngles;
					temp_vec3.z = (((UnityEngine.Time.time - this.start_time) - this.time_left) / 3600 * (- 360));
					this.clock_minutes_red.transform.eulerAngles = temp_vec3;
				}
				
				if (this.clock_digital)
				{
					textmesh =  (UnityEngine.TextMesh)this.clock_digital.GetComponent(typeof(UnityEngine.TextMesh));
					// Clamping keeps a negative minute count out of the text once the rounded time
					// passes zero.
					this.minutes_left = UnityEngine.Mathf.Max(0, this.minutes_left);
					if ((this.minutes_left < 10))
					{
						textmesh.text = String.Concat("0", this.minutes_left);
					}
					else
					{
						textmesh.text = String.Concat(String.Empty, this.minutes_left);
					}
					
					// One space plus "0" or two spaces keeps the seconds field the same width;
					// e.g. 2 min 5 s gives "02 05" and 12 min 30 s gives "12  30".
					if ((this.seconds_left < 10))
					{
						textmesh.text = String.Concat(textmesh.text, " 0", this.seconds_left);
					}
					else
					{
						textmesh.text = String.Concat(textmesh.text, "  ", this.seconds_left);
					}
					
				}
				
			}
			
			// Challenge levels and level 49 go to the else branch, which hides the clock and never
			// starts a time-out game over.
			if ((!this.map_js.IsChallengeLevel) && current_level != 49)
			{
				if (textmesh)
				{
					textmesh.GetComponent<UnityEngine.Renderer>().enabled = true;
				}
				
				if (((this.time_left - (UnityEngine.Time.time - this.start_time)) < this.red_seconds_left))
				{
					// The swap runs only while the red clock is inactive, so the running-out
					// effect spawns once on each change to red.
					if ((!this.clock_object_red.active))
					{
						if (this.clock_object_red)
						{
							this.clock_object_red.active = true;
						}
						
						if (this.clock_object)
						{
							this.clock_object.active = false;
						}
						
						if (this.clock_seconds_red)
						{
							this.clock_seconds_red.active = true;
						}
						
						if (this.clock_seconds)
						{
							this.clock_seconds.active = false;
						}
						
						if (this.clock_minutes_red)
						{
							this.clock_minutes_red.active = true;
						}
						
						if (this.clock_minutes)
						{
							this.clock_minutes.active = false;
						}
						
						UnityEngine.Object.Instantiate(this.fx_running_out_of_time, this.clock_object_red.transform.position, UnityEngine.Quaternion.identity);
					}
					
				}
				else
				{
					// Each pass with time at or above red_seconds_left puts the normal clock
					// objects back.
					if (this.clock_object_red)
					{
						this.clock_object_red.active = false;
					}
					
					if (this.clock_object)
					{
						this.clock_object.active = true;
					}
					
					if (this.clock_seconds_red)
					{
						this.clock_seconds_red.active = false;
					}
					
					if (this.clock_seconds)
					{
						this.clock_seconds.active = true;
					}
					
					if (this.clock_minutes_red)
					{
						this.clock_minutes_red.active = false;
					}
					
					if (this.clock_minutes)
					{
						this.clock_minutes.active = true;
					}
					
				}
				
				// A time-out also needs no combo running, all stones settled, no freeze_time and
				// no game over yet. If a combo or falling stones are still active, the loss waits
				// for a later pass where every condition holds.
				if ((((0 >= (this.time_left - (UnityEngine.Time.time - this.start_time))) && (0 == this.current_combo)) 
					&& (this.all_stones_in_place && (!this.freeze_time)) 
					&& (!this.game_over))) 
				{
					metrics.LogLevelCounterMetric("LevelDeathTime", current_level);
					this.StartCoroutine(this.gameover("time", false));
				}
				
			}
			else
			{
				// Outside timed levels every clock part is hidden, including the freeze overlay.
				if (textmesh)
				{
					textmesh.GetComponent<UnityEngine.Renderer>().enabled = false;
				}
				
				this.clock_seconds_red.active = false;
				this.clock_minutes_red.active = false;
				this.clock_minutes.active = false;
				this.clock_seconds.active = false;
				this.clock_object.active = false;
				this.clock_object_red.active = false;
				this.freezer_graphic.active = false;
			}
			
		}
		
		
	}

	/// <summary>
	/// weapon_array, shadows and readys are indexed in parallel, so shadows and readys need at
	/// least as many entries as weapon_array.
	/// </summary>
	private void do_weapons()
	{
		for (int i = 0; i < this.weapon_array.Length; i++)
		{
			// A locked slot (unlocked == 0), or any slot in a challenge level, has its icon, ready
			// marker and shadow hidden.
			if (this.weapon_array[i].unlocked != 0 && !this.map_js.IsChallengeLevel)
			{
				// A weapon becomes ready only on the pass where its points reach ready_points
				// while is_ready is not yet 1 and the helper for that slot is enabled. Setting
				// is_ready logs the metric once per change.
				if ((((this.weapon_array[i].current_points >= this.weapon_array[i].ready_points) && (1 != this.weapon_array[i].is_ready)) 
					&& scores.is_weapon_helper_enabled(i)))
				{
					metrics.LogLevelMetric("LevelWeaponReady", (global::System.Int32) current_level, (global::System.Int32) i);
					this.weapon_array[i].is_ready = 1;
					// Without a recorded "level_enter # N" event for this level, slot 0 shows the
					// "words" hint unless words_hinted is 1 and slot 1 shows "words2" unless it is
					// 2. A value of 2 is then reset to 0.
					if (!hint_js.got_event(("level_enter # " + current_level)))
					{
						if (((i == 0) && (1 != hint_js.words_hinted)))
						{
							hint_js.sprite_active = false;
							hint_js.activate_new_hint("words");
						}
						
						if (((i == 1) && (2 != hint_js.words_hinted)))
						{
							hint_js.sprite_active = false;
							hint_js.activate_new_hint("words2");
						}
						
						if ((2 == hint_js.words_hinted))
						{
							hint_js.words_hinted = 0;
						}
						
					}
					else
					{
						// Story levels are read from story_level_ids entries 1 to 3. Because slot
						// i was just set to ready, all four is_ready checks can pass only when i
						// is 4 or 5.
						for (int j = 1; j <= 3; j++)
						{
							if (((((current_level == map_screen.story_level_ids[j]) 
								&& hint_js.enable_weapon_hints) 
								&& (this.weapon_array[0].is_ready == 0)) 
								&& (this.weapon_array[1].is_ready == 0) 
								&& (this.weapon_array[2].is_ready == 0) 
								&& (this.weapon_array[3].is_ready == 0)) 
								&& (0 == hint_js.words_hinted)) 
							{
								hint_js.sprite_active = false;
								hint_js.activate_new_hint("words");
							}
							
						}
						
					}
					
				}
				
				// Capping the charge at ready_points keeps the shadow scale from going below zero.
				this.weapon_array[i].current_points = UnityEngine.Mathf.Min(
				    this.weapon_array[i].current_points,
				    this.weapon_array[i].ready_points);
				// The slot 5 icon is left alone here; update_gfx_multi picks its graphic.
				if (i != 5)
				{
					this.weapon_array[i].@object.active = true;
				}
				
				this.shadows[i].active = true;
				if ((0 <= this.weapon_array[i].current_points))
				{
					// The shadow height is one minus the charged part: 0 points gives 1, a full
					// charge gives 0.
					float temp_float = 1 - (this.weapon_array[i].current_points / this.weapon_array[i].ready_points);
					UnityEngine.Vector3 temp_vec = this.shadows[i].transform.localScale;
					temp_vec.y = temp_float;
					this.shadows[i].transform.localScale = temp_vec;
				}
				
				// The ready marker follows is_ready; values other than 0 and 1 leave it as it was.
				if ((1 == this.weapon_array[i].is_ready) && !this.readys[i].active)
				{
					this.readys[i].active = true;
				}
				
				if (0 == this.weapon_array[i].is_ready)
				{
					this.readys[i].active = false;
				}
			}
			else
			{
				this.weapon_array[i].@object.active = false;
				this.readys[i].active = false;
				this.shadows[i].active = false;
			}
			
		}

		// These run after the loop and overwrite what the loop set for readys[4] and shadows[4].
		this.update_gfx_freeze();
		this.update_gfx_multi();
	}

	/// <summary>
	/// Hides every entry in the graphic array of slot id.
	/// </summary>
	private void disable_all_weapon_gfx (int id)
	{
		for (int i = 0; i < this.weapon_array[id].graphic.Length; i++)
		{
			this.weapon_array[id].graphic[i].active = false;
		}

	}

	/// <summary>
	/// Level 0 shows graphic[0] without hiding the rest; level n shows graphic[n-1] and hides the
	/// others, e.g. level 3 shows graphic[2].
	/// </summary>
	private void update_gfx_multi()
	{
		if (this.weapon_array[5].unlocked == 0 || this.map_js.IsChallengeLevel)
		{
			this.disable_all_weapon_gfx(5);
		}
		else
		{
			if (this.weapon_array[5].level == 0)
			{
				this.weapon_array[5].graphic[0].active = true;
			}
			else
			{
				for (int i = 0; i < this.weapon_array[5].graphic.Length; i++)
				{
					if ((this.weapon_array[5].level - 1) == i)
					{
						this.weapon_array[5].graphic[i].active = true;
					}
					else
					{
						this.weapon_array[5].graphic[i].active = false;
					}

				}
			}

			// The clamp to 0–9 runs after the graphic is chosen, so a level out of range shows no
			// level graphic on this call and is corrected for the next one.
			this.weapon_array[5].level = UnityEngine.Mathf.Clamp(this.weapon_array[5].level, 0, 9);
		}


	}

	/// <summary>
	/// Freeze level counts stored freeze charges. Level 0 shows graphic[0] with a full shadow and
	/// no ready marker. A higher level shows graphic[level-1] and the ready marker, with no shadow.
	/// </summary>
	private void update_gfx_freeze()
	{
		if (this.weapon_array[4].unlocked == 0 || this.map_js.IsChallengeLevel)
		{
			this.disable_all_weapon_gfx(4);
		}
		else
		{
			if (this.weapon_array[4].level == 0)
			{
				this.weapon_array[4].graphic[0].active = true;
				this.readys[4].active = false;
				this.shadows[4].active = true;
				int temp_int = 1;
				UnityEngine.Vector3 temp_vec = this.shadows[4].transform.localScale;
				// A y scale of 1 is a shadow over the whole icon, showing no charge.
				temp_vec.y = temp_int;
				this.shadows[4].transform.localScale = temp_vec;
			}
			else
			{
				for (int i = 0; i < this.weapon_array[4].graphic.Length; i++)
				{
					if ((this.weapon_array[4].level - 1) == i)
					{
						this.weapon_array[4].graphic[i].active = true;
					}
					else
					{
						this.weapon_array[4].graphic[i].active = false;
					}

				}

				this.readys[4].active = true;
				this.shadows[4].active = false;
			}

			// The clamp to 0–5 applies from the next call on, as in update_gfx_multi.
			this.weapon_array[4].level = UnityEngine.Mathf.Clamp(this.weapon_array[4].level, 0, 5);
		}


	}

	private void weapon_clicked(int id)
	{
		// Clicks are ignored while a weapon coroutine runs, the game is paused or the map is open.
		if ((((this.weapon_active || this.paused) || this.on_map)) == true)
		{
			return;
		}
		
		// current_weapon stores id + 1, so 0 means nothing is selected and clicking the selected
		// weapon again deselects it.
		if ((this.current_weapon == (id + 1)))
		{
			this.deselect_weapon();
		}
		else
		{
			if ((1 == this.weapon_array[id].is_ready))
			{
				// Slots 0–3 only get selected here and fire later at a tile; selected is set to
				// (-1, -1), which clears any tile selection.
				if ((id <= 3))
				{
					this.current_weapon = (id + 1);
					this.selected = UnityEngine.Vector2.one * (- 1);
				}
				
				// Slots 4 and 5 fire at once, but only with level above 0 as well as is_ready set.
				if ((id > 3 && this.weapon_array[id].level > 0))
				{
					if ((4 == id))
					{
						this.weapon_freeze();
					}
					
					if ((5 == id))
					{
						this.StartCoroutine(weapon_multiplier());
					}
					
				}
				
				// Hint deactivation runs for every click on a ready weapon, even a slot 4 or 5
				// click that fired nothing.
				this.hint_js.handle_new_weapon_hint_deactivation(id);
			}
			
		}
		
	}

	/// <summary>
	/// Sets, not adds: current_combo becomes 1, or start_multi + 1 while a multiplier runs, e.g. 3
	/// gives 4.
	/// </summary>
	private void increase_combo()
	{
		if (0 == this.start_multi)
		{
			this.current_combo = 1;
		}
		else
		{
			this.current_combo = (this.start_multi + 1);
		}
		
	}

	/// <summary>
	/// Each use adds freeze_coin_add_time seconds, which do_clock counts down, and uses one level;
	/// at level 0 the weapon is no longer ready.
	/// </summary>
	private void weapon_freeze()
	{
		this.freeze_coin_time += this.freeze_coin_add_time;
		this.weapon_array[4].level -= 1;
		if ((0 == this.weapon_array[4].level))
		{
			this.weapon_array[4].is_ready = 0;
		}
		
	}

	private IEnumerator weapon_multiplier()
	{
		// Only one multiplier runs at a time; a click during one returns here without using the
		// charge.
		if ((0 < this.start_multi))
		{
			yield break;
		}

		// Level n picks multi_prefab[n-1]. weapon_clicked only starts this with level above 0.
		int multi = this.weapon_array[5].level;
		this.current_multi_in_world =  (UnityEngine.GameObject) UnityEngine.Object.Instantiate(
			this.multi_prefab[multi-1],
			this.multi_prefab[multi-1].transform.position,
			UnityEngine.Quaternion.identity);
		this.weapon_array[5].current_points = 0;
		this.weapon_array[5].is_ready = 0;
		// start_multi holds the active multiplier and is what increase_combo reads.
		this.start_multi = multi;
		yield return new UnityEngine.WaitForSeconds(this.multi_duration);
		this.multiplier_is_over();
	}

	/// <summary>
	/// Resets the multiplier and destroys its spawned object if that object still exists.
	/// </summary>
	private void multiplier_is_over()
	{
		this.start_multi = 0;
		if (this.current_multi_in_world)
		{
			UnityEngine.Object.Destroy(this.current_multi_in_world);
		}
		
	}

	/// <summary>
	/// Clears the row and column outward from (x, y), one step per x_slice_delay. Step i marks the
	/// four cells at distance i, so step 0 marks the centre four times.
	/// </summary>
	private IEnumerator weapon_x_slice(int x, int y)
	{
		this.weapon_active = true;
		this.weapon_array[0].current_points = 0;
		this.weapon_array[0].is_ready = 0;
		this.start_with_corect_multiplier();
		UnityEngine.Object.Instantiate(
			this.x_slice_obj, 
			new UnityEngine.Vector3(x + 0.5f, y + 0.5f, - 3), 
			UnityEngine.Quaternion.identity);
		for (int i = 0; i < this.field_x; i++)
		{
			yield return new UnityEngine.WaitForSeconds(this.x_slice_delay);
			if ((y + i) < this.field_y)
			{
				this.prepare_for_destruction(x, y + i);
			}
			
			if ((x + i) < this.field_x)
			{
				this.prepare_for_destruction(x + i, y);
			}
			
			if ((y - i) > (- 1))
			{
				this.prepare_for_destruction(x, y - i);
			}
			
			if ((x - i) > (- 1))
			{
				this.prepare_for_destruction(x - i, y);
			}
			
			// Marked cells are destroyed after each step, so the slice moves outward on screen.
			this.StartCoroutine(this.destroy_blocks_set_for_delete(0));
		}

		this.increase_combo();
		this.weapon_fired(this.x_slice_delay);
	}

	/// <summary>
	/// Spawns the meteor animation over the tile, marks the tile at once and removes the animation
	/// after 1 s; the marked tile is not destroyed here.
	/// </summary>
	private IEnumerator meteor(int x, int y)
	{
		UnityEngine.GameObject meteor_ani = UnityEngine.Object.Instantiate(
			this.meteor_obj, 
			new UnityEngine.Vector3(x + 0.5f, y + 0.5f, this.meteor_obj.transform.position.z), 
			UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
		this.prepare_for_destruction(x, y);
		yield return new UnityEngine.WaitForSeconds(1);
		UnityEngine.Object.Destroy(meteor_ani);
	}

	/// <summary>
	/// x and y arrive boxed and are unboxed to index the field.
	/// </summary>
	private IEnumerator weapon_meteor(object x, object y)
	{
		this.weapon_active = true;
		this.weapon_array[1].current_points = 0;
		this.weapon_array[1].is_ready = 0;
		this.start_with_corect_multiplier();
		// The clicked tile's name is read once before the loop, so every tile is compared against
		// that name.
		string search_for = this.gamefield_array[
			global::Boo.Lang.Runtime.RuntimeServices.UnboxInt32(x), 
			global::Boo.Lang.Runtime.RuntimeServices.UnboxInt32(y)].name;
		// Matches are hit column by column, meteor_delay apart.
		for (int temp_x = 0; temp_x < this.field_x; temp_x++)
		{
			for (int temp_y = 0; temp_y < this.field_y; temp_y++)
			{
				if (this.gamefield_array[temp_x, temp_y].name == search_for)
				{
					this.StartCoroutine(this.meteor(temp_x, temp_y));
					yield return new UnityEngine.WaitForSeconds(this.meteor_delay);
				}
				
			}
			
		}

		this.increase_combo();
		this.weapon_fired(this.meteor_delay);
	}

	private IEnumerator weapon_supernova(int x, int y)
	{
		this.weapon_active = true;
		this.weapon_array[3].current_points = 0;
		this.weapon_array[3].is_ready = 0;
		this.start_with_corect_multiplier();
		UnityEngine.Object.Instantiate(
			this.supernova_obj, 
			new UnityEngine.Vector3(x + 0.5f, y + 0.5f, - 3), 
			UnityEngine.Quaternion.identity);
		// Four rings by rounded distance from the centre: offset (1,1) is 1.41, ring 1; (2,1) is
		// 2.24, ring 2; (2,2) is 2.83, ring 3. Farther tiles are not hit.
		for (int r = 0; r < 4; r++)
		{
			for (int temp_x = 0; temp_x < this.field_x; temp_x++)
			{
				for (int temp_y = 0; temp_y < this.field_y; temp_y++)
				{
					if (UnityEngine.Mathf.Round(
					        UnityEngine.Vector2.Distance(
					            new UnityEngine.Vector2(x, y), 
					            new UnityEngine.Vector2(temp_x, temp_y))) == r)
					{
						this.prepare_for_destruction(temp_x, temp_y);
					}
					
				}
				
			}
			
			this.StartCoroutine(this.destroy_blocks_set_for_delete(0));
			yield return new UnityEngine.WaitForSeconds(this.supernova_delay_tiles);
		}

		this.increase_combo();
		// An extra second passes before weapon_fired starts move_and_check.
		yield return new UnityEngine.WaitForSeconds(1);
		this.weapon_fired(this.supernova_delay_tiles);
	}

	/// <summary>
	/// Shows the swap effect over one tile for 3 s.
	/// </summary>
	private IEnumerator color_swap_effect(float x, float y)
	{
		UnityEngine.Transform effect =  (UnityEngine.Transform) UnityEngine.Object.Instantiate(
			this.color_swap_prefab, 
			new UnityEngine.Vector3(x + 0.5f, y + 0.5f, this.color_swap_prefab.position.z), 
			UnityEngine.Quaternion.identity);
		yield return new UnityEngine.WaitForSeconds(3);
		UnityEngine.Object.Destroy(effect.gameObject);
	}

	private IEnumerator color_swap(string from, string to)
	{
		// Swapping a colour to itself returns before the charge is used.
		if (from == to)
		{
			yield break;
		}

		this.weapon_active = true;
		this.weapon_array[2].current_points = 0;
		this.weapon_array[2].is_ready = 0;
		// Each matching tile gets the target stone's name and graphic and a new object at (x, y,
		// 0). Its coin, freeze coin, bomb coin and lock overlays are then made again for the new
		// object.
		for (int temp_x = 0; temp_x < this.field_x; temp_x++)
		{
			for (int temp_y = 0; temp_y < this.field_y; temp_y++)
			{
				if (from == this.gamefield_array[temp_x, temp_y].name)
				{
					int id = this.return_tile_id(to);
					this.gamefield_array[temp_x, temp_y].name = this.game_stones[id].name;
					this.gamefield_array[temp_x, temp_y].graphic = this.game_stones[id].graphic;
					UnityEngine.Object.Destroy(this.gamefield_array[temp_x, temp_y].@object.gameObject);
					if (this.color_swap_prefab)
					{
						this.StartCoroutine(this.color_swap_effect(temp_x, temp_y));
					}
					
					this.gamefield_array[temp_x, temp_y].@object = UnityEngine.Object.Instantiate(
						this.gamefield_array[temp_x, temp_y].graphic, 
						new UnityEngine.Vector3(temp_x, temp_y, 0), 
						UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
					if (1 == this.gamefield_array[temp_x, temp_y].got_value)
					{
						this.gamefield_array[temp_x, temp_y].coin_object = UnityEngine.Object.Instantiate(
							this.coin_1_prefab, 
							this.coin_1_prefab.position, 
							UnityEngine.Quaternion.identity) as UnityEngine.Transform;
					}
					
					if (2 == this.gamefield_array[temp_x, temp_y].got_value)
					{
						this.gamefield_array[temp_x, temp_y].coin_object = UnityEngine.Object.Instantiate(
							this.coin_2_prefab, 
							this.coin_2_prefab.position, 
							UnityEngine.Quaternion.identity) as UnityEngine.Transform;
					}
					
					if (5 == this.gamefield_array[temp_x, temp_y].got_value)
					{
						this.gamefield_array[temp_x, temp_y].coin_object = UnityEngine.Object.Instantiate(
							this.coin_5_prefab, 
							this.coin_5_prefab.position, 
							UnityEngine.Quaternion.identity) as UnityEngine.Transform;
					}
					
					if (10 == this.gamefield_array[temp_x, temp_y].got_value)
					{
						this.gamefield_array[temp_x, temp_y].coin_object = UnityEngine.Object.Instantiate(
							this.coin_10_prefab, 
							this.coin_10_prefab.position, 
							UnityEngine.Quaternion.identity) as UnityEngine.Transform;
					}
					
					if (this.gamefield_array[temp_x, temp_y].got_coin)
					{
						this.place_coin(temp_x, temp_y);
					}
					
					if (this.gamefield_array[temp_x, temp_y].got_freeze_coin)
					{
						this.gamefield_array[temp_x, temp_y].coin_object = UnityEngine.Object.Instantiate(
							this.freeze_coin_prefab, 
							this.freeze_coin_prefab.position, 
							UnityEngine.Quaternion.identity) as UnityEngine.Transform;
						// The prefab position is used as an offset from the tile object, and
						// parenting makes the coin follow that tile.
						this.gamefield_array[temp_x, temp_y].coin_object.transform.position = 
							this.gamefield_array[temp_x, temp_y].coin_object.transform.position 
							+ this.gamefield_array[temp_x, temp_y].@object.transform.position;
						this.gamefield_array[temp_x, temp_y].coin_object.transform.parent = this.gamefield_array[temp_x, temp_y].@object.transform;
						this.StartCoroutine(this.show_coin(this.gamefield_array[temp_x, temp_y].coin_object.gameObject));
					}
					
					if (this.gamefield_array[temp_x, temp_y].got_bomb_coin)
					{
						this.gamefield_array[temp_x, temp_y].coin_object = UnityEngine.Object.Instantiate(
							this.bomb_coin_prefab, 
							this.bomb_coin_prefab.position, 
							UnityEngine.Quaternion.identity) as UnityEngine.Transform;
						this.gamefield_array[temp_x, temp_y].coin_object.transform.position = 
							this.gamefield_array[temp_x, temp_y].coin_object.transform.position 
							+ this.gamefield_array[temp_x, temp_y].@object.transform.position;
						this.gamefield_array[temp_x, temp_y].coin_object.transform.parent = this.gamefield_array[temp_x, temp_y].@object.transform;
						this.StartCoroutine(this.show_coin(this.gamefield_array[temp_x, temp_y].coin_object.gameObject));
					}
					
					if (this.gamefield_array[temp_x, temp_y].is_locked)
					{
						this.gamefield_array[temp_x, temp_y].lock_me(this.locked_image);
					}
					
					// One delay per swapped tile spreads the swap out over time.
					yield return new UnityEngine.WaitForSeconds(this.color_swap_delay);
				}
				
			}
			
		}

		this.weapon_fired(0);
	}

	/// <summary>
	/// Clears weapon_active so clicks are accepted again, then starts move_and_check with the
	/// weapon's delay.
	/// </summary>
	private void weapon_fired(float delay)
	{
		this.weapon_active = false;
		this.StartCoroutine(move_and_check(delay));
	}

	/// <summary>
	/// Counts only slots whose unlocked is exactly 1, while do_weapons treats any nonzero value as
	/// unlocked.
	/// </summary>
	private int count_weapons()
	{
		int unlocked_count = 0;
		for (int x = 0; x < this.weapon_array.Length; x++)
		{
			if (1 == this.weapon_array[x].unlocked)
			{
				unlocked_count++;
			}
			
		}
		
		return unlocked_count;
	}

}
