/*
 * Plays an intro video while an Addressables scene loads in the background, then activates that
 * scene and removes itself once the intro reaches its finish time. Start begins the load, which
 * also runs a download-size check and a progress coroutine, and Awake starts AnimationPlayer,
 * which drives the videos. They coordinate through flags: the size check sets _isChecked and
 * _isRemote, AnimationPlayer sets _isAnimationWaiting, and the activation callback sets
 * _isSceneActivated. When the scene needs no download, the fast video plays up to its pause point;
 * otherwise the main video plays and the loading video shows load progress until activation.
 */
using System;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Zenject;
using TMPro;
using UMI;

public class AppInitializer : MonoBehaviour
{
    [SerializeField] private GameObject _canvas;
    [SerializeField] private RectTransform _animationRectTf;
    [SerializeField] private VideoPlayer _appAnimationVP;
    [SerializeField] private VideoPlayer _appAnimationVPFast;
    [SerializeField] private VideoPlayer _loadingVP;
    /// <summary>
    /// Seconds into the main intro at which it pauses to wait for the scene; on the cached path the
    /// main video is also moved to this time.
    /// </summary>
    [SerializeField] private float _appAnimationVideoPauseTime;
    [SerializeField] private float _appAnimationVideoPauseTimeFast;
    /// <summary>
    /// Second of the main intro after which the intro objects are destroyed.
    /// </summary>
    [SerializeField] private float _appAnimationVideoFinishTime;

    public string sceneAddress;
    [Inject] private DiContainer _diContainer;

    private AsyncOperationHandle<SceneInstance> sceneHandle;
    public TextMeshProUGUI progressText;
    /// <summary>
    /// True while the main intro is paused waiting for activation; TrackProgress then brings the
    /// loading video on screen.
    /// </summary>
    private bool _isAnimationWaiting;
    private bool _isSceneActivated;
    private bool _isRemote;
    private bool _isChecked;

    private Vector3 _loadingVPDefaultPos;
    /// <summary>
    /// Static, so the one-time setup in Awake runs once per app run, even if another instance
    /// awakes later.
    /// </summary>
    private static bool _isInitialized;

    #region Initialize

    private void Awake()
    {
        if (!_isInitialized)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            DOTween.Init();
            DOTween.SetTweensCapacity(500, 50);
            MobileInput.Init();
        }

