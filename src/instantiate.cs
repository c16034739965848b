/*
 * Spawns visual-effect prefabs at scene anchor points on demand. Each public method copies one or
 * three prefab fields and places the copies at the current world position of one anchor object,
 * with no rotation. Colored burst methods share one explosion prefab and pair it with the confetti
 * and sparks of their color, while the click, coin, message and applause methods each spawn a
 * single prefab. The component never changes its own fields, so the methods can be called in any
 * order and any number of times. Every call adds new objects to the scene.
 */
using UnityEngine;

[System.Serializable]
public class instantiate : MonoBehaviour
{
	/// <summary>
	/// Prefab templates copied by the spawn methods; they are only read here, so one asset can be
	/// spawned repeatedly.
	/// </summary>
	public GameObject obj_click;
	public GameObject obj_click_with_swoosh;
	public GameObject obj_purple_confetti;
	public GameObject obj_red_confetti;
	public GameObject obj_orange_confetti;
	public GameObject obj_blue_confetti;
	public GameObject obj_green_confetti;
	/// <summary>
	/// Shared by every colored burst method, so changing this one prefab changes the explosion for
	/// all five colors.
	/// </summary>
	public GameObject obj_default_explosion;
	/// <summary>
	/// Each coin prefab is spawned by exactly one coin method: anchor 01 gets the 1-coin prefab, 02
	/// the 2-coin, 03 the 5-coin and 04 the 10-coin.
	/// </summary>
	public GameObject obj_1coin_appears;
	public GameObject obj_2coin_appears;
	public GameObject obj_5coin_appears;
	public GameObject obj_10coin_appears;
	public GameObject obj_purple_sparks;
	public GameObject obj_red_sparks;
	public GameObject obj_orange_sparks;
	public GameObject obj_blue_sparks;
	public GameObject obj_green_sparks;
	public GameObject obj_level_up_applause;
	public GameObject obj_running_out_of_time;
	public GameObject obj_low_on_coins;
	/// <summary>
	/// Anchors are read only for their transform's world position at the moment of the call. Copies
	/// are not parented to them, so moving an anchor afterwards does not move effects already
	/// spawned.
	/// </summary>
	public GameObject position_obj_click;
	public GameObject position_obj_purple_explosion_01;
	public GameObject position_obj_purple_explosion_02;
	public GameObject position_obj_purple_explosion_03;
	/// <summary>
	/// Red has four anchors while the other colors have three, so doInstantiate_red_04 has no
	/// counterpart in the other colors.
	/// </summary>
	public GameObject position_obj_red_explosion_01;
	public GameObject position_obj_red_explosion_02;
	public GameObject position_obj_red_explosion_03;
	public GameObject position_obj_red_explosion_04;
	public GameObject position_obj_orange_explosion_01;
	public GameObject position_obj_orange_explosion_02;
	public GameObject position_obj_orange_explosion_03;
	public GameObject position_obj_blue_explosion_01;
	public GameObject position_obj_blue_explosion_02;
	public GameObject position_obj_blue_explosion_03;
	public GameObject position_obj_green_explosion_01;
	public GameObject position_obj_green_explosion_02;
	public GameObject position_obj_green_explosion_03;
	public GameObject position_obj_coin_appears_01;
	public GameObject position_obj_coin_appears_02;
	public GameObject position_obj_coin_appears_03;
	public GameObject position_obj_coin_appears_04;
	public GameObject position_level_up;
	public GameObject position_running_out_of_time;
	public GameObject position_low_on_coins;

