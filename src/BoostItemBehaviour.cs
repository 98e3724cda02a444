using UnityEngine;

/// <summary>
/// A row of the boost list before a match: name, description and price of a boost, and whether
/// it is chosen. The setters go before Init. A press chooses or drops the boost for the match;
/// a boost the player cannot afford cannot be pressed.
/// </summary>
public class BoostItemBehaviour : UIButton
{
	[SerializeField]
	private tk2dTextMesh _nameTextMesh;

	[SerializeField]
	private tk2dTextMesh _descriptionTextMesh;

	[SerializeField]
	private tk2dTextMesh _priceTextMesh;

	[SerializeField]
	private GameObject _selectedMark;

	private bool _isSelected;

	public string ItemId { get; set; }

	public string ItemName { get; set; }

	public string ItemDescription { get; set; }

	public Boost.BoostType ItemType { get; set; }

	public override void Start()
	{
		base.Start();
		ButtonPressedEvent += OnBoostPressed;
	}

	public void Init(int price, bool enoughCurrency, bool isSelected)
	{
		_nameTextMesh.text = ItemName;
		_nameTextMesh.Commit();
		_descriptionTextMesh.text = ItemDescription;
		_descriptionTextMesh.Commit();
		_priceTextMesh.text = price.ToString();
		_priceTextMesh.color = enoughCurrency ? Color.white : Color.grey;
		_priceTextMesh.Commit();
		_isSelected = isSelected;
		_selectedMark.SetActive(isSelected);
		collider.enabled = enoughCurrency;
	}

	private void OnBoostPressed(tk2dButton source)
	{
		_isSelected = !_isSelected;
		_selectedMark.SetActive(_isSelected);
		if (_isSelected)
		{
			Singleton<MatchManager>.instance.AddBoostItemToCurrentList(ItemType);
		}
		else
		{
			Singleton<MatchManager>.instance.RemoveBoostItemToCurrentList(ItemType);
		}
	}
}
