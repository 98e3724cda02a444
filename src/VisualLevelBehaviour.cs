/*
 * Holds a game level id string on a scene object and returns it.
 */
using UnityEngine;

using static ServerUtilities;

public class VisualLevelBehaviour : MonoBehaviour
{
	public string GameLevelID;
	
	public void SetLevelID(string id)
	{
		GameLevelID = id;
	}
	
	public string GetGameLevelID()
	{
		return GameLevelID;
	}
}
