/*
 * Shows one image or video on a panel that turns to face the main camera. Initialize either
 * applies an image texture at once or downloads it, or, for a video, enables the player and sets
 * its url. Once the texture arrives or the video is prepared, AdjustSize fits the panel's aspect
 * and swaps the loading material for this panel's own copy of the base material. Renderer
 * visibility callbacks play or pause the video and keep a visibility flag, which the prepare
 * handler reads. ClearAndReset, also run on disable, returns the panel to its loading state so
 * ActivateAsEmpty can reuse it.
 */
using Data;
using DG.Tweening;
using Scriptables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

public class WorldMedia : MonoBehaviour
{
    [SerializeField] protected Transform _mediaObject;
    [SerializeField] protected VideoPlayer _videoPlayer;
    [SerializeField] protected AudioSource _audioSource;
    [SerializeField] protected MeshRenderer _meshRenderer;
    [SerializeField] protected MeshFilter _meshFilter;
    [SerializeField] protected Material _baseMaterialPrototype;
    [SerializeField] protected Material _loadingMaterial;
    /// <summary>
    /// When true, visibility changes play and pause videos, and a video prepared while unseen is
    /// paused one frame after it starts.
    /// </summary>
    [SerializeField] protected bool _pauseVideoWhenInvisibled = true;
    [SerializeField] protected UnityEvent _onVideoPlayed;
    [SerializeField] protected UnityEvent _onVideoPaused;

    public Material BaseMat => _baseMaterialInstance;
    /// <summary>
    /// The panel counts as empty whenever no media data is assigned, which ClearAndReset ensures.
    /// </summary>
    public bool IsClear => _mediaData == null;
    public MediaData _mediaData;
    protected Material _baseMaterialInstance;
    /// <summary>
    /// Set by the renderer visibility callbacks and cleared by ClearAndReset; read when a video
    /// finishes preparing.
    /// </summary>
    protected bool _visibled;
    private Tween _scaleUpTween;

    protected virtual void Awake()
    {
        // The tween targets the scale the object has at wake-up and is kept alive, so
        // ActivateAsEmpty can replay it from zero each time the object is shown.
        _scaleUpTween = transform.DOScale(transform.localScale, 0.5f).SetAutoKill(false);
        _videoPlayer.prepareCompleted += VideoPlayerPrepareCompleted;
        // Each panel gets its own material copy, so setting its texture or rotation leaves other
        // panels that use the prototype unchanged.
        _baseMaterialInstance = new Material(_baseMaterialPrototype);
    }

    protected virtual void OnEnable()
    {
        LookToCamera();
    }

    protected virtual void OnDisable()
    {
        ClearAndReset();
    }

    protected bool IsInsideFrustum(Vector3 pos)
    {
        // The object's transform position is converted to viewport coordinates; it counts as
        // inside when x and y both lie in 0..1 and z is positive, meaning in front of the camera.
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(transform.position);
        return screenPoint.x >= 0 && screenPoint.x <= 1 && screenPoint.y >= 0 && screenPoint.y <= 1 && screenPoint.z > 0;
    }

    protected virtual void OnBecameVisible()
    {
        if (_mediaData is IVideo && _pauseVideoWhenInvisibled)
        {
            _videoPlayer.Play();
            _onVideoPlayed?.Invoke();
        }
        _visibled = true;
    }

    private void OnBecameInvisible()
    {
        if (_mediaData is IVideo && _pauseVideoWhenInvisibled)
        {
            // Pause is called only while the player's object is active in the hierarchy, but the
            // paused event fires either way.
            if (_videoPlayer.gameObject.activeInHierarchy) { _videoPlayer.Pause(); }
            _onVideoPaused?.Invoke();
        }
        _visibled = false;
    }

    public virtual void Initialize(MediaData mediaData)
    {
        // Null input leaves the current media and state untouched.
        if (mediaData == null) { return; }
        _mediaData = mediaData;
        // Anything that is not an image is handled as a video.
        if (_mediaData is IImage)
        {
            Texture2D image = (_mediaData as IImage).GetTexture();
            if (image == null)
            {
                // With no ready texture a download starts and OnTextureReady runs when it
                // completes; until then the panel keeps its loading material.
                RequestManager.DownloadTexture(this, _mediaData.path, OnTextureReady, true);
                return;
            }
            OnTextureReady(image);
            return;
        }
        _videoPlayer.enabled = true;
        _audioSource.enabled = true;
        // Playback and sizing happen later in VideoPlayerPrepareCompleted, once the player has
        // prepared this url.
        _videoPlayer.url = _mediaData.path;
    }

