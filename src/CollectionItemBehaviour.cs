/*
 * Renders one row of the collection: a shelf with up to four character slots, a progress bar, a
 * reward counter or check, and optional top and bottom decorations. The collection controller
 * drives each reuse in order: ResetElements clears the row, SetCreature fills slots from index 0
 * upward, SetCamera wires a slot's input once, FinishRow picks the shelf sprite and centres the
 * filled slots, and SetProgress shows the owned count. monstersCount and _characterDm are the
 * state these calls share, so ResetElements has to come first because SetCreature only adds to the
 * count. Clicking a slot opens a result popup for that slot's character.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectionItemBehaviour : MonoBehaviour
{
    [SerializeField] private GameObject _progressContainer;
    [SerializeField] private GameObject _rewardsContainer;
    
    [SerializeField] private UIBar _progressBar;
    [SerializeField] private tk2dTextMesh _rewardQuantity;
    [SerializeField] private tk2dTextMesh _name;
    [SerializeField] private tk2dSprite _rewardIcon;
    
    [SerializeField] private GameObject _rewardCheck;
    [SerializeField] private GameObject _newMessage;

    [SerializeField] private tk2dTiledSprite _shelf;
    
    [SerializeField] private GameObject _topGameObject;
    [SerializeField] private GameObject _bottomGameObject;

    [SerializeField] private tk2dTextMesh _playerRank;
    [SerializeField] private tk2dTextMesh _playerLevel;
    
    private Dictionary<string, string> _textStrings;
    [SerializeField] private tk2dTextMesh _titleText;

    /// <summary>
    /// Rows hold at most four characters; the slot index comes from the controller's running count.
    /// </summary>
    [SerializeField] private RaritySlotBehaviour[] _raritySlotBehaviour = new RaritySlotBehaviour[4];
    [SerializeField] private Transform[] _slotsTransform = new Transform[4];

    private CharacterDataModel[] _characterDm = new CharacterDataModel[4];
    private int monstersCount = 0;

    /// <summary>
    /// Layout in local units: each slot is 100 wide with a 60 gap, so slot centres are 160 apart
    /// around x = 0.
    /// </summary>
    private float middlePosition = 0f;
    private float deltaPosition = 60f;
    private float boxWidth = 100f;

    /// <summary>
    /// ResetElements does not clear this, so camera wiring carries over when a row is reused.
    /// </summary>
    private bool[] _cameraSetted = new bool[4];
    /// <summary>
    /// Rows cycle through these three shelf sprites by row index modulo 3.
    /// </summary>
    private string[] _shelfNames = new string[] {
        "CollectionShelf_0",
        "CollectionShelf_1",
        "CollectionShelf_2"
    };

    public bool[] cameraSetted
    {
        get{return _cameraSetted;}
    }

    void Awake()
    {
        this._textStrings = new Dictionary<string, string>();
        // Must run before the title lookup below, because it fills _textStrings.
        OnLocalize();

        ResetElements();

        // Initialize Player info in Collection

        this._playerLevel.text = "" + UserProfileManager.instance.UserProfile.level;
        this._playerRank.text  = UserProfileManager.instance.UserProfile.playerTitle
                               + " " + UserProfileManager.instance.UserProfile.playerRank;
        this._playerLevel.Commit();
        this._playerRank.Commit();

        this._titleText.text = this._textStrings["ui_collection_title"];
        this._titleText.Commit();
    }

    public void ResetElements ()
    {
        StopAllCoroutines();
    	monstersCount = 0;
        // A fresh array drops characters left over from the row's previous use.
        this._characterDm = new CharacterDataModel[4];
        _progressContainer.SetChildrenActiveRecursively(false);
        _rewardsContainer.SetChildrenActiveRecursively(false);
        _topGameObject.SetChildrenActiveRecursively(false);
        _bottomGameObject.SetChildrenActiveRecursively(false);
        _shelf.gameObject.SetChildrenActiveRecursively(false);

        foreach (var rb in _raritySlotBehaviour)
        {
            rb.ResetElements();
            rb.gameObject.SetChildrenActiveRecursively(false);
        }

        // Total 1 with value 0 leaves the bar empty until SetProgress runs.
        _progressBar.TotalBarValue = 1;
        _progressBar.SetValue(0);
    }

    private void OnLocalize ()
    {
        _textStrings.Add("ui_collection_rank",	     LocalizationManager.instance.Get("ui_collection_rank"));
        _textStrings.Add("ui_collection_title",	     LocalizationManager.instance.Get("ui_collection_title"));
    }

    public void SetCreature(int monsterIndex, CharacterDataModel characterDm)
    {
        monstersCount += 1;
        this._characterDm[monsterIndex] = characterDm;
        _raritySlotBehaviour[monsterIndex].gameObject.SetChildrenActiveRecursively(true);
        _raritySlotBehaviour[monsterIndex].ResetElements();
        // The coroutine runs on this row, so StopAllCoroutines in ResetElements also cancels a
        // slot's pending load when the row is reused.
        StartCoroutine(_raritySlotBehaviour[monsterIndex].InitCreature(characterDm));
    }

    public void SetCamera(Camera camera, UIDraggableCamera draggableCamera, int index)
    {
        UIButton uiButton = _raritySlotBehaviour[index].MainButton;
        uiButton.viewCamera = camera;

        UIDragCamera uiDragCamera = _raritySlotBehaviour[index].MainCamera;
        uiDragCamera.draggableCamera = draggableCamera;

        _cameraSetted[index] = true;
    }

    /// <summary>
    /// Fills the bar with owned/total. A single-character row stops after the bar and shows no
    /// reward. Otherwise a complete row shows the check, and an incomplete one shows total - 1, for
    /// example "3x" for a four-character row. Reads _characterDm[0], so it needs at least one
    /// filled slot, which the controller guarantees.
    /// </summary>
    public void SetProgress(int currentNumberOfCreatures, int totalNumberOfCreatures, int maxCharacterLevel)
    {
        _progressContainer.SetChildrenActiveRecursively(true);

        _progressBar.TotalBarValue = totalNumberOfCreatures;
        _progressBar.SetValue(currentNumberOfCreatures);

        if (totalNumberOfCreatures == 1)
        {
            return;
        }

        _rewardsContainer.SetChildrenActiveRecursively(true);

        bool isRowComplete = (currentNumberOfCreatures == totalNumberOfCreatures);

        _rewardCheck.SetChildrenActiveRecursively(isRowComplete);
        _rewardQuantity.gameObject.SetChildrenActiveRecursively(!isRowComplete);

        if (!isRowComplete)
        {
            _rewardQuantity.text = (totalNumberOfCreatures - 1) + "x";
            _rewardQuantity.Commit();
        }

        // New tag shows when the row's first character unlocks at the highest normal level and
        // that level is not 1.
        _newMessage.SetChildrenActiveRecursively(
            maxCharacterLevel == _characterDm[0].unlockPlayerLevel
            && _characterDm[0].unlockPlayerLevel != 1
        );
    }

    public void FinishRow(int rowIndex)
    {
        _shelf.gameObject.SetChildrenActiveRecursively(true);
        // For example, row 4 uses CollectionShelf_1.
        int i = rowIndex % 3;
        _shelf.spriteId =_shelf.Collection.GetSpriteIdByName(_shelfNames[i]);

        if (monstersCount == 0)
        {
            return;
        }
        _name.text = _characterDm[0].name;
        _name.Commit();

        float initialPosition = 0f;
        // Centres n slots: situation = floor(n/2), minus 0.5 when n is even. With n = 3 that is 1,
        // giving positions -160, 0, 160; with n = 2 it is 0.5, giving -80, 80; with n = 1 the slot
        // sits at 0.
        float situation = monstersCount * 0.5f;

        situation = Mathf.Floor(situation);

        if (monstersCount % 2 == 0)
        {
            situation -= 0.5f;
        }
        
        initialPosition = middlePosition - situation * (boxWidth + deltaPosition);
                    
        
        float position = initialPosition;

        for (int monsterIndex = 0 ; monsterIndex < monstersCount ; ++monsterIndex)
        {
            Vector3 localPosition = _slotsTransform[monsterIndex].localPosition;
            _slotsTransform[monsterIndex].localPosition = new Vector3(position, localPosition.y, localPosition.z);
            position += deltaPosition + boxWidth;
        }
    }

    public void SetTopObject()
    {
        _topGameObject.SetChildrenActiveRecursively(true);
    }

    public void SetBottomObject()
    {
        _bottomGameObject.SetChildrenActiveRecursively(true);
    }

    // Open POPUP
    private void OnCreature1ClickCallback ()
    {
		// Each of the four button callbacks passes a fixed slot index 0–3.
		OnCreatureClickCallback(0);
    }

    private void OnCreature2ClickCallback ()
    {
		OnCreatureClickCallback(1);
    }

    private void OnCreature3ClickCallback ()
    {
		OnCreatureClickCallback(2);
    }

    private void OnCreature4ClickCallback ()
    {
		OnCreatureClickCallback(3);
    }

	private void OnCreatureClickCallback (int index)
	{
        // Opens the popup with the clicked slot's character id and marks it as opened from the
        // collection.
        PopupManager.ShowPopup(
            PopupDataModel.GachaResult(
                true, 
                _characterDm[index].id, 
                _characterDm[index].id, 
                GachaResultPopUpController.SetByScene.Collection
            ), 
            SceneTransitionManager.Scene.GachaResultPopUpScene
        );
	}
}
