using UnityEngine;

/// <summary>
/// A prank item the player holds in a PVP round, bound to its button. Using it throws it at the
/// opponent: its icon shows while a projectile flies from the button to the opponent's panel.
/// The item's type travels to the opponent through MatchManager.SendItem, and the opponent's
/// PrankItemsHandler applies it there.
/// </summary>
public class PVPItemBase
{
	/// <summary>
	/// Values are the item ids of the data model (the item table's PVP items) and the server.
	/// </summary>
	public enum ItemType
	{
		None = 0,
		ColourBlindness = 101
	}

	private static PVPComponent _controller;

	private static GameObject _feedbackPrefab;

	private static UIPlayerBattleStats _opponent;

	private static tk2dSprite _icon;

	private UIPVPItemButton _button;

	private ItemType _type;

	public static void Init(PVPComponent controller, GameObject feedbackPrefab, UIPlayerBattleStats opponent, tk2dSprite icon)
	{
		_controller = controller;
		_feedbackPrefab = feedbackPrefab;
		_opponent = opponent;
		_icon = icon;
	}

	public void Setup(UIPVPItemButton button, ItemType type)
	{
		_button = button;
		_type = type;
	}

	public void UseItem()
	{
		Singleton<AudioManager>.instance.PlaySfx(_controller.AudioPVPItemSend);
		_icon.SetSprite("ItemIcon_" + _type.ToString());
		_icon.gameObject.SetActive(true);

		PVPFeedback projectile = ((GameObject)Object.Instantiate(_feedbackPrefab)).GetComponent<PVPFeedback>();
		projectile.transform.parent = _controller.transform.parent;
		projectile.Configure(_button.transform.position, _opponent.transform.position, 1f, 3000f, 1);
		Singleton<AudioManager>.instance.PlaySfx(_controller.AudioPVPItemProjectileSend);
		projectile.Play(_controller.HideIcon);
	}
}
