/*
 * Switches on the attached renderer when the object starts.
 */
using UnityEngine;
using System;

[System.Serializable]
public class activate_renderer
	: MonoBehaviour
	{
	public void Start()
		{
		renderer.enabled = true;
		}
	}
