/*
 * Holds a map's scene references and sizes its edges. InitializeBorders hands the map manager to
 * every visible border and bounce pre-border, and SetBordersSize scales them from the map
 * renderer's bounds: top and bottom pieces span the map width, left and right pieces span its
 * height, and all share one thickness. The getters expose the level array, the first level
 * transform and the UI sprite's collection.
 */
using UnityEngine;

public class VisualMapBehaviour : MonoBehaviour
{
	#region Map data properties
	[SerializeField]
	private Transform FirstLevel;
	
	[SerializeField]
	private tk2dSprite uiSprite;

	[SerializeField]
	private VisualLevelBehaviour[] _visualLevels;
	
	[SerializeField]
	private EdgeVisibleBehaviour[] Borders;
	
	[SerializeField]
	private EdgeBounceBehaviour[] PreBorders;	
	#endregion
	
	#region Build Methods
	/// <summary>
	/// Initializes the borders.
	/// </summary>
	/// <param name='mapManagerInstance'>
	/// Map manager instance.
	/// </param>
	public void InitializeBorders(MapManager mapManagerInstance)
	{
		foreach(EdgeVisibleBehaviour border in Borders)
		{
			border.Init(mapManagerInstance);
		}
		
		foreach(EdgeBounceBehaviour preBorder in PreBorders)
		{
			preBorder.Init(mapManagerInstance);
		}
	}
	
	#endregion
	
	#region GetPublicProperties
	/// <summary>
	/// Gets the levels array.
	/// </summary>
	/// <returns>
	/// The levels array.
	/// </returns>
	public VisualLevelBehaviour[] GetLevelsArray()
	{
		return _visualLevels;	
	}
	
	/// <summary>
	/// Gets the start level.
	/// </summary>
	/// <returns>
	/// The start level.
	/// </returns>
	public Transform GetStartLevel()
	{
		return FirstLevel;	
	}
	
	
	public tk2dSpriteCollectionData  GetRewardCollection()
	{
		return uiSprite.Collection;
	}
	
	#endregion
	
	/// <summary>
	/// Sets the borders area size.
	/// </summary>
	public void SetBordersSize()
	{
		// Bounds are read from this object's renderer in world units.
		float mapWidth = this.transform.renderer.bounds.size.x;
		float mapHeight = this.transform.renderer.bounds.size.y;
		// Thickness is 2.5% of the larger side; e.g. a 40 by 20 map gives 40 × 0.025 = 1, and a 20
		// by 40 map also gives 1.
		float borderSide = this.transform.renderer.bounds.size.y * 0.025f;

		if(mapWidth > mapHeight)
		{
			borderSide = this.transform.renderer.bounds.size.x * 0.025f;
		}

		//Size for Borders
		foreach(EdgeVisibleBehaviour border in Borders)
		{
			if(border._borderSide == EdgeVisibleBehaviour.BorderSide.TopBorder || border._borderSide == EdgeVisibleBehaviour.BorderSide.BottomBorder)
			{
				// Only x and y are given, so the z scale becomes 0.
				border.transform.localScale = new Vector3(mapWidth, borderSide);
			}

			if(border._borderSide == EdgeVisibleBehaviour.BorderSide.RightBorder || border._borderSide == EdgeVisibleBehaviour.BorderSide.LeftBorder)
			{
				border.transform.localScale = new Vector3(borderSide, mapHeight);
			}
		}

		//Size for PreBorders
		foreach(EdgeBounceBehaviour preBorder in PreBorders)
		{
			// Pre-borders are scaled the same way as borders, matched by their own side enum.
			if(preBorder._borderSide == EdgeBounceBehaviour.BorderSide.TopBounce || preBorder._borderSide == EdgeBounceBehaviour.BorderSide.BottomBounce)
			{
				preBorder.transform.localScale = new Vector3(mapWidth, borderSide);
			}
			
			if(preBorder._borderSide == EdgeBounceBehaviour.BorderSide.LeftBounce || preBorder._borderSide == EdgeBounceBehaviour.BorderSide.RightBounce)
			{
				preBorder.transform.localScale = new Vector3(borderSide, mapHeight);
			}
		}
	}
}
