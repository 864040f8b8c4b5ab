/*
 * Keeps a queue of fetched ad feed entries and hands them to pooled world media objects as those
 * objects are spawned. UpdateWorldAdsFeed requests the feed, and its success callback SetMedias
 * fills the queue. In the same call, queued ads go to objects that were activated empty earlier
 * and wait on a stack. Objects spawn when a star becomes media, when world text is clicked, on a
 * timer in game mode and through BuildForAnimation. An object that turns invisible goes back to
 * the pool and, outside the swap animation, requests a star at its position.
 */
using Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using Systems;
using Unity.Mathematics;
using Zenject;
using Universe.States;
using System.Collections;
using Utility;

public class MediaManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awoken instance wins.
    /// </summary>
    public static MediaManager Instance { get; private set; }
    public static event Action<AdAndOwnerData> OnFeedGot;
    public static event Action<float3> OnMediaToStarTransformationNeed;
    [SerializeField] private WorldMediaCanvasController _worldMediaCanvasController;
    [SerializeField] private WorldMediaObjectsPooler _worldMediaObjectsPooler;
    [SerializeField] private WorldSingleAdsManager _worldSingleAdsManager;
    
    /// <summary>
    /// Objects activated without data; they are popped last-in first-out, so the newest waiting
    /// object is filled first.
    /// </summary>
    private readonly Stack<WorldMediaObjectController> _mediaObjectsWaitingInitialization = new Stack<WorldMediaObjectController>();
    /// <summary>
    /// Fetched ads not yet shown, consumed first-in first-out.
    /// </summary>
    private readonly Queue<AdAndOwnerData> _notShowedWorldFeedAds = new Queue<AdAndOwnerData>();
    /// <summary>
    /// Set when Start runs without a token. The first SetMedias after a token exists clears the
    /// queue before adding, which drops ads fetched anonymously.
    /// </summary>
    private bool _gotFeedWhenNotAuthentificated;
    private Coroutine _buildMediasInFrontOfCamera;
    /// <summary>
    /// The single pooled object taken when game mode starts; every timed build reuses it.
    /// </summary>
    private WorldMediaObjectController _mediaObj;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // A missing profile, missing auth data or an empty token all count as not authenticated.
        if (string.IsNullOrEmpty(RuntimeData.MyProfileData?.AuthData?.Token))
        {
            _gotFeedWhenNotAuthentificated = true;
        }
        UpdateWorldAdsFeed();
    }

    private void OnEnable()
    {
        // Authentication starts another fetch, whose result replaces the anonymous ads through
        // SetMedias.
        AppManager.OnAuthentificated += UpdateWorldAdsFeed;
        WorldMediaObjectController.OnInvisibled += ReserveMedia;
        WorldManager.OnMediaPivoted += OnMediaPivoted;
        WorldManager.OnMediaUnpivoted += OnMediaUnpivoted;
        WorldManager.OnMediaClicked += OnMediaObjectClicked;
        GameModeActivityChecker.OnGameModeActivated += BuildMediasInFrontOfCamera;
        StarDisablerSystem.OnStarTOmediaTransformationNeed += OnStarToMediaTransformationNeed;
        Utility.UI.WorldText.OnClicked += BuildMediaFromText;
        CameraMoveTroughTunnel.OnEnd += HideAllActiveMedias;
    }

    private void OnDisable()
    {
        AppManager.OnAuthentificated -= UpdateWorldAdsFeed;
        WorldMediaObjectController.OnInvisibled -= ReserveMedia;
        WorldManager.OnMediaPivoted -= OnMediaPivoted;
        WorldManager.OnMediaUnpivoted -= OnMediaUnpivoted;
        WorldManager.OnMediaClicked -= OnMediaObjectClicked;
        GameModeActivityChecker.OnGameModeActivated -= BuildMediasInFrontOfCamera;
        StarDisablerSystem.OnStarTOmediaTransformationNeed -= OnStarToMediaTransformationNeed;
        Utility.UI.WorldText.OnClicked -= BuildMediaFromText;
        CameraMoveTroughTunnel.OnEnd -= HideAllActiveMedias;
    }

    private void OnStarToMediaTransformationNeed(float3 pos)
    {
        // Skipped during the swap animation. Passing null makes OnMediaBuildNeed take an object
        // from the pool.
        if (RuntimeData.IsMediasSwapingAnimationActive)
        {
            return;
        }
        OnMediaBuildNeed(new Vector3(pos.x, pos.y, pos.z), null);
    }

    public void SetMediasSound(bool isMute)
    {
        // Muting always applies, but unmuting is skipped during the swap animation so the medias
        // stay silent.
        if (!isMute && RuntimeData.IsMediasSwapingAnimationActive)
        {
            return;
        }
        
        foreach (var media in _worldMediaObjectsPooler.AllInstances)
        {
            media.SetSound(isMute);
        }
        
        foreach (WorldSingleMediaObjectController media in _worldSingleAdsManager.Medias)
        {
            media.SetSound(isMute);
        }
        
    }

    public AdAndOwnerData GetAdFeed()
    {
        // Refills below 5 queued ads, then returns the head of the queue, or null if the queue is
        // still empty.
        if (_notShowedWorldFeedAds.Count < 5)
        {
            UpdateWorldAdsFeed();
        }

        if (_notShowedWorldFeedAds.Count > 0) 
        {
            return _notShowedWorldFeedAds.Dequeue();
        }
        
        return null;
    }
    
    private void UpdateWorldAdsFeed()
    {
        // Errors are only logged; the queue is left as it was.
        RequestManager.GetFeedAlboms(SetMedias, (errorCode, errorMessage) =>
        {
            Debug.LogError($"{errorCode}\n\n{errorMessage}");
        });
        
        // Stops when either the waiting stack or the ad queue runs out. Popped objects no longer
        // active in the hierarchy are dropped without data. Example: with 3 active objects waiting
        // and 2 ads, the top two get data and the bottom one keeps waiting.
        while (_mediaObjectsWaitingInitialization.Count > 0)
        {
            if (_notShowedWorldFeedAds.Count == 0)
            {
                break;
            }
            var mediaObj = _mediaObjectsWaitingInitialization.Pop();
            if (mediaObj.gameObject.activeInHierarchy)
            {
                var data = _notShowedWorldFeedAds.Dequeue();
                mediaObj.Initialize(data);
            }
        }
    }

    private void SetMedias(List<AdAndOwnerData> ads)
    {
        if (_gotFeedWhenNotAuthentificated)
        {
            if (!string.IsNullOrEmpty(RuntimeData.MyProfileData?.AuthData?.Token))
            {
                _gotFeedWhenNotAuthentificated = false;
                _notShowedWorldFeedAds.Clear();
            }
        }
        
        // Each ad is both queued and announced.
        foreach (var ad in ads)
        {
            _notShowedWorldFeedAds.Enqueue(ad);
            OnFeedGot?.Invoke(ad);
        }
    }

    /// <summary>
    /// Called when a media object turns invisible. Outside the swap animation it asks for a star at
    /// that spot, and in every case the object returns to the pool.
    /// </summary>
    private void ReserveMedia(WorldMediaObjectController mediaObject)
    {
        if (!RuntimeData.IsMediasSwapingAnimationActive)
        {
            var pos = mediaObject.transform.position;
            float3 starPos = new(pos.x, pos.y, pos.z);
            OnMediaToStarTransformationNeed?.Invoke(starPos);
        }

        WorldMediaObjectsPooler.Instance.GiveBack(mediaObject);
    }

    /// <summary>
    /// Returns an object to the pool without a star; used when game mode ends and when the tunnel
    /// move ends.
    /// </summary>
    private void ReserveWithoutStar(WorldMediaObjectController mediaObject)
    {
        WorldMediaObjectsPooler.Instance.GiveBack(mediaObject);
    }

    /// <summary>
    /// A null object is replaced from the pool, and if the pool also gives null nothing is built.
    /// The refill threshold here is 30, not the 5 used by GetAdFeed.
    /// </summary>
    private void OnMediaBuildNeed(Vector3 pos, WorldMediaObjectController mediaObject, AdAndOwnerData adAndOwnerData = null, bool withAnim = false)
    {
        if (mediaObject == null)
        {
            mediaObject = WorldMediaObjectsPooler.Instance.Get();
        }

        if (mediaObject == null)
        {
            return;
        }
        
        if (_notShowedWorldFeedAds.Count < 30)
        {
            UpdateWorldAdsFeed();
        }
        // The object is shown before data is known; with no ad available it waits on the stack
        // until a later UpdateWorldAdsFeed fills it.
        mediaObject.ActivateAsEmpty(pos, withAnim);
        if (adAndOwnerData != null || _notShowedWorldFeedAds.Count > 0)
        {
            // An ad passed in by the caller takes priority; without one, the next queued ad is
            // used.
            adAndOwnerData ??= _notShowedWorldFeedAds.Dequeue();
            mediaObject.Initialize(adAndOwnerData);
        }
        else
        {
            _mediaObjectsWaitingInitialization.Push(mediaObject);
        }
    }

    /// <summary>
    /// Unlike OnMediaBuildNeed, this does nothing when no ad is queued, and it pulls the given
    /// object out of the pool with ForceDequeue instead of Get.
    /// </summary>
    public void BuildForAnimation(WorldMediaObjectController mediaObj, Vector3 pos)
    {
        if (_notShowedWorldFeedAds.Count < 30)
        {
            UpdateWorldAdsFeed();
        }
        
        if (_notShowedWorldFeedAds.Count == 0)
        {
            return;
        }
        
        WorldMediaObjectsPooler.Instance.ForceDequeue(mediaObj);
        mediaObj.ActivateAsEmpty(pos, false);
        if (_notShowedWorldFeedAds.Count > 0) 
        {
            var data = _notShowedWorldFeedAds.Dequeue();
            mediaObj.Initialize(data);
        }
        else
        {
            _mediaObjectsWaitingInitialization.Push(mediaObj);
        }
    }

    private void OnMediaPivoted(GameObject mediaObj)
    {
        if (mediaObj.TryGetComponent(out WorldMediaObjectController mediaController))
        {
            OnAdMediaObjectPivoted(mediaController);
        }
    }

    private void OnMediaUnpivoted(GameObject mediaObj)
    {
        if (mediaObj.TryGetComponent(out WorldMediaObjectController mediaController))
        {
            OnAdMediaObjectUnpivoted(mediaController);
        }
    }

    private void OnMediaObjectClicked(GameObject mediaObj)
    {
        // Only objects that already have data open the viewer; empty ones ignore the click.
        if (mediaObj.TryGetComponent(out WorldMediaObjectController mediaController) && mediaController.AdAndOwnerData != null)
        {
            MenuManager.Instance.LoadAndOpenAdsFeedViewer(mediaObj.transform.position, worldAdFeedsViewer =>
            {
                worldAdFeedsViewer.InitializeAndActivate(mediaController.AdAndOwnerData);
            });
        }
    }
    
    private void OnAdMediaObjectPivoted(WorldMediaObjectController worldMediaObjectController)
    {
        _worldMediaCanvasController.Initialize(worldMediaObjectController);
    }
    
    private void OnAdMediaObjectUnpivoted(WorldMediaObjectController worldMediaObjectController)
    {
        _worldMediaCanvasController.SetDefault();
    }

    private void BuildMediasInFrontOfCamera(bool isActive)
    {
        // Stops any earlier loop so repeated activations never run two at once.
        if (_buildMediasInFrontOfCamera != null)
        {
            StopCoroutine(_buildMediasInFrontOfCamera);
        }
        
        if (isActive)
        {
            _buildMediasInFrontOfCamera = StartCoroutine(BuildMediasInFrontOfCamera());
            // The loop uses this one object, moving it to a new point on each tick. Deactivation
            // hides it and returns it to the pool without a star.
            _mediaObj = WorldMediaObjectsPooler.Instance.Get();
        }
        else
        {
            if (_mediaObj != null)
            {
                _mediaObj.gameObject.SetActive(false);
                ReserveWithoutStar(_mediaObj);
            }
        }
    }

    private void HideAllActiveMedias()
    {
        // Only objects active themselves are hidden and returned, without stars.
        foreach (var wmoc in WorldMediaObjectsPooler.Instance.AllInstances)
        {
            if (wmoc.gameObject.activeSelf)
            {
                wmoc.gameObject.SetActive(false);
                ReserveWithoutStar(wmoc);
            }
        }
    }

    private void BuildMediaFromText(AdAndOwnerData adAndOwnerData, Vector3 position)
    {
        // If the pool gives null here, OnMediaBuildNeed tries the pool again. The ad passed in
        // takes priority, and the object appears with animation.
        var obj = WorldMediaObjectsPooler.Instance.Get();
        OnMediaBuildNeed(position, obj, adAndOwnerData, true);
    }

    private IEnumerator BuildMediasInFrontOfCamera()
    {
        while (true)
        {
            // Integer Random.Range excludes the maximum, so each wait is 5 to 9 whole seconds and
            // the value passed to GetRandomPointInFrustum is 100 to 129.
            var time = UnityEngine.Random.Range(5, 10);
            yield return new WaitForSeconds(time);
            var pos = MyMath.GetRandomPointInFrustum(UnityEngine.Random.Range(100, 130));
            // If _mediaObj is null, each tick takes a fresh object from the pool instead.
            OnMediaBuildNeed(pos, _mediaObj);
        }
    }
}
