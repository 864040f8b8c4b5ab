/*
 * Lets the user pick, preview, crop and delete media for one media slot. New files come through
 * AddMedia, OpenFileManager, BuildMediasFromGalery and OnMediaSelectedInGalery; existing items
 * arrive through Initialize or the AlbomMedia.onSelected event into PreviewMedia. Each route runs
 * an image or video build coroutine and hands the resulting size to the ViewResizer.
 * _currentMediaData is the single item every method works on, and Prepare clears it, so a crop of
 * the previous item has to run before Prepare. Static request delegates let other code supply
 * limits, permission and validation, while static events report uploads, crops and deletions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Data;
using Beebyte.Obfuscator;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using SFB;

namespace UI
{
    [Skip]
    public class MediaUploader : MonoBehaviour, IResetable, IPreparable
    {
        /// <summary>
        /// These three events are static and shared by all uploaders, so listeners tell items apart
        /// by the MediaData they receive.
        /// </summary>
        public static event System.Action<MediaData> onMediaUploaded;
        public static event System.Action<MediaData> onMediaResized;
        public static event System.Action<MediaData> onMediaDeleted;

        [SerializeField]
        private ViewResizer _viewResizer;

        [SerializeField]
        private Button _uploadingButton;
        [SerializeField]
        private Button _uploadingButtonInsideView;
        [SerializeField]
        private Button _deleteButton;
        [SerializeField]
        private RawImage _rawImage;
        [SerializeField]
        private VideoPlayer _videoPlayer;

        [SerializeField]
        private bool _imageSupport;
        [SerializeField]
        private bool _videoSupport;
        [SerializeField]
        private MediaUsage _mediaUsage;

        /// <summary>
        /// When true, picking new files first applies the pending crop to the item already shown.
        /// </summary>
        [SerializeField]
        private bool _cropAlreadySelectedMediaBeforeNewMediaUploading = true;
        [SerializeField]
        private bool _resetOnDisable;

        /// <summary>
        /// Hooks assigned by other code. The count caps how many picked files are used, permission
        /// gates opening the browser, and validation can reject a path. The count and validation
        /// hooks are invoked without a null check, so they must be set before a file panel returns.
        /// </summary>
        public static UnityEngine.Events.ReturnAction<int> availableMediasCountRequest;
        public static UnityEngine.Events.ReturnAction<bool> mediaUploadingPermissionRequest;
        public static UnityEngine.Events.ReturnAction<bool, string> selectedMediaValidationRequest;

        private MediaData _currentMediaData;

        /// <summary>
        /// While true, TryCropSelectedTexture crops even if the frame was never moved; once
        /// Initialize has loaded an existing album, a crop happens only after a real resize.
        /// OnEnable sets it back to true.
        /// </summary>
        private bool _isNewAlbom = true;

        protected void Awake()
        {
            if (_uploadingButton != null)
            {
                _uploadingButton.onClick.AddListener(AddMedia);
            }

            // Not null-checked, unlike the other buttons, so this reference is required.
            _uploadingButtonInsideView.onClick.AddListener(AddMedia);

            if (_deleteButton != null)
            {
                _deleteButton.onClick.AddListener(TryDelete);
            }
        }

        private void OnEnable()
        {
            _isNewAlbom = true;
            // Subscribed only while enabled, so a hidden uploader ignores media selections.
            AlbomMedia.onSelected += PreviewMedia;

            // Re-enables image cropping input and re-applies the video rotation for the item kept
            // across disable and enable.
            if(_currentMediaData != null && _currentMediaData is IImage)
            {
                _viewResizer.EnableInput();
            }

            if (_currentMediaData != null && _currentMediaData is IVideo)
            {
                // The rotation is negated into the material's _Rotation property so the displayed
                // frame turns back against the recorded rotation.
                _videoPlayer.gameObject.GetComponent<Image>().materialForRendering.SetFloat("_Rotation", -(_currentMediaData as IVideo).GetRotation());
            }
        }

        private void OnDisable()
        {
            AlbomMedia.onSelected -= PreviewMedia;
        }

        /// <summary>
        /// Cuts the current image to the resizer's normalized crop window and replaces the item's
        /// texture. It does nothing for videos, for no media, for an existing album whose frame was
        /// not resized, or for a full 0..1 window.
        /// </summary>
        public void TryCropSelectedTexture()
        {
            if(_currentMediaData == null || !(_currentMediaData is IImage))
            {
                return;
            }

            if(!_isNewAlbom && !_viewResizer.IsResized)
            {
                return;
            }

            Texture2D image = (_currentMediaData as IImage).GetTexture();
            MinMax horizontalCrop = _viewResizer.HorizontalCrop;
            MinMax verticalCrop = _viewResizer.VerticalCrop;

            if (horizontalCrop.min == 0 && horizontalCrop.max == 1 &&
                verticalCrop.min == 0 && verticalCrop.max == 1)
            {
                return;
            }

            // Bounds are floored. For a 1000x800 image with horizontal 0.1..0.9 and vertical
            // 0.25..0.75, this gives x 100..900 (width 800) and y 200..600 (height 400).
            int startX = Mathf.FloorToInt(image.width * horizontalCrop.min);
            int endX = Mathf.FloorToInt(image.width * horizontalCrop.max);
            int startY = Mathf.FloorToInt(image.height * verticalCrop.min);
            int endY = Mathf.FloorToInt(image.height * verticalCrop.max);
            int width = endX - startX;
            int height = endY - startY;

            // GetPixels needs a CPU-readable texture.
            Color[] pixels = image.GetPixels(startX, startY, width, height);
            Texture2D texture = new Texture2D(width, height);
            texture.SetPixels(pixels);
            texture.Apply();

            (_currentMediaData as IImage).SetTexture(texture);
            _rawImage.texture = texture;
            // Refits the frame to the cropped size, then tells listeners the item changed.
            _viewResizer.AdjustSize(new Vector2(texture.width, texture.height), SizeAdjustType.AdjustFrameToMedia);
            onMediaResized?.Invoke(_currentMediaData);
        }

        /// <summary>
        /// Puts the slot into its empty state: cleared preview, upload button shown inside the
        /// view, and the outer button's parent hidden.
        /// </summary>
        public void Reset()
        {
            Prepare();
            _uploadingButtonInsideView.gameObject.SetActive(true);

            if (_uploadingButton != null)
            {
                _uploadingButton.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clears the preview and _currentMediaData without raising any event, so callers that
        /// still need the old item must read it first.
        /// </summary>
        public void Prepare()
        {
            if (_deleteButton != null)
            {
                _deleteButton.gameObject.SetActive(false);
            }

            _rawImage.texture = null;
            _currentMediaData = null;
            _rawImage.enabled = false;
            _videoPlayer.Stop();
            _videoPlayer.url = null;
            _videoPlayer.gameObject.SetActive(false);
            _viewResizer.Prepare();
        }

        /// <summary>
        /// The order matters: TryCropSelectedTexture still sees the previous item, which Prepare
        /// then clears before the new item is stored. An item that is neither image nor video
        /// leaves the preview empty.
        /// </summary>
        public void PreviewMedia(MediaData mediaData)
        {
            _viewResizer.gameObject.SetActive(true);
            TryCropSelectedTexture();
            Prepare();
            _currentMediaData = mediaData;
            
            if (mediaData is IImage)
            {
                StartCoroutine(BuildImage(OnMediaBuilded));
            }
            else if (mediaData is IVideo)
            {
                // This single preview shows its own loading overlay, whereas the batch routes pass
                // false because they already show one.
                StartCoroutine(BuildVideo(mediaData.path, OnMediaBuilded, true));
            }
        }

        /// <summary>
        /// Checks run in order. An unsaved item (id 0) outside the profile slot, or any personal
        /// item, is removed locally. The profile slot with no saved main media is also removed
        /// locally. Saved profile media needs confirmation and a server call, and everything else
        /// is deleted on the server by id. Server-backed removals clear the slot only after the
        /// request succeeds; on failure the preview stays.
        /// </summary>
        private void TryDelete()
        {
            if(_currentMediaData.id == 0 &&
                _mediaUsage != MediaUsage.ProfileMain)
            {
                DeleteMedia();
                return;
            }

            if (_mediaUsage == MediaUsage.Personal)
            {
                DeleteMedia();
                return;
            }

            if (_mediaUsage == MediaUsage.ProfileMain)
            {
                if (RuntimeData.MyProfileData.mainMedia == null)
                {
                    DeleteMedia();
                    return;
                }

                PopUpManager.Instance.ShowConfirmationPopUp(() => {
                    PopUpManager.Instance.ShowLoading(_viewResizer.transform, LoadingType.Simple, InputDisablerType.Transparent);
                    RequestManager.DeleteMainMedia((_) => {
                        PopUpManager.Instance.HideLoading(LoadingType.Simple);
                        PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.Deleted, null);
                        DeleteMedia();
                    }, (_, _) => {
                        PopUpManager.Instance.HideLoading(LoadingType.Simple);
                        PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Scriptables.Messages.Instance.SomethingWentWrongDeletingFormat, "profile media"), null);
                    });
                }, string.Format(Scriptables.Messages.Instance.DeleteConfirmationMessageFormat, "the profile media"));

                return;
            }

            UserDataType userDataType = UserDataType.AlbomMedia;
            if(_mediaUsage == MediaUsage.ProfileMain)
            {
                userDataType = UserDataType.ProfileMainMedia;
            }
            PopUpManager.Instance.ShowLoading(_viewResizer.transform, LoadingType.Simple, InputDisablerType.Transparent);
            RequestManager.DeleteUserData(new List<int> { _currentMediaData.id }, userDataType, (_) => {
                PopUpManager.Instance.HideLoading(LoadingType.Simple);
                PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.Deleted, null);
                DeleteMedia();
            }, (_, _) => {
                PopUpManager.Instance.HideLoading(LoadingType.Simple);
                PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Scriptables.Messages.Instance.SomethingWentWrongDeletingFormat, "the media"), null);
            });
        }

        private void DeleteMedia()
        {
            // Captured before Prepare clears _currentMediaData, so onMediaDeleted still receives
            // the deleted item.
            var md = _currentMediaData;
            _uploadingButtonInsideView.gameObject.SetActive(true);
            if (_uploadingButton != null)
            {
                _uploadingButton.transform.parent.gameObject.SetActive(false);
            }
            Prepare();
            onMediaDeleted?.Invoke(md);
        }

        private IEnumerator BuildImage(UnityAction<Vector2> onCompleted)
        {
            Texture2D baseTex = (_currentMediaData as IImage).GetTexture();
            Texture2D resizedTexture = null;
            // The wait below ends only when this callback supplies a non-null texture.
            TextureResizer.ResizeTexture(baseTex, _mediaUsage, (Texture2D createdtexture) => {
                resizedTexture = createdtexture;
            });
            yield return new WaitWhile(() => resizedTexture == null);
            (_currentMediaData as IImage).SetTexture(resizedTexture);
            // A distinct texture means a new one was created, so memory is cleaned only in that
            // case.
            if (baseTex != resizedTexture)
            {
                MemoryCleaner.Instance.MixedClean();
            }
            _rawImage.texture = resizedTexture;
            _rawImage.enabled = true;
            
            onCompleted(new Vector2(_rawImage.texture.width, _rawImage.texture.height));
        }

        private IEnumerator BuildVideo(string path, UnityAction<Vector2> onCompleted, bool useLoading)
        {
            IVideo videoData = _currentMediaData as IVideo;
            _videoPlayer.gameObject.GetComponent<Image>().materialForRendering.SetFloat("_Rotation", -videoData.GetRotation());

            // Saved so the view can be restored after it is moved to y 3000, out of sight, while
            // the player prepares.
            Vector3 viewResizerOriginalPos = _viewResizer.transform.localPosition;

            if (useLoading)
            {
                PopUpManager.Instance.ShowLoading(null, LoadingType.Simple, InputDisablerType.Transparent, _viewResizer.transform.position);
                _viewResizer.transform.localPosition = new Vector3(0, 3000, 0);
            }

            _videoPlayer.gameObject.SetActive(true);
            _videoPlayer.url = path;
            _videoPlayer.Prepare();

            // Waits about five seconds of frame time (roughly 300 frames at 60 fps) for the player
            // to prepare.
            for (float i = 0; i < 5f; i += Time.deltaTime)
            {
                if (_videoPlayer.isPrepared)
                {
                    break;
                }
                yield return null;
            }

            // Fallback after the timeout: the item is marked crashed, rotation is cleared, and its
            // crash path is loaded. This second wait has no timeout.
            if (!_videoPlayer.isPrepared)
            {
                videoData.SetAsCrashed();
                _videoPlayer.gameObject.GetComponent<Image>().materialForRendering.SetFloat("_Rotation", 0);
                _videoPlayer.url = videoData.GetPathConsiderCrash();
                _videoPlayer.Prepare();
                yield return new WaitUntil(() => _videoPlayer.isPrepared);
            }

            int width;
            int height;

            // At 90 or 270 degrees the sides swap; for example, 1920x1080 recorded at 90 gives a
            // 1080x1920 frame.
            if (videoData.GetRotationConsiderCrash() == 90 || videoData.GetRotationConsiderCrash() == 270)
            {
                width = (int)_videoPlayer.height;
                height = (int)_videoPlayer.width;
            }
            else
            {
                width = (int)_videoPlayer.width;
                height = (int)_videoPlayer.height;
            }

            _videoPlayer.Play();

            // Called after Play and before the loading overlay is hidden.
            onCompleted(new Vector2(width, height));

            if (useLoading)
            {
                PopUpManager.Instance.HideLoading(LoadingType.Simple);
                _viewResizer.transform.localPosition = viewResizerOriginalPos;
            }
        }

        private void OnMediaBuilded(Vector2 size)
        {
            SetMediaToPreview(size, SizeAdjustType.AdjustFrameToMedia);
        }

        /// <summary>
        /// Runs once for each picked path. Each success raises onMediaUploaded, so listeners
        /// collect the items one by one while the preview ends on the last one.
        /// </summary>
        private IEnumerator OnMediaSelectedInGalery(string path)
        {
            if(_cropAlreadySelectedMediaBeforeNewMediaUploading)
            {
                TryCropSelectedTexture();
            }
            Prepare();

            if (FileChecker.IsImage(path))
            {
                // A max size of -1 keeps the full size, and false keeps the texture readable for
                // the crop's GetPixels.
                Texture2D texture = NativeGallery.LoadImageAtPath(path, -1, false, true, false);
                _currentMediaData = CreateImageDataObject(path, texture);
                yield return BuildImage(OnMediaUploadedSuccessful);
            }
            else if (FileChecker.IsVideo(path))
            {
                // The rotation from the file's metadata is stored so the preview can turn the
                // video back.
                float rotation = NativeGallery.GetVideoProperties(path).rotation;
                _currentMediaData = CreateVideoDataObject(path, rotation);
                yield return BuildVideo(path, OnMediaUploadedSuccessful, false);
            }
            else
            {
                OnMediaUploadingError();
            }

        }

        /// <summary>
        /// A new image is fitted into the existing frame, while a video resizes the frame to
        /// itself.
        /// </summary>
        private void OnMediaUploadedSuccessful(Vector2 mediaSize)
        {
            if (_currentMediaData is IImage)
            {
                SetMediaToPreview(mediaSize, SizeAdjustType.AdjustMediaToFrame);
            }
            else
            {
                SetMediaToPreview(mediaSize, SizeAdjustType.AdjustFrameToMedia);
            }
            onMediaUploaded?.Invoke(_currentMediaData);
        }

        /// <summary>
        /// Switches the slot to its has-media state. Input, and so cropping, is enabled only for
        /// images.
        /// </summary>
        private void SetMediaToPreview(Vector2 mediaSize, SizeAdjustType sizeAdjustType)
        {
            _uploadingButtonInsideView.gameObject.SetActive(false);

            if (_uploadingButton != null)
            {
                _uploadingButton.transform.parent.gameObject.SetActive(true);
            }

            if (_deleteButton != null)
            {
                _deleteButton.gameObject.SetActive(true);
            }

            _viewResizer.AdjustSize(mediaSize, sizeAdjustType);
            
            if(_currentMediaData is IImage)
            {
                _viewResizer.EnableInput();
            }
            else
            {
                _viewResizer.DisableInput();
            }
        }

        private void OnMediaUploadingError()
        {
        }

        public void AddMedia()
        {
            // An unassigned hook gives null, which is not false, so the browser still opens.
            if (mediaUploadingPermissionRequest?.Invoke() == false)
            {
                return;
            }

            OpenFileManager();
        }

        private void OpenFileManager()
        {
            var extensions = new[]
            {
                new ExtensionFilter("Media Files", "png", "jpg", "jpeg", "mp4", "avi", "flv", "mpeg-2"),
            };

            try
            {
                // Opens an async multi-select panel; if this throws, the catch block runs the
                // blocking panel with the same checks.
                StandaloneFileBrowser.OpenFilePanelAsync("Open File", "", extensions, true, (string[] paths) => {
                    var availableCount = availableMediasCountRequest.Invoke();
                    // Caps the batch at the available count; for example, 5 picked with 3
                    // available uses only the first 3. Any empty or rejected path among them
                    // aborts the whole batch.
                    int count = paths.Length > availableCount ? availableCount : paths.Length;
                    for (int i = 0; i < count; i++)
                    {
                        var path = paths[i];
                        if (string.IsNullOrEmpty(path)) return;
                        Debug.Log(path);
                        if (!selectedMediaValidationRequest.Invoke(path)) return;
                    }

                    StartCoroutine(BuildMediasFromGalery(count, paths));
                });
            } catch
            {
                var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", extensions, true);
                var availableCount = availableMediasCountRequest.Invoke();
                int count = paths.Length > availableCount ? availableCount : paths.Length;
                for (int i = 0; i < count; i++)
                {
                    var path = paths[i];
                    if (string.IsNullOrEmpty(path)) return;
                    if (!selectedMediaValidationRequest.Invoke(path)) return;
                }

                StartCoroutine(BuildMediasFromGalery(count, paths));
            }
        }

        /// <summary>
        /// Loads an existing album's media under one loading overlay. Each item goes through the
        /// same success path, so onMediaUploaded fires for every item.
        /// </summary>
        public void Initialize(List<MediaData> mediaDatas)
        {
            StartCoroutine(CO());
            IEnumerator CO()
            {
                PopUpManager.Instance.ShowLoading(null, LoadingType.Simple, InputDisablerType.Transparent, _viewResizer.transform.position);
                Vector3 viewResizerOriginalPos = _viewResizer.transform.localPosition;

                _viewResizer.transform.localPosition = new Vector3(0, 3000, 0);

                // Reverse order builds the first list item last, so it is the one left in the
                // preview.
                for (int i = mediaDatas.Count - 1; i >= 0; i--)
                {
                    _currentMediaData = mediaDatas[i];

                    if (_currentMediaData is IImage)
                    {
                        yield return BuildImage(OnMediaUploadedSuccessful);
                    }
                    else
                    {
                        yield return BuildVideo(_currentMediaData.path, OnMediaUploadedSuccessful, false);
                    }
                }

                PopUpManager.Instance.HideLoading(LoadingType.Simple);
                _viewResizer.transform.localPosition = viewResizerOriginalPos;
            }
           

            // Runs once the coroutine reaches its first yield, not when loading finishes.
            _isNewAlbom = false;
        }

        private IEnumerator BuildMediasFromGalery(int count, string[] paths)
        {
            // The resizer must be active for the preview and its position changes; one overlay
            // covers the whole batch.
            if (!_viewResizer.gameObject.activeSelf)
            {
                _viewResizer.gameObject.SetActive(true);
            }
            PopUpManager.Instance.ShowLoading(null, LoadingType.Simple, InputDisablerType.Transparent, _viewResizer.transform.position);
            Vector3 viewResizerOriginalPos = _viewResizer.transform.localPosition;

            _viewResizer.transform.localPosition = new Vector3(0, 3000, 0);

            for (int i = 0; i < count; i++)
            {
                var path = paths[i];

                if (!string.IsNullOrEmpty(path))
                {
                    yield return OnMediaSelectedInGalery(path);
                }
                else
                {
                    OnMediaUploadingError();
                }
            }


            PopUpManager.Instance.HideLoading(LoadingType.Simple);
            _viewResizer.transform.localPosition = viewResizerOriginalPos;
        }

        /// <summary>
        /// The data subtype follows _mediaUsage; any other usage throws NotImplementedException, as
        /// CreateImageDataObject does too.
        /// </summary>
        private MediaData CreateVideoDataObject(string path, float rotation)
        {
            switch (_mediaUsage)
            {
                case MediaUsage.Post:
                    return new VideoData(path, rotation);

                case MediaUsage.Advertisement:
                    return new AdVideoData(path, rotation);

                case MediaUsage.ProfileMain:
                    return new ProfileMainVideoData(path, rotation);

                case MediaUsage.Personal:
                    return new PersonalVideoData(path, rotation);
            }

            throw new System.NotImplementedException();
        }

        private MediaData CreateImageDataObject(string path, Texture2D texture)
        {
            switch (_mediaUsage)
            {
                case MediaUsage.Post:
                    return new ImageData(path, texture);

                case MediaUsage.Advertisement:
                    return new AdImageData(path, texture);

                case MediaUsage.ProfileMain:
                    return new ProfileMainImageData(path, texture);

                case MediaUsage.Personal:
                    return new PersonalImageData(path, texture);
            }

            throw new System.NotImplementedException();
        }
    }
}
