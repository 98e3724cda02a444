// Stand-in for 2D Toolkit's tk2dSprite, tk2dSlicedSprite and tk2dTiledSprite (the last two add their dimensions).
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
}
