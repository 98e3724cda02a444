/*
 * Handles Back presses, both clicks and Escape while UIBlocker is not blocking input. Presses
 * within 0.75 seconds of the last accepted one are dropped. If alternateTarget is set it gets an
 * OnBackButton message. Otherwise the scene stack is popped, and when PopScene returns false with
 * no popup showing, a quit confirmation appears. The popup's title and text are looked up at Start
 * and kept in a static dictionary shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackButton : MonoBehaviour
{
    public GameObject alternateTarget;
    private bool hiddenOnTutorial = false;

    private static Dictionary<string, string> _textStrings;

    private float lastClickTime = 0;

	private void Start()
	{
        // Recreated on every Start; ConfirmQuitApplication reads from it, so it needs some
        // instance's Start to have run first.
        _textStrings = new Dictionary<string, string>();
        OnLocalize();
    }

    void OnClick()
    {
        if(Time.time - lastClickTime < 0.75f) {
            return;
        }
        lastClickTime = Time.time;

        if (alternateTarget)
        {
            // RequireReceiver makes Unity log an error if nothing on the target handles
            // OnBackButton.
            alternateTarget.SendMessage("OnBackButton", SendMessageOptions.RequireReceiver);
        }
        else
        {
            // With nothing to go back to (the first scene) and no popup open (the popup reads the key
            // itself), Back asks to quit.
            if (!SceneTransitionManager.PopScene())
            {
                if (PopupManager.CurrentPopupDM == null)
                    ConfirmQuitApplication();
            }
        }
    }

    private void OnLocalize()
    {
        _textStrings.Add("ui_quit", LocalizationManager.instance.Get("ui_quit"));
        _textStrings.Add("ui_home_really_quit", LocalizationManager.instance.Get("ui_home_really_quit"));
    }

    public static void ConfirmQuitApplication()
    {
        PopupDataModel data = PopupDataModel.CancelOk(_textStrings["ui_quit"], _textStrings["ui_home_really_quit"], delegate { QuitUtility.Quit(); }, null);
        PopupManager.ShowPopup(data);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !UIBlocker.IsBlockingInput())
        {
            OnClick();
        }
    }
}
