/*
 * Launches sprite fireworks at random intervals inside a box around this object. Update counts a
 * timer down and, each time it drops below zero, draws a new delay and starts PlayFirework on the
 * next sprite in round-robin order. PlayFirework shows that sprite with a random color, position
 * and size, plays its animator if it has one, and hides it again after the clip length or half a
 * second. fireworkActive marks the sprites that are currently showing.
 */
using UnityEngine;
using System.Collections;

public class FireworkRandomizer : MonoBehaviour
{
    public tk2dSprite[] fireworkSprites;
    private bool[] fireworkActive;
    public float minDelay = 0.0f;
    public float maxDelay = 1.0f;
    
    public float minSize = 0.75f;
    public float maxSize = 1.25f;
    
    public Vector3 area;
    public Color[] fireworkColors;
    
    private float timer = 0;
    private int nextFireworkIndex = 0;
    
    private void Awake()
    {
    	timer = Random.Range(minDelay, maxDelay);
        // fireworkSprites must be assigned before Awake, because its Length is read here.
        fireworkActive = new bool[fireworkSprites.Length];
        for (int count = 0; count < fireworkSprites.Length; ++count)
        {
            fireworkSprites[count].renderer.enabled = false;
            fireworkActive[count] = false;
        }
    }
    
    // Update is called once per frame
    private void Update ()
    {
        if (fireworkSprites.Length == 0)
        {
            return;
        }
        timer -= Time.deltaTime; 
        if (timer < 0)
        {
            ResetTimer();
            StartCoroutine(PlayFirework());
        }     
    } 
    
    private IEnumerator PlayFirework()
    {
        var index = nextFireworkIndex;
        // If the slot is still showing, this waits one frame and then uses the slot anyway.
        if (fireworkActive[index])
        { 
            yield return 1;
        }
        fireworkActive[index] = true;
        var firework = fireworkSprites[index];
        firework.renderer.enabled = true;
        if (fireworkColors.Length > 0)
        {
            firework.color = fireworkColors[Random.Range(0, fireworkColors.Length)];
        }
        // Each axis is offset by up to plus or minus area, so area holds half the box size, which
        // is why the gizmo draws area*2.
        firework.transform.position = new Vector3(transform.position.x + Random.Range(-area.x, area.x), transform.position.y + Random.Range(-area.y, area.y), transform.position.z + Random.Range(-area.z, area.z));
        var size = Random.Range(minSize, maxSize);
        firework.transform.localScale = new Vector3(size, size, 1);
        
        nextFireworkIndex++;
        if (nextFireworkIndex >= fireworkSprites.Length)
        {
            nextFireworkIndex = 0;
        }
        
        var anim = firework.GetComponent<tk2dSpriteAnimator>();
        if (anim != null)
        {
            anim.Play();
            // Waits about one pass of the current clip, which is its frame count divided by its
            // fps.
            yield return new WaitForSeconds(anim.CurrentClip.frames.Length/anim.CurrentClip.fps);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        fireworkActive[index] = false;
        firework.renderer.enabled = false;
    }
    
    private void ResetTimer()
    {
        timer = Random.Range(minDelay, maxDelay);
    }
    
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(transform.position, area*2);
    }
}
