/*
 * Holds a button's type string, "newgame" by default, and a number.
 */
using UnityEngine;
using System;

[System.Serializable]
public class button_name
	: MonoBehaviour
	{
	public string type = "newgame";
	public int number;
	}
