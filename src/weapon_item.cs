using UnityEngine;
using System;

/// <summary>
/// A weapon offered on the weapon choice screen; text is shown in the speech bubble when it is
/// selected.
/// </summary>
[System.Serializable]
public class weapon_item
	: abstract_item
	{
	public string text = "";
	}
