/*
 * Stops a particle emitter after destroy_in seconds, then waits its maxEnergy so live particles
 * can fade before the object is destroyed; the emitter field, when set, replaces the object's own
 * emitter.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class destroy_particle_emitter
	: MonoBehaviour
	{
	public float destroy_in = 2.0f;
	public ParticleEmitter emitter;
	public void Start()
		{
		StartCoroutine(destroy());
		}

	public IEnumerator destroy()
		{
		yield return new WaitForSeconds(destroy_in);
		if(emitter) emitter.emit = false;
		else particleEmitter.emit = false;

		if(emitter)yield return new WaitForSeconds(emitter.maxEnergy);
		else yield return new WaitForSeconds(particleEmitter.maxEnergy);
		Destroy(gameObject);
		}
	}
