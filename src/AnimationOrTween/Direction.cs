namespace AnimationOrTween
{
	/// <summary>
	/// Tween, animation, or particle direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The sign of the value gives the direction; Toggle is zero.
		/// </summary>
		Reverse		= -1,
		Toggle		= 0,
		Forward		= 1,
	}
}
