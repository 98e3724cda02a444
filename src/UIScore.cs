using UnityEngine;

/// <summary>
/// A number shown in a text mesh, such as a score or a resource count.
/// </summary>
public class UIScore : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh _text;

	public void SetScore(int score)
	{
		_text.text = score.ToString();
		_text.Commit();
	}
}
