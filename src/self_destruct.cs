/*
 * Destroys its object after selfDestructTime seconds, first sending destroyMsg to the gamefield
 * inbox; a negative time, the default, keeps it forever.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class self_destruct : MonoBehaviour {
	
	public double selfDestructTime= -1;
	public string destroyMsg;
	
	public IEnumerator  Start (){
		if( selfDestructTime >=0 ){
			yield return new WaitForSeconds((float)selfDestructTime);
			gamefield.instance.message_inbox(destroyMsg);
			Destroy(gameObject);
		}
	}
}
