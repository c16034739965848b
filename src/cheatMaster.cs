/*
 * Empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using System;

[System.Serializable]
public class cheatMaster
	: MonoBehaviour
	{
	}
