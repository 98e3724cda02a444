namespace AnimationOrTween
{
	/// <summary>
	/// What to do with the game object once tweening is complete.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Follows the same -1, 0, 1 pattern as Direction.
		/// </summary>
		DisableAfterReverse	= -1,
		DoNotDisable		= 0,
		DisableAfterForward	= 1,
	}
}
