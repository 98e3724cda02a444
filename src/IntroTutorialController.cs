/*
 * Runs the intro tutorial scene: it plays two movie prefabs under a parent node and drives the
 * secretary character's named animations, including a "hired" animation with a timed impact sound.
 * Movie 1, movie 2 and the hired sequence each end by setting the shared TutorialState.FinishStep
 * flag to true. Audio clips are loaded in Awake, before the base Awake runs, and the later
 * playback methods rely on them.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;


public class IntroTutorialController : SceneController {
	public enum AnimationType {
		Talking_01 = 1,
		Talking_02,
		Talking_03,
		Talking_04,
		Talking_05,
		Talking_06,
		Hired,
		Talking_01_Hired,
		Talking_02_Hired
	}	
	
	[SerializeField] private AnimationPlayer		_introSecretaryAnimation;
    [SerializeField] private tk2dSprite _overlay;
    [SerializeField] private GameObject _moviePrefab1;
    [SerializeField] private GameObject _moviePrefab2;
    [SerializeField] private GameObject _movieNode;

    int _loadingPopupId;

    AudioClip _introVideoAudio1;
    AudioClip _introVideoAudio2;
    AudioClip _audioSlamming;


    public override void Awake()
    {
        _overlay.gameObject.SetChildrenActiveRecursively(true);

        _introVideoAudio1 = Resources.Load(ResourcesPath.IntroVideo1, typeof (AudioClip)) as AudioClip;
        _introVideoAudio2 = Resources.Load(ResourcesPath.IntroVideo2, typeof(AudioClip)) as AudioClip;
        _audioSlamming = Resources.Load(ResourcesPath.SfxKickHits, typeof(AudioClip)) as AudioClip;

        base.Awake();
    }

	// Use this for initialization
	void Start ()
    {
        PlayBackgroundMusic();
        SceneTransitionManager.readyToTransitionIn = true;
	}
    public override void OnBackButton()
    {
    }

	void Init()
	{

	}

	void InitUI()
	{
	}

	public void ChangeIntroSecretaryAnimation(AnimationType animationType)
	{
            // Enum names become animation names by replacing underscores with spaces, so
            // Talking_01_Hired plays "Talking 01 Hired". Renaming a member changes which clip is
            // requested.
            _introSecretaryAnimation.PlayAnimation(animationType.ToString().Replace("_", " "), true);
	}

    public void PlayHired()
    {
        StartCoroutine(PlayHiredCoroutine());
    }

    public void PlayMovie1()
    {
        StartCoroutine(PlayMovie1Coroutine());
    }

    IEnumerator PlayMovie1Coroutine()
    {

        GameObject go = Instantiate(_moviePrefab1) as GameObject;
        go.transform.parent = _movieNode.transform;


        // Waits one frame after parenting the instance before looking up its UIMovieTexture, then
        // polls every frame until it reports readyToPlay.
        yield return 0;
        UIMovieTexture movieTexture1 = go.GetComponentInChildren<UIMovieTexture>();

        while (!movieTexture1.readyToPlay)
        {
            yield return 0;
        }

        // The overlay fade to alpha 0 over 0.5 s is only built here. It starts from the video's
        // first callback.
        Sequence overlaySeq = new Sequence();
        overlaySeq.Insert(0.0f, HOTween.To(_overlay, .5f, "Alpha", 0));

        Singleton<AudioManager>.instance.PlaySfx(_introVideoAudio1);

        // Leaves a 0.15 s gap between starting the audio and starting the video.
        yield return new WaitForSeconds(0.15f);

        movieTexture1.StartVideo(() =>
        {
            // Start sequence.
            overlaySeq.Play();

        }, () =>
        {
            // The second callback stops the clip, destroys the movie instance and finishes the
            // step one second later.
            Singleton<AudioManager>.instance.StopSfx(_introVideoAudio1);

            Destroy(go);
            StartCoroutine(GoNextStepAfterSeconds(1));
        });

    }
    public void PlayMovie2()
    {
        StartCoroutine(PlayMovie2Coroutine());
    }
    IEnumerator PlayMovie2Coroutine()
    {

        GameObject go = Instantiate(_moviePrefab2) as GameObject;
        go.transform.parent = _movieNode.transform;


        yield return 0;
        UIMovieTexture movieTexture2 = go.GetComponentInChildren<UIMovieTexture>();

        while (!movieTexture2.readyToPlay)
        {
            yield return 0;
        }

        // Movie 2's audio goes through PlayMusic instead of PlaySfx, and its end callback finishes
        // the step with no delay.
        Singleton<AudioManager>.instance.PlayMusic(_introVideoAudio2, false);

        yield return new WaitForSeconds(0.15f);

        movieTexture2.StartVideo(() =>
        {
            
        }, () =>
        {   

            StartCoroutine(GoNextStepAfterSeconds(0));
        });
    }

    IEnumerator GoNextStepAfterSeconds(float delay)
    {
        // A delay of zero or less sets the flag in the same frame the coroutine starts.
        if(delay > 0 )
            yield return new WaitForSeconds(delay);

        TutorialState.FinishStep = true;
    }


    IEnumerator PlayHiredCoroutine()
    {

        // The animation runs as its own coroutine, so this one can play the slam sound 1.7 s in
        // and then poll for completion each frame.
        StartCoroutine(_introSecretaryAnimation.PlayAnimationCoroutine(AnimationType.Hired.ToString().Replace("_", " ")));



        yield return new WaitForSeconds(1.7f);

        Singleton<AudioManager>.instance.PlaySfx(_audioSlamming);



        while (!_introSecretaryAnimation.IsAnimationComplete())
        {
            yield return 0;
        }


        TutorialState.FinishStep = true;
    }
}
