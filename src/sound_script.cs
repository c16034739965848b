/*
 * Plays one random clip at a random pitch on Start, if an audio source is attached, the
 * gamefield's sound is active and awake playback isn't disabled.
 */
using System;
using UnityEngine;

[Serializable]
public class sound_script
    :
    MonoBehaviour
{
    public AudioClip[] sounds;
    public Vector2 pitch_fromto = new Vector2(1f, 1f);
    public bool dont_play_on_awake = false;
    public void Start()
    {
        gamefield field = manager.instance.gamefield_js;
        if (audio != null)
        {
            if (field.sound_active)
            {
                if (!dont_play_on_awake)
                {
                    // Integer Range excludes its upper bound, giving an index from 0 to Length-1;
                    // an empty array fails here.
                    audio.clip = sounds[(int)Mathf.Round(UnityEngine.Random.Range(0, sounds.Length))];
                    audio.pitch = UnityEngine.Random.Range(pitch_fromto.x, pitch_fromto.y);
                    audio.Play();
                }
            }
        }
    }
}
