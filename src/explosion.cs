/*
 * Lets the attached emitter run for emition_duration plus a random 0.1 to 0.5 seconds, then stops
 * it, spawns big_explosion and destroys yourself after maxEnergy; a fuse object spawns after a
 * random 0 to 0.2 seconds.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class explosion
	: MonoBehaviour
	{
	public float emition_duration = 1;
	public GameObject big_explosion;
	public GameObject fuse;
	public GameObject yourself;

	public IEnumerator Start()
		{
		StartCoroutine(give_me_some_fuse());

		yield return new WaitForSeconds(emition_duration);
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f,0.5f));

		particleEmitter.emit = false;

		Instantiate(big_explosion,transform.position,Quaternion.identity);

		yield return new WaitForSeconds(particleEmitter.maxEnergy);
		Destroy(yourself);
		}

	public IEnumerator give_me_some_fuse()
		{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0,0.2f));
		GameObject new_fuse_01 = Instantiate(fuse,transform.position,Quaternion.identity) as GameObject;
		}
	}
