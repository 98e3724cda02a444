// Stand-in for 2D Toolkit's tk2dTextMesh: holds text and colour; Commit builds no mesh.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	private string _text = "";

	[SerializeField]
	private Color _color = Color.white;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public float Alpha
	{
		get { return _color.a; }
		set { _color.a = value; }
	}

	/// <summary>
	/// Applies the changed text and colour to the mesh; there is no mesh here.
	/// </summary>
	public void Commit()
	{
	}
}
