/*
 * Links this item to an entry of the shared gamefield weapon_array by matching item_name at Start;
 * later calls mark that entry ready and unlocked, fill its points, or raise its level.
 */
using UnityEngine;
using System;

[System.Serializable]
public class abstract_item
	: MonoBehaviour
	{
	public string item_name = "default";
	[HideInInspector]
	public int id;
	public GameObject buy_button;

	public void Start()
		{
		id = return_item_id(item_name);
		}

	/// <summary>
	/// Linear search by name: returns the first matching index, or -1 after logging a warning when
	/// no entry matches.
	/// </summary>
	int return_item_id(string name)
		{
		for(int i=0;i<gamefield.instance.weapon_array.Length;i++)
			{
			if(gamefield.instance.weapon_array[i].name == name)
				{
				return i;
				}
			}
		Debug.LogWarning("HOLY SHIT!!! THIS ITEM DOESNT EXIST!!!!" + name);
		return -1;
		}

	public virtual void make_weapon_ready()
		{
		Debug.Log("Setting weapon to ready: " + item_name + " id: " + id);
		gamefield.instance.weapon_array[id].current_points = gamefield.instance.weapon_array[id].ready_points;
		gamefield.instance.weapon_array[id].is_ready = 1;
		gamefield.instance.weapon_array[id].unlocked = 1;

		// Entry 4 moves from level 0 to 1 when made ready; other entries keep their level.
		if(id == 4 && gamefield.instance.weapon_array[4].level == 0)
			{
			gamefield.instance.weapon_array[id].level = 1;
			}
		}

	public virtual void upgrade_weapon()
		{
		make_weapon_ready();
		gamefield.instance.weapon_array[id].level++;
		}
	}
