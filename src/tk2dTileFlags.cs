using System;

/// <summary>
/// Flags on the PBTileMap that can be used at runtime.
/// </summary>
[Flags]
public enum tk2dTileFlags
{
	/// <summary>
	/// No flags set.
	/// </summary>
	None = 0,
	/// <summary>
	/// Flip the texture horizontally.
	/// </summary>
	FlipX = 1 << 24,
	/// <summary>
	/// Flip the texture vertically.
	/// </summary>
	FlipY = 1 << 25
}
