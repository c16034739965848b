/*
 * Serializable per-weapon data: unlock and ready flags kept as ints, point counters and level.
 */
using UnityEngine;
using System;

[System.Serializable]
public class weapon
	{
	public string name = string.Empty;
	public int unlocked;
	public float current_points;
	public float ready_points = 150;
	public GameObject[] graphic;
	public int is_ready;
	public GameObject @object;
	public int level;
	public bool is_multi;
	}
