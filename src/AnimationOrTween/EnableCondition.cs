namespace AnimationOrTween
{
	/// <summary>
	/// What to do with the game object if it's currently disabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is zero, the default value of an unset field.
		/// </summary>
		DoNothing		= 0,
		EnableThenPlay	= 1,
	}
}
