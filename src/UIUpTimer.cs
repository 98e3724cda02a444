/*
 * Shows elapsed time: it passes total time minus the given time, truncated toward zero, to the int
 * SetTimer.
 */
using UnityEngine;

[RequireComponent(typeof(CountDownTimer))]
public class UIUpTimer : UITimer
{
	
	protected override void SetTimer(float time)
	{
		SetTimer((int)(_totalTime - time));
	}
}
