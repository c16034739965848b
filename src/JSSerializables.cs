/*
 * Plain serializable data holders that group several levels under each world, alongside the scene
 * objects each one references.
 */
using UnityEngine;

[System.Serializable]
public class level
{
	public int open_at_level;
	public GameObject level_gameObject;
	public bool is_challenge_lvl;
	public GameObject checkmark;
}

[System.Serializable]
public class world
{
	public string name;
	public int open_at_level;
	public level[] levels;
	public GameObject world_gameObject;
	public GameObject world_background;
	public GameObject worldmap_button;
	public GameObject shop_button;
}
