/*
 * Holds one grid stone's state: its cell, optional scene object, coin and lock flags, and a
 * display offset. move and move_to set the target cell, and each calc_pos call steps the object
 * toward it by fall_speed times the frame time; is_on_position reports arrival.
 */
using UnityEngine;
using System;

[System.Serializable]
public class game_stone
	{
	public float fall_speed = 8;
	public string name = "empty";
	public GameObject graphic;
	public GameObject @object;
	public bool got_coin;
	public Transform coin_object;
	public int got_value;
	public bool got_freeze_coin;
	public bool got_bomb_coin;
	public bool got_bomb_fuse;
	public bool is_locked;
	public int pos_x;
	public int pos_y;
	public float offset_x;
	public float offset_y;
	public bool multiplier;
	public Vector2 multiplier_vec;

	public float temp_move_time;
	public float last_move_time;

	public bool deleted;
	public bool deleted_checked;

	public float points;

	public bool dont_move;
	bool got_my_pos;

	GameObject lock_obj;

	public virtual void calc_pos(int x,int y)
		{
		pos_x = x;
		pos_y = y;

		if(@object)
			{
			// After arrival, a new target costs one call: that call only clears got_my_pos because
			// the position no longer matches, and movement resumes on the next call.
			if(!dont_move && !got_my_pos)@object.transform.position = Vector3.MoveTowards(@object.transform.position,new Vector3(pos_x,pos_y,0),fall_speed * Time.deltaTime);
			if(@object.transform.position == new Vector3(pos_x,pos_y,0))got_my_pos = true;
			else got_my_pos = false;
			}
		else
			{
			got_my_pos = true;
			}
		}

	public virtual bool is_on_position()
		{
		return got_my_pos;
		}

	/// <summary>
	/// Adds a relative step to the cell and adds the opposite step to the offsets; moves within a
	/// second of the previous one keep adding, so two steps of y = -1 give offset_y 2.
	/// </summary>
	public virtual void move(int x,int y,System.Object move_time)
		{
		last_move_time = Time.time;
		// Offsets reset only when the stored time differs and over a second has passed since the
		// previous move.
		if(temp_move_time != last_move_time && !(Time.time - temp_move_time <= 1))
			{
			offset_x = 0;
			offset_y = 0;
			}
		offset_x += (x * -1);
		offset_y += (y * -1);


		pos_x +=x;
		pos_y +=y;
		temp_move_time = last_move_time;
		}

	/// <summary>
	/// Sets an absolute cell and rebuilds the offsets from the object's world position, so an
	/// object at y 5 moved to 3 gets offset_y 2; without an object the cell stays unchanged.
	/// </summary>
	public virtual void move_to(int x,int y)
		{
		last_move_time = Time.time;
		if(temp_move_time != last_move_time)
			{
			offset_x = 0;
			offset_y = 0;
			}
		if(@object)
			{
			// Both offsets are assigned from the absolute world coordinate.
			offset_x = Mathf.Abs(@object.transform.position.x) - x;
			offset_y = Mathf.Abs(@object.transform.position.y) - y;
			pos_x = x;
			pos_y = y;
			}
		temp_move_time = last_move_time;
		}

	public virtual void make_move_time(System.Object time)
		{
		last_move_time = Time.time;
		}

	public virtual void destroy_me(System.Object quick)
		{
		if(@object)
			{
			// A true quick value skips the spawn_particle message.
			if(!Boo.Lang.Runtime.RuntimeServices.ToBool(quick))@object.SendMessage("spawn_particle");
			UnityEngine.Object.Destroy(@object);
			}
		}

	public virtual void lock_me(GameObject lock_object)
		{
		if(!@object)return;
		lock_obj = UnityEngine.Object.Instantiate(lock_object,Vector3.zero,Quaternion.identity) as GameObject;
		lock_obj.transform.parent = @object.transform;
		lock_obj.transform.localPosition = Vector3.zero;

		}

	public virtual void unlock_me()
		{
		if(!@object)return;
		UnityEngine.Object.Destroy(lock_obj);
		is_locked = false;
		}
	}
