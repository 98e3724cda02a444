namespace AnimationOrTween
{
	/// <summary>
	/// When to start playback of the tween or playback of animations.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// No explicit values, so inserting a member shifts later ones and changes serialized
		/// integers.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
	}
}