        // The starting position is kept so TrackProgress can bring the loading video back on
        // screen after Start has moved it away.
        _loadingVPDefaultPos = _loadingVP.transform.position;
        // The canvas and the loading video are kept along with this object so they outlive the
        // Single-mode scene load; AnimationPlayer destroys all three at the end.
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(_canvas);
        DontDestroyOnLoad(_loadingVP.gameObject);
        StartCoroutine(AnimationPlayer());
        _isInitialized = true;
    }

    private void Start()
    {
        LoadScene();

        float screenAspect = (float)Screen.width / Screen.height;
        float videoRectAspect = _animationRectTf.rect.width / _animationRectTf.rect.height;
        // When the screen is narrower than the video rect, the rect is scaled up uniformly by the
        // ratio of the two aspects, e.g. a 1.78 rect on a 0.5 screen gets scale 3.56; wider
        // screens leave the rect unscaled.
        if (screenAspect < videoRectAspect)
        {
            _animationRectTf.localScale = Vector3.one * (videoRectAspect / screenAspect);
        }

        _loadingVP.transform.position = new Vector3(0f, 4000f, 0f); //If invisible, prepare is not working.
        _loadingVP.Prepare();
    }

    #endregion


    #region Loader

    private System.Collections.IEnumerator AnimationPlayer()
    {
        // The condition is checked again every frame, so a size check that finishes mid-loop
        // switches which video and pause time are watched; until the check completes, the main
        // video is watched.
        while (true)
        {
            yield return null;
            if (_isChecked && !_isRemote)
            {
                if (_appAnimationVPFast.clockTime >= _appAnimationVideoPauseTimeFast)
                    break;
            }
            else
            {
                if (_appAnimationVP.clockTime >= _appAnimationVideoPauseTime)
                    break;
            }
        }

        // The fast video is hidden in both branches once its pause point, or the main video's
        // pause point, is reached.
        _appAnimationVPFast.gameObject.SetActive(false);

        // Cached path: the main video, already moved to its pause time by the size check, stays
        // paused under a slow zoom until activation, then waits one more second before resuming.
        if (_isChecked && !_isRemote)
        {
            _appAnimationVP.Pause();
            StartAnimation(); //for first animation

            yield return new WaitUntil(() => _isSceneActivated);
            yield return new WaitForSeconds(1);
            if (_appAnimationVP.isPaused) _appAnimationVP.Play();

            StopAnimation(); //for first animation
            StartCoroutine(PlayAudio());

            yield return new WaitWhile(() => _appAnimationVP.clockTime < _appAnimationVideoFinishTime);
        }
        else
        {
            // If activation came first, the video is not paused and the loading video is not
            // requested.
            if (!_isSceneActivated)
            {
                _appAnimationVP.Pause();
                _isAnimationWaiting = true;
            }

            yield return new WaitUntil(() => _isSceneActivated);
            _isAnimationWaiting = false;
            if (_appAnimationVP.isPaused) _appAnimationVP.Play();

            StartCoroutine(PlayAudio());
            yield return new WaitWhile(() => _appAnimationVP.clockTime < _appAnimationVideoFinishTime);
        }

        Destroy(gameObject);
        Destroy(_canvas);
        Destroy(_loadingVP.gameObject);
    }

    #endregion


    #region Scene Load Actions

    public void LoadScene()
    {
        // The third argument, false, loads the scene without activating it, so
        // WaitAndActivateScene decides when it appears.
        sceneHandle = Addressables.LoadSceneAsync(sceneAddress, LoadSceneMode.Single, false);

        StartCoroutine(TrackProgress(sceneHandle));
        CheckIfSceneIsRemoteOrCached(sceneAddress);
        sceneHandle.Completed += OnSceneLoaded;
    }

    /// <summary>
    /// Starts the audio half a second after the main video resumes, using the AudioSource on the
    /// main video's object.
    /// </summary>
    private System.Collections.IEnumerator PlayAudio()
    {
        yield return new WaitForSeconds(0.5f);
        _appAnimationVP.gameObject.GetComponent<AudioSource>().Play();
    }

    #endregion


    #region Load Methods Actions

    private void CheckIfSceneIsRemoteOrCached(string address)
    {
        // A size above zero means content must be downloaded, and zero means it is cached or
        // local. On failure _isChecked stays false, so AnimationPlayer keeps the main-video path.
        Addressables.GetDownloadSizeAsync(address).Completed += (handle) =>
        {
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                var downloadSize = handle.Result;
                if (downloadSize > 0)
                {
                    Debug.Log("The scene is remote and needs to be downloaded. Size: " + downloadSize + " bytes.");
                    _isRemote = true;
                }
                else
                {
                    // Cached path: the fast video is moved into view, and the main video is set to
                    // its pause time, paused and prepared so it can resume from there.
                    _appAnimationVPFast.transform.localPosition = Vector3.zero;
                    _appAnimationVP.time = _appAnimationVideoPauseTime;
                    _appAnimationVP.Pause();
                    _appAnimationVP.Prepare();
                    Debug.Log("The scene is already cached or a local asset.");
                }

                _isChecked = true;
            }
            else
            {
                Debug.LogError("Failed to check the download size for the scene.");
            }

            Addressables.Release(handle);
        };
    }

    private System.Collections.IEnumerator TrackProgress(AsyncOperationHandle<SceneInstance> handle)
    {
        // Holds the first progress seen while the loading video is shown, so the loading video
        // starts from its beginning and not partway through.
        float startProgress = 0;

        while (!handle.IsDone)
        {
            if (_isAnimationWaiting || _isRemote)
            {
                _loadingVP.transform.position = _loadingVPDefaultPos;

                float handleProgress = handle.PercentComplete;

                if (startProgress == 0)
                {
                    startProgress = handleProgress;
                    _loadingVP.Pause();
                }

                // Maps startProgress..0.9 onto 0..1. With a start of 0.3 and a current value of
                // 0.6, (0.6-0.3)/(0.9-0.3) = 0.5, so the loading video seeks to half its length.
                handleProgress = (handleProgress - startProgress) / (0.9f - startProgress);

                double progressVideoPosition = handleProgress * _loadingVP.length;
                _loadingVP.Play();
                _loadingVP.Pause();
                _loadingVP.time = progressVideoPosition; //Play an Pause for smooth pause at the beginning.
            }
            else
            {
                // Otherwise the loading video stays parked off screen, where it keeps preparing.
                _loadingVP.transform.position = new Vector3(0f, 4000f, 0f);
            }

            yield return null;
        }
    }

    private void OnSceneLoaded(AsyncOperationHandle<SceneInstance> obj)
    {
        if (obj.Status == AsyncOperationStatus.Succeeded)
        {
            StartCoroutine(WaitAndActivateScene(obj));
            Debug.Log("Scene loaded successfully. Now activating the scene.");
        }
        else
        {
            // A failed load (e.g. a failed download) is released and started again, so the intro
            // goes on once the scene has loaded.
            Debug.LogError("Failed to load scene. Loading it again.");
            // Each retry goes through LoadScene again, which starts another progress coroutine and
            // another size check.
            Addressables.Release(obj);
            LoadScene();
        }
    }

    /// <summary>
    /// Searches each root and its children in order and returns the first SceneContext found, or
    /// null if the scene has none.
    /// </summary>
    private SceneContext FindSceneContext(UnityEngine.SceneManagement.Scene scene)
    {
        foreach (GameObject rootGameObject in scene.GetRootGameObjects())
        {
            SceneContext sceneContext = rootGameObject.GetComponentInChildren<SceneContext>();
            if (sceneContext != null)
            {
                return sceneContext;
            }
        }

        return null; // Не найден SceneContext
    }

    private System.Collections.IEnumerator WaitAndActivateScene(AsyncOperationHandle<SceneInstance> obj)
    {
        // Поиск объекта SceneContext или аналогичного для установки зависимостей из DiContainer
        SceneContext sceneContext =
            FindSceneContext(obj.Result.Scene); // Функция для поиска SceneContext в активной сцене

        // If no context is found, activation still goes ahead without injection or Run.
        if (sceneContext != null)
        {
            // The context receives members from this container and is run before the scene is
            // activated.
            _diContainer.Inject(sceneContext); // Внедряем зависимости в SceneContext
            sceneContext.Run(); // Запускаем SceneContext
        }

        var activationAsyncOperation = obj.Result.ActivateAsync();
        activationAsyncOperation.completed += OnSceneActivated;

        yield break;
    }

    private void OnSceneActivated(AsyncOperation obj)
    {
        // Only a finished operation sets _isSceneActivated, which releases the WaitUntil calls in
        // AnimationPlayer.
        if (obj.isDone)
        {
            _isSceneActivated = true;
        }
        else
        {
            Debug.LogError("Failed to activate scene.");
        }
    }

    #endregion

    #region Animation

    private Vector3 initialScale;
    private Tween scaleTween;

    /// <summary>
    /// Zooms the main video by 10% over 3 seconds while the cached path waits; StopAnimation kills
    /// the tween only if it is still playing.
    /// </summary>
    public void StartAnimation()
    {
        initialScale = _appAnimationVP.transform.localScale;
        scaleTween = _appAnimationVP.transform.DOScale(initialScale * 1.1f, 3f).Play();
    }

    public void StopAnimation()
    {
        if (scaleTween is not null && scaleTween.IsPlaying())
            scaleTween.Kill();
    }

    #endregion

}
