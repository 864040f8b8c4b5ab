/*
 * Plays an album's video into a RawImage: Initialize, or OnEnable when _playOnEnable is set,
 * starts preparation with a loading material and a placeholder size, and the prepare callback
 * subscribed in Awake swaps in a render texture sized from the video, starts playback and resizes
 * the view. When _fixedRenderTexture is off, the component creates, replaces and in Clean destroys
 * that texture itself; when on, the assigned texture is left alone. With _play off the video is
 * started and paused a frame later instead of being left playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UI
{
    public class AlbomVideo : AlbomMedia, IVideoViewer
    {
        [SerializeField] protected bool _play = true;
        [SerializeField] private VideoPlayer _videoPlayer;
        [SerializeField] private bool _fixedRenderTexture;
        [SerializeField] protected bool _playOnEnable = true;
        [SerializeField] protected RenderTextureResolution _renderTextureResolution;
        [SerializeField] protected bool _useDefaultVideo;

        public System.Action<VideoPlayer> OnPrepared;

        private void Awake()
        {
            _videoPlayer.prepareCompleted += VideoPlayerPrepareCompleted;
        }

        private void OnEnable()
        {
            if (_playOnEnable)
            {
                _videoPlayer.gameObject.GetComponent<RawImage>().material = Scriptables.Settings.Instance.TextureLoadingMaterial;
                AdjustSize(_defaultRatio);
                _videoPlayer.Prepare();
            }
        }

        public override void Initialize(Data.MediaData mediaData)
        {
            base.Initialize(mediaData);
            // The video's rotation is applied negated on the z axis of the view.
            _view.localEulerAngles = new Vector3(_view.localEulerAngles.x, _view.localEulerAngles.y, -(mediaData as IVideo).GetRotationConsiderCrash());
            _videoPlayer.url = (mediaData as IVideo).GetPathConsiderCrash();
            _videoPlayer.gameObject.GetComponent<RawImage>().material = Scriptables.Settings.Instance.TextureLoadingMaterial;
            AdjustSize(new Vector2(2,3));
            // An inactive player is not prepared here; OnEnable prepares it once the object is
            // shown, if _playOnEnable is set.
            if (gameObject.activeInHierarchy)
            {
                _videoPlayer.Prepare();
            }
        }

        public override void Activate()
        {
            base.Activate();
        }

        public override void Clean()
        {
            base.Clean();

            _videoPlayer.url = null;
            if (!_fixedRenderTexture)
            {
                Destroy(_videoPlayer.targetTexture);
                _videoPlayer.targetTexture = null;
                _rawImage.texture = null;
            }
        }

        private void VideoPlayerPrepareCompleted(VideoPlayer source)
        {
            // Removes the loading material set before preparation.
            _videoPlayer.gameObject.GetComponent<RawImage>().material = null;

            int width = (int)_videoPlayer.width;
            int height = (int)_videoPlayer.height;

            if (!_fixedRenderTexture)
            {
                // The texture of an earlier preparation is freed before a new one takes its place.
                Destroy(_videoPlayer.targetTexture);
                Vector2Int size = GetRenderTextureSize(width, height);
                // The depth-stencil format is set to None after construction, overriding the
                // 24-bit depth requested in the constructor.
                RenderTexture renderTexture = new RenderTexture(size.x, size.y, 24)
                {
                    depthStencilFormat = UnityEngine.Experimental.Rendering.GraphicsFormat.None
                };

                _videoPlayer.targetTexture = renderTexture;
                _rawImage.texture = renderTexture;
            }

            if (_play)
            {
                _videoPlayer.Play();
                AdjustSize(new Vector2(width, height));
                // OnPrepared fires only on this branch, not when the video is held paused.
                OnPrepared?.Invoke(_videoPlayer);
            }
            else
            {
                _videoPlayer.Play();
                AdjustSize(new Vector2(width, height));
                // Playing and pausing one frame later leaves the player prepared and paused
                // instead of running.
                StartCoroutine(StopVideo());
            }
        }

        private System.Collections.IEnumerator StopVideo()
        {
            yield return null;

            _videoPlayer.Pause();
        }

        /// <summary>
        /// Shrinks the video size, keeping its aspect, so neither side exceeds the configured
        /// maximum for _renderTextureResolution; smaller videos keep their own size. Example: a
        /// 2560x1440 video with a maximum of 1280 gives ratio 2 and a 1280x720 texture.
        /// </summary>
        protected virtual Vector2Int GetRenderTextureSize(int width, int height)
        {
            float ratioW = width / Scriptables.Settings.Instance.GetRenderTextureMaxResolution(this._renderTextureResolution);
            float ratioH = height / Scriptables.Settings.Instance.GetRenderTextureMaxResolution(this._renderTextureResolution);
            float ratio = Mathf.Max(ratioW, ratioH);

            if (ratio > 1)
            {
                return new Vector2Int((int)(width / ratio), (int)(height / ratio));
            }
            else
            {
                return new Vector2Int(width, height);
            }
        }

        public VideoPlayer GetVideoPlayer()
        {
            return _videoPlayer;
        }

        public void EnableSound()
        {
            _videoPlayer.SetDirectAudioMute(0, false);
        }

        public void DisableSound()
        {
            _videoPlayer.SetDirectAudioMute(0, true);
        }
    }
}
