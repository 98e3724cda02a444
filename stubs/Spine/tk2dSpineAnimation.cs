// Stand-in for spine-tk2d's tk2dSpineAnimation: plays the named clip (loop, speed) on the engine's frame through its AnimationState.
using UnityEngine;

public class tk2dSpineAnimation : MonoBehaviour
{
	public string animationName;
	public bool loop;
	public float animationSpeed = 1f;
	public Spine.AnimationState state;

	void Awake()
	{
		state = new Spine.AnimationState();
	}

	void Update()
	{
		// A new name (or the same one after ClearAnimation) starts its clip from the beginning.
		if (animationName != state.animationName)
		{
			state.SetAnimation(animationName, loop);
		}
		state.loop = loop;
		state.Update(Time.deltaTime * animationSpeed);
	}
}
