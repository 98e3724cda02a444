/*
 * Applies newColor to the tk2d sprite and to a text mesh, if one is present, whenever the color
 * changes, by comparing it each frame against the last color applied.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class tk2dSpriteColorAnimator : MonoBehaviour 
{
	public Color newColor = Color.white;
	
    private tk2dBaseSprite sprite;
	private tk2dTextMesh textMesh;
	private Color previousColor;
	
	// Use this for initialization
	private void Start () 
	{
		sprite = GetComponent<tk2dBaseSprite>();
		textMesh = GetComponent<tk2dTextMesh>();
		previousColor = newColor;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if (newColor != previousColor)
		{
			previousColor = newColor;
			if (sprite != null)
			{
				sprite.color = newColor;
			}
			
			if (textMesh != null)
			{
				textMesh.color = newColor;
				// The text mesh needs Commit to rebuild with the new color.
				textMesh.Commit();
			}
		}
	}
}
