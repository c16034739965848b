/*
 * Enlarges an object by size_change while the pointer is over it and restores its scale when the
 * mouse is released or leaves; other_object lets a collider resize a different object.
 */
using UnityEngine;

[System.Serializable]
public class mouse_over_effect : MonoBehaviour {

	public Vector3 size_change;
	
	public GameObject other_object;		//usefull if script is called on collider
	/// <summary>
	/// Captured once in Start, so hovering always returns to that scale, even after repeated
	/// enters.
	/// </summary>
	private Vector3 start_size;
	private gamefield gamefield_js;

	
	public void  Start (){
		if ( ! other_object )
			start_size= transform.localScale ; 
		else
			start_size = other_object.transform.localScale;
		
		gamefield_js = manager.instance.gamefield_js;
	}
	
	public void  OnMouseEnter (){
		if(! other_object )
			transform.localScale =start_size + size_change;
		else
			other_object.transform.localScale= start_size + size_change;
	}
	public void  OnMouseUp (){
		if( !other_object )
			transform.localScale =start_size;
		else
			other_object.transform.localScale= start_size;
	}
	public void  OnMouseExit (){
		if( !other_object )
			transform.localScale =start_size;
		else
			other_object.transform.localScale= start_size;
	}

}
