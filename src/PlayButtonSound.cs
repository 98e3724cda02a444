using UnityEngine;

public class PlayButtonSound : MonoBehaviour {

	AudioClip _pressSound;
	
	//propertys----------------------------------------------------------------
	public AudioClip PressSound {
		get {
			return _pressSound;
		}
		set {
			_pressSound = value;
		}
	}
	
	//------------------------------------------------------------------------
	
	
	
	// Unity Have this function
	// Awake used for intalize variable       
	void Awake()
	{
		//load sound from resources folder
		_pressSound = (AudioClip) Resources.Load(ResourcesPath.SfxButtonClick, typeof(AudioClip));               
		
	}
	
	
	// Implement OnClick() event
	void OnClick()
	{
			// Plays whichever clip Awake loaded, unless the PressSound setter replaced it.
			Singleton<AudioManager>.instance.PlaySfx(_pressSound);
	}
}
