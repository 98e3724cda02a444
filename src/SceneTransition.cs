using UnityEngine;

/// <summary>
/// Base of the effects a scene object plays while its scene comes in or goes out. The scene's
/// SceneController drives the ones whose type matches the navigation: t runs 0 to 1 going out,
/// 1 to 0 coming in, so an effect ends where the object was placed.
/// </summary>
public class SceneTransition : MonoBehaviour
{
	public enum Type
	{
		None,
		Push,
		Pop,
		Overlay
	}

	public Type type = Type.Push;
	public float duration = 0.3f;

	public virtual void PrepareTransition()
	{
	}

	public virtual void UpdateTransition(float t)
	{
	}

	public virtual void EndTransition()
	{
	}
}