	/// <summary>
	/// Spawns the plain click prefab at the click anchor. If the prefab or anchor field is
	/// unassigned, the call throws and nothing is created.
	/// </summary>
	public virtual void doInstantiate_click_01 ()
	{
		// The copy is held only in a local, so this component does not track the instance and
		// nothing here destroys it.
		GameObject click = Instantiate (obj_click, position_obj_click.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Uses the same anchor as the plain click, so the two variants appear in the same place and
	/// differ only in prefab.
	/// </summary>
	public virtual void doInstantiate_click_02 ()
	{
		GameObject click = Instantiate (obj_click_with_swoosh, position_obj_click.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Creates confetti, the shared explosion and sparks, in that order, at one point. If a later
	/// field is unassigned, the earlier copies already exist when the exception is thrown; for
	/// example, a missing sparks prefab still leaves confetti and an explosion in the scene.
	/// </summary>
	public virtual void doInstantiate_purple_01 ()
	{
		GameObject confetti = Instantiate (obj_purple_confetti, position_obj_purple_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_purple_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_purple_sparks, position_obj_purple_explosion_01.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Identical to the 01 burst except for the anchor; the purple bursts differ only in position.
	/// </summary>
	public virtual void doInstantiate_purple_02 ()
	{
		GameObject confetti = Instantiate (obj_purple_confetti, position_obj_purple_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_purple_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_purple_sparks, position_obj_purple_explosion_02.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_purple_03 ()
	{
		GameObject confetti = Instantiate (obj_purple_confetti, position_obj_purple_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_purple_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_purple_sparks, position_obj_purple_explosion_03.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Red bursts follow the purple pattern, using red confetti and sparks with the same shared
	/// explosion prefab.
	/// </summary>
	public virtual void doInstantiate_red_01 ()
	{
		GameObject confetti = Instantiate (obj_red_confetti, position_obj_red_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_red_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_red_sparks, position_obj_red_explosion_01.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_red_02 ()
	{
		GameObject confetti = Instantiate (obj_red_confetti, position_obj_red_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_red_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_red_sparks, position_obj_red_explosion_02.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_red_03 ()
	{
		GameObject confetti = Instantiate (obj_red_confetti, position_obj_red_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_red_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_red_sparks, position_obj_red_explosion_03.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Burst at the fourth red anchor, which only the red color has.
	/// </summary>
	public virtual void doInstantiate_red_04 ()
	{
		GameObject confetti = Instantiate (obj_red_confetti, position_obj_red_explosion_04.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_red_explosion_04.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_red_sparks, position_obj_red_explosion_04.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Orange bursts follow the same three-prefab pattern.
	/// </summary>
	public virtual void doInstantiate_orange_01 ()
	{
		GameObject confetti = Instantiate (obj_orange_confetti, position_obj_orange_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_orange_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_orange_sparks, position_obj_orange_explosion_01.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_orange_02 ()
	{
		GameObject confetti = Instantiate (obj_orange_confetti, position_obj_orange_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_orange_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_orange_sparks, position_obj_orange_explosion_02.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_orange_03 ()
	{
		GameObject confetti = Instantiate (obj_orange_confetti, position_obj_orange_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_orange_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_orange_sparks, position_obj_orange_explosion_03.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Blue bursts follow the same three-prefab pattern.
	/// </summary>
	public virtual void doInstantiate_blue_01 ()
	{
		GameObject confetti = Instantiate (obj_blue_confetti, position_obj_blue_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_blue_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_blue_sparks, position_obj_blue_explosion_01.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_blue_02 ()
	{
		GameObject confetti = Instantiate (obj_blue_confetti, position_obj_blue_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_blue_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_blue_sparks, position_obj_blue_explosion_02.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_blue_03 ()
	{
		GameObject confetti = Instantiate (obj_blue_confetti, position_obj_blue_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_blue_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_blue_sparks, position_obj_blue_explosion_03.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Green bursts follow the same three-prefab pattern.
	/// </summary>
	public virtual void doInstantiate_green_01 ()
	{
		GameObject confetti = Instantiate (obj_green_confetti, position_obj_green_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_green_explosion_01.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_green_sparks, position_obj_green_explosion_01.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_green_02 ()
	{
		GameObject confetti = Instantiate (obj_green_confetti, position_obj_green_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_green_explosion_02.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_green_sparks, position_obj_green_explosion_02.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_green_03 ()
	{
		GameObject confetti = Instantiate (obj_green_confetti, position_obj_green_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject explosion = Instantiate (obj_default_explosion, position_obj_green_explosion_03.transform.position, Quaternion.identity) as GameObject;
		GameObject sparks = Instantiate (obj_green_sparks, position_obj_green_explosion_03.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Each coin method spawns one prefab. The number in the method name selects both the anchor
	/// and the coin prefab, so 03 spawns the 5-coin prefab rather than a 3-coin one.
	/// </summary>
	public virtual void doInstantiate_coin_appears_01 ()
	{
		GameObject coin = Instantiate (obj_1coin_appears, position_obj_coin_appears_01.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_coin_appears_02 ()
	{
		GameObject coin = Instantiate (obj_2coin_appears, position_obj_coin_appears_02.transform.position, Quaternion.identity) as GameObject;
	}

	public virtual void doInstantiate_coin_appears_03 ()
	{
		GameObject coin = Instantiate (obj_5coin_appears, position_obj_coin_appears_03.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Anchor 04 pairs with the 10-coin prefab.
	/// </summary>
	public virtual void doInstantiate_coin_appears_04 ()
	{
		GameObject coin = Instantiate (obj_10coin_appears, position_obj_coin_appears_04.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Spawns the warning at its own anchor. Repeated calls stack extra copies, because nothing
	/// here checks for or removes an existing one.
	/// </summary>
	public virtual void doInstantiate_running_out_of_time ()
	{
		GameObject message = Instantiate (obj_running_out_of_time, position_running_out_of_time.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Behaves like the time warning, with its own prefab and anchor.
	/// </summary>
	public virtual void doInstantiate_low_on_coins ()
	{
		GameObject message = Instantiate (obj_low_on_coins, position_low_on_coins.transform.position, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Like every method here, it ignores the anchor's rotation and uses identity, so only the
	/// anchor's position matters.
	/// </summary>
	public virtual void doInstantiate_level_up ()
	{
		GameObject applause = Instantiate (obj_level_up_applause, position_level_up.transform.position, Quaternion.identity) as GameObject;
	}
}
