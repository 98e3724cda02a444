/*
 * Shows a character's skill gauge next to its avatar and runs a timed cooldown on it. For user
 * characters, Init sizes the bar from the skill's matchToAct value in CacheManager.skillDM and
 * colors it by piece type. Enemy characters, and characters whose skill id is 0, get a hidden bar.
 * Callers fill the gauge with SetSkillPoints or ForceFullGauge and then call StartCoolDown. Update
 * then drains the bar over five seconds until the SimpleTimer added in Awake fires
 * CoolDownCallback, which empties the bar and restores its color.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UICharacterSkill : MonoBehaviour
{
	private const int _coolDownDuration = 5;

    [SerializeField]
    private UIBar _bar;
    [SerializeField]
    private SpriteProxy _characterAvatar;
    [SerializeField]
    private tk2dSprite _explosionAnimation;
    [SerializeField]
    private Animation _avatarAnimation;

    private PieceBaseBehaviour.PieceType _type;
    private SimpleTimer _coolDownTimer;
    private bool _coolDown;
    private float _time;
    private float _coolDownVelocity;
    private int _skillId;
    private int _bundleId;
    private string _assetName;
    private string _characterId;

    public bool CoolDown { get { return _coolDown; } }
    public int SkillId { get { return _skillId; } }

    void Awake()
	{
		// Awake creates the timer once; StartCoolDown restarts it and CoolDownCallback stops it.
		_coolDownTimer = gameObject.AddComponent<SimpleTimer>();
		_coolDownTimer.SetTimer(_coolDownDuration, CoolDownCallback, false);
	}

    void Update()
    {
		if(_coolDown)
		{
			_time+= Time.deltaTime;
			
			// Linear drain from full to empty: with TotalBarValue 10 and _time 2.5, this gives 10
			// * (1 - 0.5) = 5. The int cast truncates toward zero.
			int score = (int)(_bar.TotalBarValue * (1 - (_time/_coolDownDuration)));
			_bar.SetValue(score);
		}
    }

    public PieceBaseBehaviour.PieceType CharacterPieceType
    {
        get
        {
            return _type;
        }
    }

    public void Init(UserCharacter character)
    {
        _type = PieceBaseBehaviour.GetTypeById((int)character.characterDM.type);
        _characterId = character.characterDM.id;
        _skillId = character.characterDM.skillId1;
        _bundleId = character.characterDM.bundleId;
        _assetName = character.characterDM.AvatarAssetId;

		if(_skillId == 0)
		{
			_bar.gameObject.SetActive(false);
		}
		else
		{
			// The matchToAct value is turned into text and parsed, so it must print as a plain
			// integer or int.Parse throws.
			_bar.TotalBarValue = int.Parse(CacheManager.skillDM[(_skillId).ToString()].matchToAct.ToString());
			_bar.SetValue(0);
			SetBarColor();
		}

        StartCoroutine(LoadAvatarCoroutine());
    }

    public void Init(EnemyCharacter character)
    {
        _type = PieceBaseBehaviour.GetTypeById((int)character.characterDm.type);
        _characterId = character.characterDm.id;
        _skillId = character.characterDm.skillId1;
        _bundleId = character.characterDm.bundleId;
        _assetName = character.characterDm.AvatarAssetId;

        _bar.gameObject.SetActive(false);

        StartCoroutine(LoadAvatarCoroutine());
    }

    public void SetSkillPoints(int points)
    {
        _bar.SetValue(points);
    }

    public void StartCoolDown()
    {
        _coolDownVelocity = _bar.TotalBarValue / _coolDownDuration;
		
        _coolDown = true;
        _coolDownTimer.RestartTimer();
		_time = 0;
		
		// Grey marks the cooldown; CoolDownCallback puts the piece-type color back through
		// SetBarColor.
		_bar.SetBarColor(new Color(0.5f, 0.5f, 0.5f));
    }

    void SetBarColor()
    {
        _bar.SetBarColor(PieceBaseBehaviour.GetPieceTypeColor(_type));
    }

    public void StartAnimating()
    {
        if (_avatarAnimation != null)
        {
            _avatarAnimation.Play();
        }
        _explosionAnimation.gameObject.SetActive(true);
    }

    public void StopAnimating()
    {
        if (_avatarAnimation != null)
        {
            _avatarAnimation.Stop();
            // Rewinds the ready clip and undoes the scale and rotation it left, so the next
            // StartAnimating begins from rest.
            _avatarAnimation["Anim_AvatarReady"].time = 0;
            _avatarAnimation.transform.localScale = Vector3.one;
            _avatarAnimation.transform.rotation = Quaternion.identity;
        }
        _explosionAnimation.transform.localScale = new Vector3(1, 1, 1);
        _explosionAnimation.transform.rotation = Quaternion.identity;
        _explosionAnimation.gameObject.SetActive(false);
    }

    private void CoolDownCallback()
    {
        _bar.SetValue(0);
        // Clearing the flag stops Update from draining the bar any further.
        _coolDown = false;
        SetBarColor();
        _coolDownTimer.StopTimer();
    }

    private IEnumerator LoadAvatarCoroutine()
    {
        while (SessionManager.instance.connectedState != SessionManager.ConnectedState.Connected)
        {
            yield return 0;
        }

        // Waits one frame per poll, first for the session to connect and then for the proxy's
        // asset to be ready.
        _characterAvatar.ChangeAsset(_assetName, _bundleId);
        while (!_characterAvatar.AssetReady)
            yield return 0;
    }

    public void ReloadAvatar()
    {
        // Clears the proxy before loading the same asset again.
        _characterAvatar.ResetProxy();
        StartCoroutine(LoadAvatarCoroutine());
    }

    public void ForceFullGauge()
    {
        _bar.SetValue(_bar.TotalBarValue);
    }
}
