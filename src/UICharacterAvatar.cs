/*
 * Shows a character's avatar through a SpriteProxy. LoadAvatar stores an asset name and bundle id
 * and starts a coroutine that waits for the session to be connected, asks the proxy to change
 * asset, then waits until the proxy reports it ready. EnableColor switches desaturation of the
 * avatar sprite through the required DesaturationManager.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(DesaturationManager))]
public class UICharacterAvatar : MonoBehaviour 
{
	private const float _duration = 0.1f;
	[SerializeField]
	private SpriteProxy _characterAvatar;

    private int _bundleId;
	private string _assetName;

    private tk2dSprite _characterAvatarSprite;

	private DesaturationManager _desaturation;

	private int _layer;
	public int Layer 
	{
		get { return _layer; }
		set { _layer = value; }
	}

	private float _scale = 1;
	public float Scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	private void Awake()
	{
		this._desaturation = this.GetComponent<DesaturationManager>();
		this._characterAvatarSprite = this._characterAvatar.GetComponent<tk2dSprite>();
	}

	public void LoadAvatar(string assetName, int bundleId)
	{
		this._assetName = assetName;
		this._bundleId = bundleId;

		StartCoroutine(LoadAvatarCoroutine());
	}

	public void LoadAvatar(UserCharacter character)
	{
		LoadAvatar(character.characterDM.AvatarAssetId, character.characterDM.bundleId);
	}

	public void LoadAvatar(EnemyCharacter character)
	{
		LoadAvatar(character.characterDm.AvatarAssetId, character.characterDm.bundleId);
	}

	public void EnableColor(bool isColored)
	{
		if (isColored) {
			_desaturation.ResetSaturation();
		} else {
			_desaturation.Desaturate(_characterAvatarSprite);
		}
	}
	
	/// <summary>
	/// Polls once per frame; a second LoadAvatar before the first finishes starts another
	/// coroutine, and both read the most recently stored name and id when they reach ChangeAsset.
	/// </summary>
	private IEnumerator LoadAvatarCoroutine() {
		while (Singleton<SessionManager>.instance.connectedState != SessionManager.ConnectedState.Connected) {
			yield return 0;
		}
		
		_characterAvatar.ChangeAsset (_assetName, this._bundleId, false);
		
		while (!_characterAvatar.AssetReady) {
			yield return 0;
		}
	}
}
