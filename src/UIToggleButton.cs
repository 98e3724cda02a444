using UnityEngine;

/// <summary>
/// A check button of a list row: the selected mark shows while the row is selected.
/// </summary>
public class UIToggleButton : MonoBehaviour
{
	[SerializeField]
	private GameObject _selectedMark;

	public void SelectButton(bool selected)
	{
		_selectedMark.SetActive(selected);
	}
}
