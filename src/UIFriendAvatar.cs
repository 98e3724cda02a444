/*
 * A map stage marker that shows up to four avatars stacked in frames and fans them out when
 * clicked. For the player's own marker, Init sets the player frame sprite, disables the button
 * collider and loads one thumbnail by profile id. Otherwise Init takes friend URLs, and the object
 * deactivates when there are none. OnClick toggles open and closed through HOTween position
 * sequences. The static _activeComponent tracks the open marker, so opening one first closes the
 * other and waits for that close to finish. Update closes the open marker on any press that does
 * not hit an object named "UIButton".
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class UIFriendAvatar : MonoBehaviour
{
    private const float _deltaEndPos = 50.0f;
    private const float _deltaInitPos = 4.5f;
    private const float _duration = 0.15f;
    private const int _maxAvatars = 4;

    [SerializeField]
    private List<GameObject> _frames;
    [SerializeField]
    private List<UIFriendImage> _avatars;
    [SerializeField]
    private UIButton _uiButton;
    /// <summary>
    /// Static, so it is shared by every marker. OpenComponent sets it when opening finishes, and
    /// CloseComponent clears it when closing finishes.
    /// </summary>
    private static UIFriendAvatar _activeComponent = null;

    private List<string> _avatarUrls;
    private int _totalAvatars;
    private bool _isOpen;

    private string _levelId;
    private bool _isPlayerAvatar;

    public bool IsOpen { get { return _isOpen;} }
    public bool IsPlayerAvatar { get {return _isPlayerAvatar;} set {_isPlayerAvatar = value;} }
    public string LevelId { get { return _levelId;} set {_levelId = value;} }

    private void Start()
    {
        SetInitPos();
        _isOpen = false;
    }

    public void Init(List<string> avatarUrls = null)
    {
        if(_isPlayerAvatar)
        {
            SetPlayerFrameImage();
            _uiButton.gameObject.collider.enabled = false;
            _avatarUrls = new List<string>();
            // The single entry is the profile id, not a URL; SetPlayerImage builds the thumbnail
            // endpoint from it.
            _avatarUrls.Add(Singleton<UserProfileManager>.instance.UserProfile.id);
            StartCoroutine(SetPlayerImage());
        }
        else
        {
            _avatarUrls = avatarUrls;
        }

        if(_avatarUrls != null)
            _totalAvatars = _avatarUrls.Count <= _maxAvatars ? _avatarUrls.Count : _maxAvatars;

        if (_totalAvatars <= 0)
            gameObject.SetActive(false);
    }

    public IEnumerator SetPlayerImage()
    {
        // The first _maxAvatars of _avatarUrls, as Init counts them, each in its place of _avatars and _frames.
        for(int count = 0; count < _avatarUrls.Count && count < _maxAvatars; count++)
        {
            // Each image is awaited in turn before its frame's renderer is enabled, so frames
            // appear one by one.
            string imgEndpoint = AppConfig.Server + "/user/" + _avatarUrls[count] + "/thumb";
            yield return StartCoroutine(_avatars[count].ChangeImageCoroutine(imgEndpoint));
            _frames[count].gameObject.renderer.enabled = true;
        }
        yield return 1;
    }
    
    public static void CloseActiveComponent()
    {
        // Runs the close on the open instance itself, which may not be the caller.
        if(_activeComponent != null)
            _activeComponent.StartCoroutine(_activeComponent.CloseComponent());
    }

    private IEnumerator CloseComponent()
    {
        yield return StartCoroutine(AnimateToInitPosition());
        _isOpen = false;
        _activeComponent = null;
    }

    private IEnumerator OpenComponent()
    {
        if(_activeComponent != null)
        {
            CloseActiveComponent();

            // Polls each frame until the other marker's CloseComponent has cleared the static
            // reference.
            while(_activeComponent != null)
                yield return 0;
        }

        yield return StartCoroutine(AnimateToEndPosition());
        _isOpen = true;
        _activeComponent = this;
    }

    private void SetInitPos()
    {
        // Stacks frame i diagonally at (4.5 * i, 4.5 * i), e.g. frame 2 at (9, 9), keeping its z.
        for(int i = 0; i < _frames.Count; i++)
            _frames[i].transform.localPosition = new Vector3(_deltaInitPos * i, _deltaInitPos * i, _frames[i].transform.localPosition.z);
    }

    private IEnumerator AnimateToInitPosition()
    {

        //Tween positions from EndPosition to InitPosition
        if(_totalAvatars > 1)
        {
            // Frames 1 and up are inserted at time 0, so they all slide back together over 0.15 s
            // while frame 0 stays put. Raising z by 1 undoes the -1 from AnimateToEndPosition.
            Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));

            // Iterate through all avatars and set everyone to local init position.
            for(int i = 1; i < _totalAvatars; i++)
            {
                seq.Insert(0f, HOTween.To(_frames[i].transform, _duration, new TweenParms().Prop("localPosition", new Vector3(_deltaInitPos * i, _deltaInitPos * i, _frames[i].transform.localPosition.z + 1)).Ease(EaseType.Linear)));
            }

            seq.Play();
            // Waits the tween duration rather than the sequence's completion.
            yield return new WaitForSeconds(_duration);
            
            if(_isPlayerAvatar)
            {
                animation.Play("AnimUI_Stage_Active");
            }
        }
    }

        private IEnumerator AnimateToEndPosition()
    { 
        if(_totalAvatars > 1)
        {
            // Stops any stage animation and resets the scale it may have changed before fanning
            // out.
            if(animation.isPlaying)
                animation.Stop();
            
            gameObject.transform.localScale = Vector3.one;
            // Setup all avatars to tween positions from initPosition to endPosition
            Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));

            // Frames move to the corners of a 50-unit square: frame 1 to (50, 0), frame 2 to (0,
            // 50), frame 3 to (50, 50). Each moves one z step forward, and frame 0 stays at the
            // origin.
            seq.Insert(0f, HOTween.To(_frames[1].transform, _duration, new TweenParms().Prop("localPosition", new Vector3(_deltaEndPos, 0, _frames[1].transform.localPosition.z - 1)).Ease(EaseType.Linear)));
            if(_totalAvatars > 2)
                seq.Insert(0f, HOTween.To(_frames[2].transform, _duration, new TweenParms().Prop("localPosition", new Vector3(0, _deltaEndPos, _frames[2].transform.localPosition.z - 1)).Ease(EaseType.Linear)));
            if(_totalAvatars > 3)
                seq.Insert(0f, HOTween.To(_frames[3].transform, _duration, new TweenParms().Prop("localPosition", new Vector3(_deltaEndPos, _deltaEndPos, _frames[3].transform.localPosition.z - 1)).Ease(EaseType.Linear)));

            seq.Play();

            yield return new WaitForSeconds(_duration);
        }
    }

    public IEnumerator Animate()
    {
        // Plays the pop animation to its end, then starts the active animation and returns after a
        // frame.
        animation.Play("AnimUI_StagePop");
        while(animation.isPlaying)
            yield return 0;

        animation.Play("AnimUI_Stage_Active");

        yield return 1;
    }

    private void SetPlayerFrameImage()
    {
        tk2dSprite sprite = _frames[0].GetComponent<tk2dSprite>();
        string frameName = "Map_PlayerFrameColor";
        // Looks the player frame sprite up by name and assigns it to frame 0.
        int spriteID = sprite.GetSpriteIdByName(frameName);
        sprite.spriteId = spriteID;

        //Hide other frames.
        for(int i = 1; i < _frames.Count; i++)
        {
            _frames[i].SetActive(false);
        }
    }
    
    private void OnClick()
    {
        if(_isOpen)
        {
            StartCoroutine(CloseComponent());
        }
        else
        {
            StartCoroutine(OpenComponent());
        }
    }

    private void Update()
    {
        if (UIBlocker.IsBlockingInput())
            return;
        
        // An open popup blocks closing only once the tutorial is done.
        if (PopupManager.PopupCount > 0 && TutorialState.IsDone)
            return;

        if(Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = _uiButton.viewCamera.ScreenPointToRay(Input.mousePosition);
            
            // Presses on an object named "UIButton" are left to OnClick; any other press closes
            // the open marker.
            if(Physics.Raycast(ray, out hit) && hit.collider.gameObject != null && hit.collider.gameObject.name == "UIButton")
                return; 
          
            CloseActiveComponent();
        }
    
        if(Input.touchCount == 1)
        {
            // Only the first frame of a single touch counts, the same rule as the mouse press
            // above.
            if(Input.GetTouch(0).phase == TouchPhase.Began)
            {
                RaycastHit hit;
                Ray ray = _uiButton.viewCamera.ScreenPointToRay(Input.GetTouch(0).position);
                
                if(Physics.Raycast(ray, out hit) && hit.collider.gameObject != null && hit.collider.gameObject.name == "UIButton")
                    return; 
                
                CloseActiveComponent();
            }      
        }
    }
}
