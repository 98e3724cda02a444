/*
 * Shows a character's energy on one of four rarity-specific bars and loads its avatar. Init copies
 * the avatar asset data from the character, has InitBars pick the bar by rarity and fill it to the
 * total, then starts a coroutine that loads the avatar once the session is connected.
 * UpdateCurrentEnergy redraws that bar on each change, flashing alert colors at or below 30% of
 * the total and greying the avatar at zero. Start and InitBars share _started and _bar, so only
 * the chosen bar stays visible whichever of them runs first.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(DesaturationManager))]
public class UICharacterBar : MonoBehaviour
{
    private const float ALERT_PERCENTAGE = 0.3f;

    [SerializeField] private UIBar _barC;
    [SerializeField] private UIBar _barUC;
    [SerializeField] private UIBar _barR;
    [SerializeField] private UIBar _barSR;
    [SerializeField] private SpriteProxy _characterAvatar;

    private int _totalEnergy;
    private bool _started;
    private int _bundleId;
    private string _assetName;

    private Color _alertColor1 = new Color(1, 0.43529412f, 0);
    private Color _alertColor2 = Color.red;

    private string _characterId = string.Empty;
    private UIBar _bar;
    private DesaturationManager _desaturation;
    private tk2dSprite _characterAvatarSprite;

    private void Awake()
    {
        _desaturation = gameObject.GetComponent<DesaturationManager>();
        // The avatar's sprite that UpdateCurrentEnergy greys out, found as UICharacterAvatar finds its own.
        _characterAvatarSprite = _characterAvatar.GetComponent<tk2dSprite>();
    }

    /// <summary>
    /// Hides the rarity bars, except the one that InitBars already showed if Init ran before Start.
    /// </summary>
    private void Start()
    {
        _barC.gameObject.SetActive(_started && _barC == _bar);
        _barUC.gameObject.SetActive(_started && _barUC == _bar);
        _barR.gameObject.SetActive(_started && _barR == _bar);
        _barSR.gameObject.SetActive(_started && _barSR == _bar);
    }

    public void Init(int totalPower, UserCharacter character)
    {
        _bundleId = character.characterDM.bundleId;
        _assetName = character.characterDM.AvatarAssetId;
        _characterId = character.characterDM.id;

        InitBars(totalPower, character.characterDM.rarity);

        StartCoroutine(LoadAvatarCoroutine());
    }

    public void Init(int totalPower, EnemyCharacter character)
    {
        _bundleId = character.characterDm.bundleId;
        _assetName = character.characterDm.AvatarAssetId;
        _characterId = character.characterDm.id;

        InitBars(totalPower, character.characterDm.rarity);

        StartCoroutine(LoadAvatarCoroutine());
    }

    private void InitBars(int totalPower, CharacterDataModel.RarityType rarity)
    {
        SetBarByRarity(rarity);

        _totalEnergy = totalPower;
        _bar.SetBarColor(new Color(0.5294118f, 1, 0));
        _bar.EnableGlow(false);
        _bar.TotalBarValue = _totalEnergy;
        _bar.SetValue(_totalEnergy);
        _bar.gameObject.SetActive(true);

        _started = true;
    }

    public void UpdateCurrentEnergy(int energy)
    {
        // Returns quietly when InitBars has not yet chosen a bar.
        if (_bar == null)
            return;

        // With _totalEnergy 100 the threshold is 30.0, so energy 30 enters the alert branch and 31
        // does not. Even values use orange and odd values red, so consecutive energies alternate,
        // e.g. 30 orange, then 29 red.
        if (energy <= _totalEnergy * ALERT_PERCENTAGE && _started)
        {
            if (energy%2 == 0)
                _bar.SetBarColor(_alertColor1);
            else
                _bar.SetBarColor(_alertColor2);

            _bar.EnableGlow(true);
        }

        // Zero always passes the alert test above, which turns the glow on, so this branch turns
        // it back off before greying the avatar.
        if (energy <= 0)
        {
            _bar.EnableGlow(false);

            if(_desaturation.CanDesaturate)
                _desaturation.Desaturate(_characterAvatarSprite);
        }

        _bar.SetValue(energy);
    }

    private void SetBarByRarity(CharacterDataModel.RarityType rarity)
    {
        // A rarity matching no case leaves _bar as it was.
        switch (rarity)
        {
            case CharacterDataModel.RarityType.Common:
                _bar = _barC;
                break;
            case CharacterDataModel.RarityType.Uncommon:
                _bar = _barUC;
                break;
            case CharacterDataModel.RarityType.Rare:
                _bar = _barR;
                break;
            case CharacterDataModel.RarityType.SuperRare:
                _bar = _barSR;
                break;
        }
    }

    private IEnumerator LoadAvatarCoroutine()
    {
        // Yielding 0 waits one frame, so this polls every frame until connected, then requests the
        // asset and polls until it reports ready.
        while (SessionManager.instance.connectedState != SessionManager.ConnectedState.Connected)
        {
            yield return 0;
        }

        _characterAvatar.ChangeAsset(_assetName, _bundleId);
        while (!_characterAvatar.AssetReady)
            yield return 0;
    }
}