    public virtual void ClearAndReset()
    {
        _meshRenderer.transform.localScale = Vector3.one;
        _mediaData = null;
        _videoPlayer.enabled = false;
        _audioSource.enabled = false;
        _baseMaterialInstance.SetTexture("_BaseMap", null);
        _baseMaterialInstance.SetFloat("_Rotation", 0);
        // The loading look uses a 1 by 1.5 portrait frame, the same maximum height AdjustSize
        // allows.
        _mediaObject.localScale = new Vector3(1, 1.5f, 1);
        _meshRenderer.material = _loadingMaterial;
        _visibled = false;
    }

    /// <summary>
    /// An already active panel is cleared in place and turned to the camera. An inactive one is
    /// switched on, having been cleared by OnDisable, and can grow from zero scale. If the object
    /// is active itself but its parent is not, only the position changes.
    /// </summary>
    public virtual void ActivateAsEmpty(Vector3 position, bool withAnim)
    {
        transform.position = position;
        if (gameObject.activeInHierarchy)
        {
            // The renderer sends no new visibility callback here, so the panel keeps its flag.
            bool visibled = _visibled;
            ClearAndReset();
            _visibled = visibled;
            LookToCamera();
            return;
        }
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            if (withAnim)
            {
                transform.localScale = Vector3.zero;
                _scaleUpTween.Restart();
            }
        }
    }

    public void SetSound(bool isMute)
    {
        _audioSource.mute = isMute;
    }

    protected void LookToCamera()
    {
        transform.LookAt(Camera.main.transform.position, Camera.main.transform.up);
    }


    protected virtual void OnTextureReady(Texture2D texture)
    {
        _baseMaterialInstance.SetTexture("_BaseMap", texture);
        AdjustSize(new Vector2(texture.width, texture.height));
    }

    protected virtual void VideoPlayerPrepareCompleted(VideoPlayer source)
    {
        // The size is read only after preparation, when the player knows the clip's dimensions.
        int width = (int)_videoPlayer.width;
        int height = (int)_videoPlayer.height;
        _videoPlayer.Play();
        _onVideoPlayed?.Invoke();
        AdjustSize(new Vector2(width, height));
        // A video prepared while the panel is unseen still starts, then PauseVideo pauses it on
        // the next frame.
        if (_pauseVideoWhenInvisibled && !_visibled)
        {
            StartCoroutine(PauseVideo());
        }
    }

    private System.Collections.IEnumerator PauseVideo()
    {
        yield return null;
        _videoPlayer.Pause();
        _onVideoPaused?.Invoke();
    }

    protected virtual void AdjustSize(Vector2 size)
    {
        if (_mediaData is IVideo)
        {
            float rotation = (_mediaData as IVideo).GetRotationConsiderCrash();
            // The shader gets the opposite angle to turn the image upright; rotations of 90 or 270
            // degrees also swap width and height.
            _baseMaterialInstance.SetFloat("_Rotation", -rotation);
            // Example: a rotation of -90 gives 90 / 90 = 1, which is odd, so the sizes swap; 180
            // gives 2, which is even, so they stay.
            if (Mathf.Abs((int)rotation) / 90 % 2 != 0)
            {
                (size.y, size.x) = (size.x, size.y);
            }
        }
        float width = size.x;
        float height = size.y;
        // Height is capped at 1.5 units. Example: 1920x1080 gives a ratio of 0.5625 and scale (1,
        // 0.5625, 1); 1080x1920 gives about 1.78, so height is 1.5 and width is 1080 * 1.5 / 1920
        // = 0.84375.
        if (height / width <= 1.5f)
        {
            float scale = height / width;
            _mediaObject.localScale = new Vector3(1, scale, 1);
        }
        else
        {
            float hScale = 1.5f;
            float wScale = width * 1.5f / height;
            _mediaObject.localScale = new Vector3(wScale, hScale, 1);
        }
        // The loading material is replaced only now that a texture or video size is known.
        _meshRenderer.material = _baseMaterialInstance;
    }
}
