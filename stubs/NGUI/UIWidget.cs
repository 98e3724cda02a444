// Stand-in for NGUI's UIWidget, UISprite, UILabel and UITexture: widgets holding colour, alpha, pivot, depth and their
// sprite, text or material; no geometry is built.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Center
	}

	[SerializeField]
	private Color mColor = Color.white;

	[SerializeField]
	private Pivot mPivot = Pivot.Center;

	[SerializeField]
	private int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>
	/// Sizes the widget to its texture's pixels; there is no texture here.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}
}

public class UISprite : UIWidget
{
	[SerializeField]
	private UIAtlas mAtlas;

	[SerializeField]
	private string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>
	/// The atlas entry named spriteName; setting it sets spriteName.
	/// </summary>
	public UIAtlas.Sprite sprite
	{
		get { return (mAtlas != null) ? mAtlas.GetSprite(mSpriteName) : null; }
		set { mSpriteName = (value != null) ? value.name : ""; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField]
	private UIFont mFont;

	[SerializeField]
	private string mText = "";

	public UIFont font
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}

public class UITexture : UIWidget
{
	[SerializeField]
	private Material mMaterial;

	public Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}
}
