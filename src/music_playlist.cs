/*
 * Loops through music_array on the attached audio source, fading the volume by 0.5 per second up
 * to max_volume while music_switch is on, and down to 0 and then stopped while it is off.
 */
using UnityEngine;

[System.Serializable]
public class music_playlist : MonoBehaviour {
	
	public AudioClip[] music_array;
	public int current_track=0;
	public bool music_switch = true;
	
	public float max_volume = 0.18f;
	
	// Use this for initialization
	public void  Start (){
		if (music_array.Length > 0 && audio){
			audio.clip= music_array[0];
			audio.Play();
		}
	}
	
	public void music_on_off ( bool switcher ){
		music_switch= switcher;
	}
	
	// Update is called once per frame
	public void  Update (){
		if(audio && music_array.Length > 0){
			if(!audio.isPlaying && audio.volume > 0){
				// A track that ends while still fading in replays; only one that finishes at full
				// volume advances, wrapping to track 0 after the last.
				if(audio.volume==max_volume)
					current_track ++;
				current_track %= music_array.Length;
				audio.clip= music_array[current_track];
				
				audio.Play();
			}
			
			if(audio.isPlaying && audio.volume==0){
				audio.Stop();
			}

			if(music_switch)
				audio.volume= Mathf.Min( audio.volume + .5f*Time.deltaTime, max_volume);
			else
				audio.volume= Mathf.Max( audio.volume -.5f*Time.deltaTime, 0);
		}
	}
}
