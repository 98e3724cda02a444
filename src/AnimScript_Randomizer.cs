/*
 * Replays this object's legacy animation at random intervals: each countdown is drawn between
 * minDuration and maxDuration, and when it runs out a new one is drawn and the clip restarts.
 */
using UnityEngine;

public class AnimScript_Randomizer : MonoBehaviour {

    private float timer;
    public float minDuration = 0.5f;
    public float maxDuration = 1.0f;
    public bool playAutomatically = true;
    
	// Use this for initialization
	void Start () 
    {
        timer = Random.Range(minDuration, maxDuration);

        // Otherwise the first play waits for the first countdown.
        if (playAutomatically == true)
        {
            animation.Play();
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        timer -= Time.deltaTime;
        if (timer <= 0.0f)
        {
            Reset();
            animation.Play();
        }
	}

    private void Reset()
    {
        timer = Random.Range(minDuration, maxDuration);
    }
}
