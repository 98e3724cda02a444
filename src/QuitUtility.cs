/*
 * Static wrapper around Unity's Application.Quit for closing the application.
 */
using UnityEngine;

public static class QuitUtility
{
	public static void Quit()
	{
		Application.Quit();
	}
}
