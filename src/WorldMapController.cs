/*
 * World map scene. Once initialisation reaches OnlineReady, it unlocks up to three map buttons,
 * one for each entry in the profile's map history. Each unlocked button gets a white tint, an
 * enabled collider, a name from worldDm and a hidden lock. The button for the current map plays
 * its animation. The three click handlers store the chosen world id and push the map scene.
 */
using UnityEngine;
using System.Collections;

public class WorldMapController : SceneController
{
    bool _isDestroyed;

    [SerializeField]
    private tk2dSprite[] _buttonsArray;
    [SerializeField]
    private tk2dTextMesh[] _textArray;
    [SerializeField]
    private GameObject[] _lockArray;

	void Start () {
        Singleton<InitializationManager>.instance.ExecuteOnState(InitializationManager.State.OnlineReady, () => Init());
	}

    void Init()
    { 
        StartCoroutine(InitializeWorldMap());
    }
    /// <summary>
    /// Slots are filled in the order the mapHistory keys are enumerated, and the label comes from
    /// the slot number, not from the key: the second key fills slot 1 with the name of
    /// worldDm["2"]. The check stops after slot 2, so four keys still unlock only three buttons.
    /// After one frame InitUI lets the scene transition in.
    /// </summary>
    IEnumerator InitializeWorldMap()
    {
        int count = 0;
        foreach(string key in Singleton<UserProfileManager>.instance.UserProfile.mapHistory.Keys)
        {
            if(count > 2)
                break;
            _buttonsArray[count].color = Color.white;
            _buttonsArray[count].gameObject.collider.enabled = true;
            _textArray[count].text = CacheManager.worldDm[((int)(count+1)).ToString()].name;
            _textArray[count].Commit();
            _lockArray[count].SetActive(false);
            if(key == Singleton<UserProfileManager>.instance.UserProfile.mapLevelState.mapId)
            {
                _buttonsArray[count].gameObject.animation.Play();
            }
            count++;
        }
        yield return 1;
        InitUI();
    }
    void InitUI()
    {
        SceneTransitionManager.readyToTransitionIn = true;
    }

    private void GoToMapScene()
    {
        SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
    }
    
    #region interface_callbacks
    /// <summary>
    /// Each handler writes the same world id to both the profile's map state and MatchManager
    /// before changing scene.
    /// </summary>
    private void OnClickMap1()
    {
        Singleton<UserProfileManager>.instance.UserProfile.mapLevelState.mapId = CacheManager.worldDm["1"].id;
        Singleton<MatchManager>.instance.SelectedMapID = CacheManager.worldDm["1"].id;
        GoToMapScene();
    }
    
    private void OnClickMap2()
    {
        Singleton<UserProfileManager>.instance.UserProfile.mapLevelState.mapId = CacheManager.worldDm["2"].id;
        Singleton<MatchManager>.instance.SelectedMapID = CacheManager.worldDm["2"].id;
        GoToMapScene();
    }
    
    private void OnClickMap3()
    {
        Singleton<UserProfileManager>.instance.UserProfile.mapLevelState.mapId = CacheManager.worldDm["3"].id;
        Singleton<MatchManager>.instance.SelectedMapID = CacheManager.worldDm["3"].id;
        GoToMapScene();
    }
    #endregion

    private void OnDestroy()
    {
        if(!_isDestroyed)
        {
            _isDestroyed = true;
        }
	}
}
