/*
 * Data for one shop entry: price, whether buying refills or upgrades, level graphics and bubble
 * text.
 */
using System;
using UnityEngine;

[Serializable]
public class shop_item : abstract_item {
	
	public int				cost = 10;
	public bool 			fill;
	public bool 			upgrade;
	
	public GameObject[]		graphics;
	public string 			description = "itsa default item";
}
