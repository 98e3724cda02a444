/*
 * Debug scene that lists every character data model in a scrolling list. When a row is pressed, it
 * fills text fields with that character's stats and loads its model, avatar and picture prefabs.
 * Start waits for the online-ready initialization state before Init fetches the characters. The
 * list index doubles as the row button's Id, which the press callback parses back to find the
 * character. Private animation methods play named clips on the loaded creature prefab, and
 * OnDestroy tears down the separate list object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CreaturesDebugController : SceneController
{
    [SerializeField]
    private ScrollableList _creaturesScrollableList;

    [SerializeField]
    private Camera _listCamera;

    [SerializeField]
    private GameObject _listGameObject;

    [SerializeField]
    private tk2dTextMesh _creatureIdText;

    [SerializeField]
    private tk2dTextMesh _creatureNameText;

    [SerializeField]
    private tk2dTextMesh _creatureSkillText;

    [SerializeField]
    private tk2dTextMesh _creatureTypeText;

    [SerializeField]
    private tk2dTextMesh _creatureRarityText;

    [SerializeField]
    private tk2dTextMesh _creaturePowerText;

    [SerializeField]
    private tk2dTextMesh _creaturePriceText;

    [SerializeField]
    private tk2dTextMesh _creatureMaxLevelText;

    [SerializeField]
    private PrefabProxy _creaturePrefabProxy;

    [SerializeField]
    private PrefabProxy _avatarPrefabProxy;

    [SerializeField]
    private PrefabProxy _picturePrefabProxy;

    private bool _isDestroyed = false;

    private Dictionary<string, int> _levelCollectedCount = new Dictionary<string, int>();
    private Dictionary<string, int> _levelTotalCount = new Dictionary<string, int>();

    /// <summary>
    /// Filled in the order the data model dictionary enumerates, so a row index is a position in
    /// this list.
    /// </summary>
    private List<CharacterDataModel> _creaturesList;

    private void Start()
    {
        _creaturesList = new List<CharacterDataModel>();

        // Init runs only once the initialization manager reports the online-ready state.
        InitializationManager.instance.ExecuteOnState(InitializationManager.State.OnlineReady, () =>
        {
            Init();
        });
    }

    public override void OnBackButton()
    {
        SceneTransitionManager.PushToScene(AppConfig.defaultScene);
    }

    private void Init()
    {
        DataModelQueue.GetAll<CharacterDataModel>((charactersDic) =>
        {
            foreach (var a in charactersDic.Values)
            {
                _creaturesList.Add(a);
            }
            // The configure callback is set before ReloadData is given the row count, and the
            // scene is flagged ready for transition only after the list is populated.
            _creaturesScrollableList.SetconfigureInstance(ConfigureCollectionInstance);
            _creaturesScrollableList.ReloadData(_creaturesList.Count);
            SceneTransitionManager.readyToTransitionIn = true;
        });
    }

    private void ConfigureCollectionInstance(Transform row, int i)
    {
        var item = row.GetComponent<CreatureItemBehaviour>();
        item.viewCamera = _listCamera;
        // The row index is stored as a string Id; for row 3 the Id is "3", which ButtonCallback
        // parses back to _creaturesList[3].
        item.Id = i.ToString();
        // The handler is removed before being added, so a reused row keeps a single
        // subscription.
        item.ButtonPressedEvent -= ButtonCallback;
        item.ButtonPressedEvent += ButtonCallback;
        item.Init(_creaturesList[i]);
    }

    private void ButtonCallback(tk2dButton source)
    {
        var characterDM = _creaturesList[int.Parse(source.Id)];
        _creatureIdText.text = characterDM.id;
        _creatureIdText.Commit();
        _creatureNameText.text = characterDM.name;
        _creatureNameText.Commit();
        // The skill name comes from the cached skill table, keyed by the first skill id as a
        // string.
        _creatureSkillText.text = CacheManager.skillDM[characterDM.skillId1.ToString()].name;
        _creatureSkillText.Commit();
        _creatureTypeText.text = characterDM.type.ToString();
        _creatureTypeText.Commit();
        _creatureRarityText.text = characterDM.rarity.ToString();
        _creatureRarityText.Commit();
        _creaturePowerText.text = characterDM.power.ToString();
        _creaturePowerText.Commit();
        _creaturePriceText.text = characterDM.price.ToString();
        _creaturePriceText.Commit();
        _creatureMaxLevelText.text = characterDM.maxLevel.ToString();
        _creatureMaxLevelText.Commit();
        // Asset names are built from the character id: for id "12" the three proxies load
        // Creature_12.prefab, Creature_12_Avatar.prefab and Creature_12_Picture.prefab from the
        // character's bundle.
        StartCoroutine(_creaturePrefabProxy.ChangeAssetCoroutine("Creature_" + characterDM.id + ".prefab", characterDM.bundleId));
        StartCoroutine(_avatarPrefabProxy.ChangeAssetCoroutine("Creature_" + characterDM.id + "_Avatar.prefab", characterDM.bundleId));
        StartCoroutine(_picturePrefabProxy.ChangeAssetCoroutine("Creature_" + characterDM.id + "_Picture.prefab", characterDM.bundleId));
    }

    private void PlayAnimation(string animationName, bool loop = true)
    {
        // Needs the creature prefab to have been loaded by ButtonCallback and to carry an
        // AnimationPlayer; loop defaults to true, so Idle repeats while the other buttons play
        // once.
        _creaturePrefabProxy.Prefab.GetComponent<AnimationPlayer>().PlayAnimation(animationName, loop);
    }

    private void IdleAnimationButton()
    {
        PlayAnimation("Idle");
    }

    private void FeedAnimationButton()
    {
        PlayAnimation("Feed", false);
    }

    private void PuckupAnimationButton()
    {
        PlayAnimation("Pickup", false);
    }

    private void PokeAnimationButton()
    {
        PlayAnimation("Poke", false);
    }

    private void WinAnimationButton()
    {
        PlayAnimation("Win", false);
    }

    private void JumpIn0AnimationButton()
    {
        PlayAnimation("Jump In_0", false);
    }

    private void JumpIn1AnimationButton()
    {
        PlayAnimation("Jump In_1", false);
    }
    
    private void FinalBlow0AnimationButton()
    {
        PlayAnimation("Final Blow_0", false);
    }

    private void FinalBlow1AnimationButton()
    {
        PlayAnimation("Final Blow_1", false);
    }

    private void FinalBlowHit0AnimationButton()
    {
        PlayAnimation("Final Blow Hit_0", false);
    }

    private void FinalBlowHit1AnimationButton()
    {
        PlayAnimation("Final Blow Hit_1", false);
    }

    void OnDestroy()
    {
        // The flag makes the popup callback reset and the list destruction happen at most once.
        if (!_isDestroyed)
        {
            PopupManager.ResetCallbacks();
            Destroy(_listGameObject);
            _isDestroyed = true;
        }
    }
}
