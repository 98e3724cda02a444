/*
 * Starts the assigned clip through the shared AudioManager when the object starts.
 */
using UnityEngine;

public class PlayMusic : MonoBehaviour {

	public AudioClip music;
	
	void Start() {
       Singleton<AudioManager>.instance.PlayMusic(music,true);			
	}
}
