/*
 * The most recently awakened component becomes the static instance, exposing audio, gamefield, map
 * and shop references.
 */
using UnityEngine;

[System.Serializable]
public class manager : MonoBehaviour
{
	public AudioSource menu_button_sound;
	public gamefield gamefield_js;
	public map_screen map_js;
	public shop shop_js;
	public static manager instance;

	public virtual void Awake ()
	{
		instance = this;
	}
}
