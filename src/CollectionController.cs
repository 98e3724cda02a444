/*
 * Builds and shows the character collection as a scrolling list of shelves, with a filter that
 * switches between normal and special characters. Init waits for the online-ready state, fetches
 * every character, sorts them by unlock level (highest first) and then family id, and CreateList
 * turns each filtered set into rows with a null marker at each end. ReloadList picks the row list
 * for the current filter, updates the filter label and gives ConfigureCollectionInstance to the
 * scrollable list, which calls it for each row it shows. Update switches between two backgrounds
 * when the scroll position crosses a point set in ReloadList, and ModifyFilterButton moves to the
 * next filter and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class CollectionController : SceneController
 {
    /// <summary>
    /// Each entry is one shelf row of characters; index 0 and the last index hold null and render
    /// as the top and bottom objects.
    /// </summary>
    private List<List<CharacterDataModel>> _characterNormalList;
	private List<List<CharacterDataModel>> _characterSpecialList;
    private List<List<CharacterDataModel>> _currentCharacterList;
	/// <summary>
	/// Owned characters keyed by id; a row counts its owned characters by checking for their ids
	/// here.
	/// </summary>
	private Dictionary<string,CharacterDataModel> _characterHistory;

    [SerializeField] private ScrollableList _collectionScrollableList;
    [SerializeField] private GameObject _background1;
    [SerializeField] private GameObject _background2;
	[SerializeField] private tk2dTextMesh _filterText;
    
    /// <summary>
    /// Minimum number of rows after the leading null, so a short list still fills the screen with
    /// shelves.
    /// </summary>
    private const int _minShelfs = 4;
    /// <summary>
    /// Unlock level of the first normal character after the descending sort, so the highest one;
    /// stays -1 until CreateList runs for the normal filter.
    /// </summary>
    private int _maxCharacterLevel = -1;
    /// <summary>
    /// Scroll position that separates the two backgrounds; ReloadList sets it from the row size.
    /// </summary>
    private float _listHalfPosition = -1f;
    /// <summary>
    /// -1 means no position has been stored yet: the first ReloadList records the start position
    /// and later reloads scroll back to it.
    /// </summary>
    private float _listInitialPosition = -1f;
    private bool _currentlyInFirstHalf = true;

    private List<int> _bundleIds = new List<int>();

	private enum FilterType
	{
		Normal, Special
    }

    /// <summary>
    /// Enum member count, so ModifyFilterButton wraps around; with two members it alternates
    /// between them.
    /// </summary>
    private int _totalOfFilters = Enum.GetNames(typeof(FilterType)).Length;

	private FilterType _filter = FilterType.Normal;
    
    private void Start()
    {
        this._characterNormalList = new List<List<CharacterDataModel>>();
        
        // Init is deferred through this callback until the OnlineReady state, so it can read
        // character data and the user profile.
        InitializationManager.instance.ExecuteOnState(InitializationManager.State.OnlineReady, () =>
        {
            Init();
        });
    }

    public override void Update ()
    {
        base.Update();
        
        if (_collectionScrollableList.gameObject == null)
        {
            return;
        }

        // Positions greater than the half point count as the first half; the backgrounds are only
        // toggled when that answer changes, not on every frame.
        bool isInFirstHalf = _collectionScrollableList.GetPosition() > _listHalfPosition;
        if (_currentlyInFirstHalf != isInFirstHalf)
        {
            _background1.SetChildrenActiveRecursively(isInFirstHalf);
            _background2.SetChildrenActiveRecursively(!isInFirstHalf);
            _currentlyInFirstHalf = isInFirstHalf;
        }
    }
    
    private void Init ()
    {   
        //order result -> charactersDic
        DataModelQueue.GetAll<CharacterDataModel>((Dictionary<string, CharacterDataModel> charactersDic) =>
        {
            this._characterHistory = UserProfileManager.instance.UserProfile.characterHistory;
        
            // Highest unlock level first, ties ordered by family id ascending, so characters of
            // one family at the same level sit next to each other.
            List<CharacterDataModel> orderedCharacters = charactersDic.Values
                .OrderByDescending(character => character.unlockPlayerLevel)
                .ThenBy(character => character.FamilyId)
                .ToList();
            
            this._characterNormalList = CreateList(FilterType.Normal, orderedCharacters);
			this._characterSpecialList = CreateList(FilterType.Special, orderedCharacters);
            
            this.ReloadList();

            // The scene may transition in only after both row lists exist and the list has been
            // loaded.
            SceneTransitionManager.readyToTransitionIn = true;
        });
    }

	/// <summary>
	/// Filters the sorted characters, then groups them into rows: a new row starts at each
	/// evolution-1 character and at each special character, so special rows hold one character. For
	/// example, evolutions 1,2,3,1,2 give rows [1,2,3] and [1,2]. Disabled characters and
	/// characters above the user's level are skipped and do not close a row.
	/// </summary>
	private List<List<CharacterDataModel>> CreateList (FilterType filter, List<CharacterDataModel> characters)
	{
        var characterList = new List<CharacterDataModel>();
        var result = new List<List<CharacterDataModel>>();
        
	    switch (filter)
	    {

		    case FilterType.Special:

				characters = characters.FindAll(character => character.IsSpecial);
			    break;

            case FilterType.Normal:

                characters = characters.FindAll(character => !character.IsSpecial);

                if (characters.Count != 0)
                {
                    // The list is sorted by unlock level descending, so the first normal character
                    // has the highest level.
                    _maxCharacterLevel = characters[0].unlockPlayerLevel;
                }
			    break;

	    }

		// Leading null becomes the top object at row 0.
		result.Add(null);

        foreach (CharacterDataModel character in characters)
        {
			if (character.isEnabled)
			{

	            if (UserProfileManager.instance.UserProfile.level < character.unlockPlayerLevel)
	            {
	                continue;
	            }
	            _bundleIds.Add(character.bundleId);

	            if (character.evolution == 1 || character.IsSpecial)
	            {
	                // Closes the row being built before this character starts a new one; the check
	                // skips an empty first row.
	                if (characterList.Count > 0)
	                { 
	                    result.Add(characterList);
	                    characterList = new List<CharacterDataModel>();
	                }
	            }

	            characterList.Add(character);
			}
        }

        if (characterList.Count > 0)
        {
            result.Add(characterList);
        }

        // The count already includes the leading null, so padding stops at _minShelfs + 1. For
        // example, two rows give a count of 3, and two empty lists are added to reach four
        // shelves.
        for (int i = result.Count; i < _minShelfs + 1; ++i)
        {
            result.Add(new List<CharacterDataModel>());
        }

		// Trailing null becomes the bottom object.
		result.Add(null);

		return result;
	}
    private IEnumerator PreloadAssetBundles (List<int> ids)
    {
        yield return StartCoroutine(AssetBundleManager.instance.PreloadAssetBundles(ids));
    }

    private void ReloadList()
    {
        // The list is rebuilt from its start position, so the backgrounds go back to the
        // first-half state.
        _background1.SetChildrenActiveRecursively(true);
        _background2.SetChildrenActiveRecursively(false);
        _currentlyInFirstHalf = true;

        string textHere = string.Empty;
        switch (_filter)
        {
            case FilterType.Normal:
                textHere = LocalizationManager.instance.Get("metadata_character_type_normal");
                break;
            case FilterType.Special:
                textHere = LocalizationManager.instance.Get("metadata_character_type_special");
                break;
        }
        _filterText.text = textHere;
        _filterText.Commit();

        switch (_filter)
        {
            case FilterType.Special:
                _currentCharacterList = _characterSpecialList;
                break;
            case FilterType.Normal:
                _currentCharacterList = this._characterNormalList;
                break;
        }

        // A scroll position above -2.7 row heights counts as the first half in Update.
        this._listHalfPosition = -2.7f * this._collectionScrollableList.rowSize;
        _collectionScrollableList.SetconfigureInstance(ConfigureCollectionInstance);
        _collectionScrollableList.ReloadData(_currentCharacterList.Count);

        if (_listInitialPosition != -1f)
        {
            _collectionScrollableList.GotoPosition(_listInitialPosition);
        }
        else
        {
            _listInitialPosition = _collectionScrollableList.GetPosition();
        }
    }

    /// <summary>
    /// Called by the scrollable list for row index i. A null row is the top object at index 0 and
    /// the bottom object anywhere else, and neither gets a shelf or progress.
    /// </summary>
    private void ConfigureCollectionInstance(Transform row, int i)
    {
        CollectionItemBehaviour item = row.GetComponent<CollectionItemBehaviour>();
        
        item.ResetElements();
        
        if (_currentCharacterList[i] == null)
        {
            //if it is the first element, it is TopObject
            if (i == 0)
            {
                item.SetTopObject();
            }
            
            //if it is not the first element, it is BottomObject
            else
            {
                item.SetBottomObject();
            }

            return;
        }
        
        int monstersCount = 0;
        int numberOfOwnedCharacters = 0;

        foreach (var characterDm in _currentCharacterList[i])
        {
            item.SetCreature(monstersCount, characterDm);
            // cameraSetted survives ResetElements, so each slot of a reused row is wired to the
            // cameras only once.
            if (!item.cameraSetted[monstersCount])
            {
                item.SetCamera(
                    _collectionScrollableList.camera,
                    row.GetComponent<UIDragCamera>().draggableCamera,
                    monstersCount );
            }

            monstersCount++;
            if (_characterHistory.ContainsKey(characterDm.id))
            {
                numberOfOwnedCharacters++;
            }

        }

        // Runs for empty padding rows too, so they still show a bare shelf.
        item.FinishRow(i);

        // Progress appears only on rows with characters, never on padding rows.
        if (monstersCount != 0)
        {
            item.SetProgress(numberOfOwnedCharacters, monstersCount, _maxCharacterLevel);
        }
    }

    private void ModifyFilterButton()
    {
        // Next filter in declaration order, wrapping to the first after the last.
        _filter = (FilterType)(((int)_filter + 1) % _totalOfFilters);
        ReloadList();
    }
}
