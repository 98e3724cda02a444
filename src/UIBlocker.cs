using UnityEngine;
using System.Collections;

/// <summary>
/// Global input lock counted across callers; each StartBlockingInput needs one StopBlockingInput.
/// </summary>
public static class UIBlocker
{
	static bool pauseBlockingInput;

	static int blockingInputCount = 0;

	public static void StartBlockingInput()
	{
		blockingInputCount++;
	}

	public static void StopBlockingInput()
	{
		Singleton<WorkQueue>.instance.StartCoroutine(StopBlockingInputCoroutine());
	}

	static IEnumerator StopBlockingInputCoroutine()
	{
		// The release is held back a frame so a touch ending that frame does not reach buttons.
		yield return 0; //we wait one frame to avoid receiving buttons touch in the same frame the journey have stoped
		blockingInputCount--;
	}

	public static bool IsBlockingInput()
	{
		if(blockingInputCount > 0)
		   return true;

		return false;
	}

	public static bool IsPausedBlockingInput()
	{
		return pauseBlockingInput;
	}

	public static void PauseBlockingInput()
	{
		pauseBlockingInput = true;
	}

	public static void ContinueBlockingInput()
	{
		pauseBlockingInput = false;
	}
}
