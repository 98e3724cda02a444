/*
 * Drives a set of pop-up balloon buttons built on tk2dButton. Awake sets up each button to send a
 * message named Button plus its index back to this object, and the set starts hidden. Show plays
 * the appear animation forward and enables the colliders, making this the single active set after
 * hiding any other. Hide plays the animation backwards and disables the colliders. A click goes
 * through a ButtonN handler, which forwards the matching message to its target and then hides the
 * set.
 */
using UnityEngine;
using System.Collections;

public class BalloonButtonsBehaviour : MonoBehaviour
{
    private const string _buttonDownSprite = "BalloonButton_Selected";
    private const string _buttonUpSprite = "BalloonButton_Normal";
    /// <summary>
    /// The pressed sprite is the same as the up sprite, so only the down state looks different.
    /// </summary>
    private const string _buttonPressedSprite = "BalloonButton_Normal";

    private const float _scaleTime = 0;
    private const float _pressedWaitTime = 2;
    private const float _targetScale = 1.0f;

    private const string _animAppear = "BalloonButton_Appear";
    private const string _animTap = "BalloonButton_Tap";

    public enum State
    {
        Show, Hide
    }

    /// <summary>
    /// Indexes of Tkd2Button: the feed is the fourth, the one InventoryController.TutorialEnableFeedCreature waits on.
    /// </summary>
    public static class ButtonPosition
    {
        public const int Feed = 3;
    }

    [SerializeField] private Camera _viewCamera;

    [SerializeField] private AudioClip _buttonDownSound;
    [SerializeField] private AudioClip _buttonUpSound;
    [SerializeField] private AudioClip _buttonPressedSound;

    [SerializeField] private string[] _messages;
    [SerializeField] private GameObject[] _targets;
    [SerializeField] private GameObject[] _buttons;
    [SerializeField] private GameObject[] _pivots;
    [SerializeField] private tk2dButton[] _tkd2Buttons;

    [SerializeField] private AudioClip _sfxOpen;
    [SerializeField] private AudioClip _sfxClose;
    
    private State _buttonState;

    [SerializeField] private bool _autoHide = true;
    [SerializeField] private float _autoHideSeconds = 3;

    /// <summary>
    /// Static, so at most one set across all instances is open: Show hides whichever set was
    /// registered here.
    /// </summary>
    private static BalloonButtonsBehaviour _activeComponent = null;
    public static void CloseActiveComponent()
    {
        if (_activeComponent != null)
        {
            _activeComponent.Hide();    
        }
    }

    public State ButtonState
    {
        get { return _buttonState; }
    }

    public tk2dButton Tkd2Button(int index)
    {
        return _tkd2Buttons[index];
    }

    private void Awake()
    {
        SetButtons();
        _buttonState = State.Hide;
    }

    public void Show()
    {
        // If this set is itself the active one it is hidden here and then shown again below,
        // replaying the appear animation and both sounds.
        CloseActiveComponent();
        if (_buttonState == State.Hide)
        {
            _buttonState = State.Show;
            Singleton<AudioManager>.instance.PlaySfx(_sfxOpen);
            for (int i = 0; i < _buttons.Length; i++)
            {
                // _tkd2Buttons, _pivots, _targets and _messages are indexed in parallel with
                // _buttons, so each must be at least as long as it.
                _tkd2Buttons[i].gameObject.collider.enabled = true;
                _buttons[i].animation[_animAppear].speed = 1;
                // Speed 1 from time 0 plays the appear clip forward from its start.
                _buttons[i].animation[_animAppear].time = 0;
                _pivots[i].SetActive(true);
                _buttons[i].animation.Play(_animAppear);
            }
            _activeComponent = this;

            if (_autoHide)
            {
                // Hide does not cancel this timer; a timer from an earlier Show still calls Hide
                // when it fires, even after a later Show.
                StartCoroutine(AutoHideCoroutine());    
            }
        }
    }

    public void Hide()
    {
        if (ButtonState == State.Show)
        {
            _buttonState = State.Hide;
            Singleton<AudioManager>.instance.PlaySfx(_sfxClose);
            for (int i = 0; i < _buttons.Length; i++)
            {
                _tkd2Buttons[i].gameObject.collider.enabled = false;
                // Speed -1 starting at the clip's length plays the appear clip backwards, which
                // serves as the close animation.
                _buttons[i].animation[_animAppear].speed = -1;
                _buttons[i].animation[_animAppear].time = _buttons[i].animation[_animAppear].length;
                _buttons[i].animation.Play(_animAppear);
                // Pivots stay active so the reversed animation stays visible; only SetButtons
                // deactivates them.
                _pivots[i].SetActive(true);
            }
            _activeComponent = null;
        }
    }

    private IEnumerator AutoHideCoroutine()
    {
        yield return new WaitForSeconds(_autoHideSeconds);
        Hide();
    }

    private void ButtonClick(int i)
    {
        _buttons[i].animation.CrossFade(_animTap);
        // A null target or empty message skips sending, but the set still hides.
        if (_targets[i] != null && _messages[i] != string.Empty)
        {
            _targets[i].SendMessage(_messages[i]);
        }
        Hide();
        // Reopens the guard that the ButtonN handler closed, so the next click is accepted.
        enable = true;
    }

    /// <summary>
    /// One guard shared by all ButtonN handlers.
    /// </summary>
    bool enable = true;
    /// <summary>
    /// Called by name through the tk2dButton message set in SetButtons; handlers exist for indices
    /// 0 to 4, so a sixth button would send a message nothing here handles.
    /// </summary>
    private void Button0()
    {
        if (enable)
        {
            enable = false;
            ButtonClick(0);
        }
        
    }

    private void Button1()
    {
        if (enable)
        {
            enable = false;
            ButtonClick(1);
        }
    }

    private void Button2()
    {
        if (enable)
        {
            enable = false;
            ButtonClick(2);
        }
    }

    private void Button3()
    {
        if (enable)
        {
            enable = false;
            ButtonClick(3);
        }
    }

    private void Button4()
    {
        if (enable)
        {
            enable = false;
            ButtonClick(4);
        }
    }

    private void SetButtons()
    {
        for (int i = 0; i < _buttons.Length; i++)
        {
            _tkd2Buttons[i].viewCamera = _viewCamera;
            _tkd2Buttons[i].buttonDownSprite = _buttonDownSprite;
            _tkd2Buttons[i].buttonUpSprite = _buttonUpSprite;
            _tkd2Buttons[i].buttonPressedSprite = _buttonPressedSprite;
            _tkd2Buttons[i].buttonDownSound = _buttonDownSound;
            _tkd2Buttons[i].buttonUpSound = _buttonUpSound;
            _tkd2Buttons[i].buttonPressedSound = _buttonPressedSound;
            _tkd2Buttons[i].targetObject = gameObject;
            // Because targetObject is this gameObject, button i calls the matching ButtonN method
            // on this object.
            _tkd2Buttons[i].messageName = "Button" + i;
            _tkd2Buttons[i].targetScale = _targetScale;
            _tkd2Buttons[i].scaleTime = _scaleTime;
            _tkd2Buttons[i].pressedWaitTime = _pressedWaitTime;

            // Buttons start invisible and untouchable until Show.
            _pivots[i].SetActive(false);
            _tkd2Buttons[i].gameObject.collider.enabled = false;
        }
    }

    /// <summary>
    /// Changes only the camera; the other settings from SetButtons stay as they are.
    /// </summary>
    public void SetButtonsCamera(Camera camera)
    {
        for (int i = 0; i < _buttons.Length; i++)
        {
            _tkd2Buttons[i].viewCamera = camera;
        }
    }
}
