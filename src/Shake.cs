using UnityEngine;

public class Shake : MonoBehaviour {

	//adjust intensity while the class is running
	[SerializeField] private float _initialIntensity = 0.0f;

	//adjust decay while the class is running
	[SerializeField] public  float _decay = 0.0f;
	
	//the gameobject's initial position                                                     
	private Vector3 _gameObjectOrigin;

	//intensity is used within the update function to shake the gameobject
	private float _intensity;

	//use the gameobject's position to set its initial position
	void Start()
	{
			    // Origin is taken once; if the object moves later, shakes still centre on this
			    // spot.
			    _gameObjectOrigin = this.gameObject.transform.position;
	}

	void Update()
	{
			    // Intensity drops by _decay per frame, not per second: 0.5 with a decay of 0.05
			    // shakes for 10 frames.
			    if( _intensity > 0)
				{
					transform.position = _gameObjectOrigin + new Vector3(Random.Range(-_intensity, _intensity), Random.Range(-_intensity, _intensity), 0f);

					_intensity -= _decay;
				}

        // Releasing the S key also starts a shake.
        if (Input.GetKeyUp(KeyCode.S))
			      {
				          DoShake();
			      }        
	}

	//reset the gameobject's intensity
	public void DoShake()
	{
			    _intensity = _initialIntensity;
	}
}
