/*
 * Two enumerators drive the end-of-level flow and a color-swap weapon on the game field. Each
 * MoveNext uses _state as its resume point: the first call runs the default branch, 2 resumes
 * after a WaitForSeconds, and 1 means finished. The level-end enumerator either ends at once or
 * waits one second before opening the weapon screen. The color-swap enumerator walks the grid
 * column by column and pauses after each stone it replaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

public partial class gamefield : MonoBehaviour
{
	internal sealed partial class open_end_to_reset_challenge_generator : GenericGenerator<WaitForSeconds>
	{
		internal sealed partial class open_end_to_reset_challenge_enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			/// <summary>
			/// The early end is taken when this level's challenge entry is nonzero or the player
			/// holds more than five weapons; for example, six weapons goes straight to
			/// LevelCompletedEnd.
			/// </summary>
			public override bool MoveNext()
			{
				switch (this._state)
				{
				case 1:
					return false;
				case 2:
					// Reached only after the one-second wait; it leaves challenge mode for the
					// booty room, then falls through to the shared completion step.
					this.self_.choose_weapon_js.open_weaponscreen();
					this.self_.map_js.IsChallengeLevel = false;
					this.self_.map_js.IsBootyRoom = true;
					break;
				default:
					this.self_.LevelCompleted();
					if (this.self_.challenges_completed[gamefield.current_level] != 0 || this.self_.count_weapons() > 5)
					{
						this.self_.LevelCompletedEnd();
					}
					else
					{
						this.self_.trans_effect_renderer.enabled = true;
						this.self_.trans_effect.animation.Play("full");
						// Suspends here and resumes in state 2 one second later. The challenge is
						// marked done on resume, not on this pass.
						return this.Yield(2, new WaitForSeconds(1f));
					}
					break;
				}
				this.self_.challenges_completed[gamefield.current_level] = 1;
				// State 1 makes any later MoveNext return false at once.
				this.YieldDefault(1);
				return false;
			}
		}
	}

	[Serializable]
	internal sealed class color_swap_generator : GenericGenerator<WaitForSeconds>
	{
		internal string from;

		internal string to;

		internal gamefield self_;

		public color_swap_generator(string from, string to, gamefield self_)
		{
			this.from = from;
			this.to = to;
			this.self_ = self_;
		}

		/// <summary>
		/// Each enumeration builds a fresh enumerator from the stored colors, so the scan restarts
		/// at column 0.
		/// </summary>
		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new gamefield.color_swap_generator.color_swap_enumerator(this.from, this.to, this.self_);
		}

		[Serializable]
		internal sealed class color_swap_enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			/// <summary>
			/// x and y are fields so the scan can continue from the same cell after each yield.
			/// </summary>
			internal int x;

			internal int y;

			internal int tile_id;

			internal string from;

			internal string to;

			internal gamefield self_;

			public color_swap_enumerator(string from, string to, gamefield self_)
			{
				this.from = from;
				this.to = to;
				this.self_ = self_;
			}

			private game_stone current_stone()
			{
				return this.self_.gamefield_array[this.x, this.y];
			}

			public override bool MoveNext()
			{
				bool resume = false;
				switch (this._state)
				{
				case 1:
					return false;
				case 2:
					resume = true;
					break;
				default:
					// Swapping a color into itself ends at once, without marking the weapon active
					// or calling weapon_fired.
					if (this.from == this.to)
					{
						return false;
					}
					this.self_.weapon_active = true;
					this.self_.weapon_array[2].current_points = 0;
					this.self_.weapon_array[2].is_ready = 0;
					this.x = 0;
					break;
				}
				// resume forces one more outer pass with x unchanged, continuing one row below the
				// swapped stone. On a 2-by-2 field with matches at (0,1) and (1,0), the first call
				// swaps (0,1); the resume sets y to 2, ends column 0, and swaps (1,0).
				while (resume || this.x < this.self_.field_x)
				{
					if (resume)
					{
						this.y = checked(this.y + 1);
						resume = false;
					}
					else
					{
						this.y = 0;
					}
					while (this.y < this.self_.field_y)
					{
						if (this.from == this.current_stone().name)
						{
							this.tile_id = this.self_.return_tile_id(this.to);
							this.current_stone().name = this.self_.game_stones[this.tile_id].name;
							this.current_stone().graphic = this.self_.game_stones[this.tile_id].graphic;
							// The old visual is destroyed and rebuilt from the new graphic at (x,
							// y, 0).
							UnityEngine.Object.Destroy(this.current_stone().@object.gameObject);
							if (this.self_.color_swap_prefab != null)
							{
								this.self_.StartCoroutine(this.self_.color_swap_effect(this.x, this.y));
							}
							game_stone swapped = this.current_stone();
							swapped.@object = UnityEngine.Object.Instantiate(this.current_stone().graphic, new Vector3(this.x, this.y, 0f), Quaternion.identity) as GameObject;
							// Value coins of 1, 2, 5 and 10 are recreated at the prefab's own
							// position; other values get no coin object here.
							if (this.current_stone().got_value == 1)
							{
								this.current_stone().coin_object = UnityEngine.Object.Instantiate(this.self_.coin_1_prefab, this.self_.coin_1_prefab.position, Quaternion.identity) as Transform;
							}
							if (this.current_stone().got_value == 2)
							{
								this.current_stone().coin_object = UnityEngine.Object.Instantiate(this.self_.coin_2_prefab, this.self_.coin_2_prefab.position, Quaternion.identity) as Transform;
							}
							if (this.current_stone().got_value == 5)
							{
								this.current_stone().coin_object = UnityEngine.Object.Instantiate(this.self_.coin_5_prefab, this.self_.coin_5_prefab.position, Quaternion.identity) as Transform;
							}
							if (this.current_stone().got_value == 10)
							{
								this.current_stone().coin_object = UnityEngine.Object.Instantiate(this.self_.coin_10_prefab, this.self_.coin_10_prefab.position, Quaternion.identity) as Transform;
							}
							if (this.current_stone().got_coin)
							{
								this.self_.place_coin(this.x, this.y);
							}
							if (this.current_stone().got_freeze_coin)
							{
								// Freeze and bomb coins are offset by the stone's position and
								// parented to the new stone object, so they move with it.
								this.current_stone().coin_object = UnityEngine.Object.Instantiate(this.self_.freeze_coin_prefab, this.self_.freeze_coin_prefab.position, Quaternion.identity) as Transform;
								Transform transform = ((Component)this.current_stone().coin_object).transform;
								transform.position = ((Component)this.current_stone().coin_object).transform.position + this.current_stone().@object.transform.position;
								((Component)this.current_stone().coin_object).transform.parent = this.current_stone().@object.transform;
								this.self_.StartCoroutine(this.self_.show_coin(((Component)this.current_stone().coin_object).gameObject));
							}
							if (this.current_stone().got_bomb_coin)
							{
								this.current_stone().coin_object = UnityEngine.Object.Instantiate(this.self_.bomb_coin_prefab, this.self_.bomb_coin_prefab.position, Quaternion.identity) as Transform;
								Transform transform = ((Component)this.current_stone().coin_object).transform;
								transform.position = ((Component)this.current_stone().coin_object).transform.position + this.current_stone().@object.transform.position;
								((Component)this.current_stone().coin_object).transform.parent = this.current_stone().@object.transform;
								this.self_.StartCoroutine(this.self_.show_coin(((Component)this.current_stone().coin_object).gameObject));
							}
							if (this.current_stone().is_locked)
							{
								this.current_stone().lock_me(this.self_.locked_image);
							}
							// Only one stone changes per step, followed by a pause of
							// color_swap_delay seconds.
							return this.Yield(2, new WaitForSeconds(this.self_.color_swap_delay));
						}
						this.y = checked(this.y + 1);
					}
					this.x = checked(this.x + 1);
				}
				// weapon_fired(0) runs once, after the last cell.
				this.self_.weapon_fired(0);
				this.YieldDefault(1);
				return false;
			}
		}
	}
}
