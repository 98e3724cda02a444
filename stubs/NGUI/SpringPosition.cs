// Stand-in for NGUI's SpringPosition: springs the local position to a target, then disables itself. It runs on Time.deltaTime;
// ignoreTimeScale is only held (the game never scales time).
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool ignoreTimeScale = false;

	/// <summary>
	/// Starts (or retargets) the spring on go.
	/// </summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPosition>();
		}
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled)
		{
			sp.enabled = true;
		}
		return sp;
	}

	/// <summary>
	/// Each frame the remaining distance shrinks by exp(-strength * dt); under a thousandth it snaps to the target.
	/// </summary>
	private void Update()
	{
		Vector3 position = transform.localPosition;
		position = Vector3.Lerp(target, position, (float)System.Math.Exp(-strength * Time.deltaTime));
		if ((position - target).sqrMagnitude < 0.001f * 0.001f)
		{
			position = target;
			enabled = false;
		}
		transform.localPosition = position;
	}
}
