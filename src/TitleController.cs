/*
 * Title scene. Awake shows version details and the splash loading screen and registers Router to
 * run once initialisation reaches OnlineReady. Every frame the scene shows the session's loading
 * text followed by 0 to 7 dots. Router hides the splash and then goes home if both tutorial flags
 * are done; otherwise it fades to black and starts the tutorial.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class TitleController : SceneController
{
    /// <summary>
    /// Static, so it survives scene reloads: each Awake after the first clears the loading popups
    /// and calls GoOnline again.
    /// </summary>
    private static bool gameInit = false;
    
    [SerializeField]
    private tk2dTextMesh _loadingLabel;

    [SerializeField]
    private GUIText _versionLabel;

    [SerializeField]
    private AudioClip _introSound;
    
    [SerializeField]
    private tk2dSprite _blackOverlay;

    private int _loadingPopupId = 0;
    
    private string _loadingText = string.Empty;
    private bool _startSplash = false;
    private float _count = 0f;
    
    
    /// <summary>
    /// The black overlay is activated at alpha 0 so RouterCoroutine can later fade it in.
    /// </summary>
    public override void Awake()
    {
        Extensions.SetChildrenActiveRecursively(_blackOverlay.gameObject, true);
        _blackOverlay.Alpha = 0;
        SceneTransitionManager.readyToTransitionIn = true;
        if (gameInit)
        {
            LoadingPopupManager.ClearAllLoadingPopups();
            Singleton<InitializationManager>.instance.GoOnline();
        }
        gameInit = true;

        _versionLabel.text = 
            AppConfig.platform.ToString() + "\n" +
            AppConfig.clientVersion + "\n" +
                AppConfig.buildDate + "\n" +
                AppConfig.buildHash + "\n" +
                AppConfig.currentEnvironmentType.ToString();

        // Start Loading SplashScreen Dialog
        LoadingPopupManager.SplashLoadingScreenShowing();

        base.Awake();

        // The callback for the Booting state does nothing.
        Singleton<InitializationManager>.instance.ExecuteOnState(InitializationManager.State.Booting, () =>
        {
        });

        Singleton<InitializationManager>.instance.ExecuteOnState(InitializationManager.State.OnlineReady, Router);
    }

    public override void PlayBackgroundMusic()
    {
        AudioClip moonLitNightClip = Resources.Load(ResourcesPath.BgmSplash, typeof(AudioClip)) as AudioClip;
        Singleton<AudioManager>.instance.PlayMusic(moonLitNightClip, true);
    }

    void Start()
    {
        _startSplash = true;
    }

    /// <summary>
    /// _count grows by 4 each second, and (int)_count % 8 sets the dot count, so a full cycle of 0
    /// to 7 dots takes 2 seconds; at 0.8 seconds _count is 3.2, which gives three dots. _count
    /// keeps growing even before Start sets _startSplash.
    /// </summary>
    public override void Update()
    {
        base.Update();
        
        if (_startSplash)
        {
            UpdateTextString();
            
            string count = _loadingText;
            if (((int)_count % 8) == 1)
            {
                count += ".";
            }
            else if (((int)_count % 8) == 2)
            {
                count += "..";
            }
            else if (((int)_count % 8) == 3)
            {
                count += "...";
            }
            else if (((int)_count % 8) == 4)
            {
                count += "....";
            }
            else if (((int)_count % 8) == 5)
            {
                count += ".....";
            }
            else if (((int)_count % 8) == 6)
            {
                count += "......";
            }
            else if (((int)_count % 8) == 7)
            {
                count += ".......";
            }
            
            _loadingLabel.text = count;
            _loadingLabel.Commit();
        }
        _count += (Time.deltaTime * 4);
    }

    private void UpdateTextString ()
    {   
        string newString = Singleton<SessionManager>.instance.LoadingText;
        
        if (newString != _loadingText)
        {
            _loadingText = newString;
        }
    }

    /// <summary>
    /// Back on the title screen quits the app.
    /// </summary>
    public override void OnBackButton()
    {
        QuitUtility.Quit();
    }

    void Init()
    {
    }

    void InitUI()
    {
    }

    #region callbacks

    void Router()
    {
        StartCoroutine(RouterCoroutine());
    }

    /// <summary>
    /// The 0.5 second wait comes after the splash loading screen is hidden, and button presses are
    /// reset before any scene change. In the tutorial branch the overlay fades to alpha 1 over 0.5
    /// seconds, and the loop polls once a frame, so TutorialState.Start runs only once the screen
    /// is fully black.
    /// </summary>
    IEnumerator RouterCoroutine()
    {
        LoadingPopupManager.DisableSplashLoadingScreenShowing();
        
        yield return new WaitForSeconds(0.5f);

        Singleton<ButtonManager>.instance.ResetButtonPress();

        if (Singleton<UserProfileManager>.instance.TutorialDone && TutorialState.IsDone)
            {
                SceneTransitionManager.GoToHome();
            }
            else
            {
                Sequence overlaySeq = new Sequence();
                overlaySeq.Insert(0, HOTween.To(_blackOverlay, 0.5f, "Alpha", 1));
                overlaySeq.Play();
                while (!overlaySeq.isComplete)
                    yield return 0;
                TutorialState.Start();
            }
     }
    
    void GoToNextScene()
    {
       
    }
    #endregion
}
