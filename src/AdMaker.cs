/*
 * Builds an advertisement on top of the shared post-making flow. The user adds media up to
 * Settings.AdvertisementMediasMaxCount, gives each selected media a title, description and price,
 * and sets a display duration on a circular timer. The ad is then either posted as new or sent as
 * edits to an existing one. Prepare resets the form and EditAlbom loads an ad for editing.
 * PreviewMedia fills the three text fields from the selected media, and the Awake listeners write
 * typed values back to it. The album viewer moves between the time-setter and album-viewer screens
 * by being reparented, and Advertise branches on whether _editingAlbom is set.
 */
using Utility;
using UI;

using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.IO;

using TMPro;
using System;
using System.Collections.Generic;
using System.Linq;

using Data;
using Data.Response;
using Scriptables;

public class AdMaker : PostMaker
{
    [SerializeField] TMP_InputField _link;
    [SerializeField] TMP_InputField _price;
    [SerializeField] TMP_InputField _title;
    [SerializeField] TMP_InputField _description;
    [SerializeField] TextMeshProUGUI _uploadedMediasCount;
    [SerializeField] RectTransform _albomViewerRectTf;
    [SerializeField] GameObject _albomViewerView;
    [SerializeField] GameObject _timeSeterView;
    [SerializeField] GameObject _successView;
    [SerializeField] CircularTimer _timer;
    /// <summary>
    /// Anchored position and uniform scale the album viewer takes while it sits inside the
    /// time-setter view.
    /// </summary>
    [SerializeField] Vector2 _albomViewerPosInTimeSeterView;
    [SerializeField] float _albomViewerScaleInTimeSeterView;
    [SerializeField] Button _advertiseButton;
    [SerializeField] Button _finalViewBackButton;
    [SerializeField] Material _advertiseButtonWaitingMaterial;
    [SerializeField] AdUploaderViewMinimizer _minimizer;
    [Inject(Id = "UploaderButtonLoading")] GameObject _uploaderButtonLoading;
    [Inject] AssetsSpawner _assetsSpawner;
    /// <summary>
    /// Captured in Start so the viewer can return to its layout position when it moves back to the
    /// album-viewer view.
    /// </summary>
    Vector2 _albomViewerDefaultPos;
    /// <summary>
    /// Set only by EditAlbom and cleared by Prepare; while it is non-null, Advertise sends edits
    /// instead of posting a new ad.
    /// </summary>
    MyAdAlbomData _editingAlbom;
    /// <summary>
    /// Receives the updated ad once the server accepts the edits.
    /// </summary>
    Action<AdAlbomData> _onEdited;

    protected void Awake()
    {
        // Title and description edits go straight into the selected media; with nothing selected
        // the typed text is not stored anywhere.
        _title.onValueChanged.AddListener(delegate (string value)
        {
            if (SelectedMediaData == null)
            {
                return;
            }
            (SelectedMediaData as IAdMedia).SetTitle(value);
        });

        _description.onValueChanged.AddListener(delegate (string value)
        {
            if (SelectedMediaData == null)
            {
                return;
            }
            (SelectedMediaData as IAdMedia).SetDescription(value);
        });
        // Keeps the field in the form "$ <number>" and stores the parsed number as the selected
        // media's price.
        _price.onValueChanged.AddListener(delegate (string value)
        {
            // Dashes are stripped, and nothing else is done in this call.
            if(_price.text.Contains('-'))
            {
                _price.text = _price.text.Replace("-", "");
                return;
            }
            if (value != string.Empty)
            {
                // A value without the prefix gets it: typing "5" into an empty field turns the
                // text into "$ 5", and the caret moves to the end.
                if (value[0] != '$')
                {
                    _price.text = "$ " + value;
                    _price.caretPosition = _price.text.Length;
                    _price.MoveToEndOfLine(false, false);
                }
                else if (value.Length <= 2)
                {
                    _price.text = string.Empty;
                }
            }


            if (_price.text.Length > 0 && _price.text[0] == '$')
            {
                string correctFormatedString = _price.text;
                // Substring(2) skips the "$ " prefix, so "$ 12.5" stores 12.5; text that does not
                // parse leaves the stored price unchanged.
                if (decimal.TryParse(correctFormatedString.Substring(2, correctFormatedString.Length - 2) ?? "", out decimal price))
                {
                    (SelectedMediaData as IAdMedia)?.SetPrice((double)price);
                }
            }
            else if (string.IsNullOrEmpty(_price.text))
            {
                (SelectedMediaData as IAdMedia)?.SetPrice(-1);
            }
        });
    }

    private void Start()
    {
        _albomViewerDefaultPos = _albomViewerRectTf.anchoredPosition;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Loads the ad into the maker as a copy, as PersonalPostMaker.EditAlbom does an album;
    /// Advertise then sends only the changes, and the ad takes them once the server accepts.
    /// </summary>
    public void EditAlbom(AdAlbomData albomData, Action<AdAlbomData> onEdited)
    {
        // Prepare clears _editingAlbom, so it must run before the ad is assigned below.
        Prepare();
        _onEdited = onEdited;
        _editingAlbom = albomData as MyAdAlbomData;
        _link.text = _editingAlbom.link;
        // The uploader works on the clone's media while _editingAlbom keeps the originals, which
        // UpdateEditedAlbom compares against.
        _mediaUploader.Initialize(_editingAlbom.Clone().Medias);
    }

    public override void Prepare()
    {
        // Any exception thrown during the reset is caught and discarded, so the steps after the
        // failing one are skipped.
        try
        {
            base.Prepare();
            _editingAlbom = null;
            _link.text = string.Empty;
            _price.text = string.Empty;
            _title.text = string.Empty;
            _description.text = string.Empty;
            _uploadedMediasCount.text = string.Format("0/{0}", Settings.Instance.AdvertisementMediasMaxCount);
            _timer.Reset();
            _mediaUploader.gameObject.SetActive(true);
        }
        catch { }
    }

    protected override void PreviewMedia(Data.MediaData mediaData)
    {
        base.PreviewMedia(mediaData);
        // With nothing selected the fields are locked and cleared, so no stale values from the
        // previous media stay visible.
        if (SelectedMediaData == null)
        {
            _link.interactable = false;
            _price.interactable = false;
            _title.interactable = false;
            _description.interactable = false;

            _title.text = string.Empty;
            _description.text = string.Empty;
            _price.text = string.Empty;
        }
        else
        {
            _link.interactable = true;
            _price.interactable = true;
            _title.interactable = true;
            _description.interactable = true;

            _title.text = (SelectedMediaData as IAdMedia).GetTitle();
            _description.text = (SelectedMediaData as IAdMedia).GetDescription();
            // A negative price means no price and shows an empty field; any other price is written
            // in the "$ " form that the price listener parses.
            _price.text = (SelectedMediaData as IAdMedia).GetPrice() < 0 ? string.Empty : _price.text = "$ " + (SelectedMediaData as IAdMedia).GetPrice().ToString();
        }
    }

    protected override AlbomData CreateAndSetAlbomObject()
    {
        // The base object is cast to MyAdAlbomData and given the link from its field.
        MyAdAlbomData albom = base.CreateAndSetAlbomObject() as MyAdAlbomData;
        albom.link = _link.text;
        return albom;
    }

    protected override void CreateNewMediaObjectInAlbom(Data.MediaData mediaData)
    {
        base.CreateNewMediaObjectInAlbom(mediaData);
        // The counter shows "current/max"; for example, 3 media with a maximum of 10 reads "3/10".
        _uploadedMediasCount.text = string.Format("{0}/{1}", _albomMedias.Count, Settings.Instance.AdvertisementMediasMaxCount);
    }

    protected override void RemoveMediaObjectFromAlbom(Data.MediaData mediaData)
    {
        base.RemoveMediaObjectFromAlbom(mediaData);
        _uploadedMediasCount.text = string.Format("{0}/{1}", _albomMedias.Count, Settings.Instance.AdvertisementMediasMaxCount);
    }

    protected override int AvailableMediasCountRequestHandler()
    {
        // Remaining free slots; with a maximum of 10 and 3 media this gives 7.
        return Settings.Instance.AdvertisementMediasMaxCount - _albomMedias.Count;
    }

    protected override bool MediaUploadingPermissionRequestHandler()
    {
        // Refuses any further media once the count reaches the maximum, and shows the limit in a
        // warning.
        if (_albomMedias.Count >= Settings.Instance.AdvertisementMediasMaxCount)
        {
            PopUpManager.Instance.ShowWarningPopUp(string.Format("Files should not be more than {0}", Settings.Instance.AdvertisementMediasMaxCount));
            return false;
        }

        return true;
    }

    protected override bool SelectedMediaValidationRequestHandler(string mediaPath)
    {
        FileInfo media = new FileInfo(mediaPath);
        // Compared in fractional megabytes, so with a 5 MB limit a 5.1 MB file is refused.
        if (media.Length / 1024f / 1024 > Settings.Instance.AdvertisementMediaMaxSize)
        {
            PopUpManager.Instance.ShowWarningPopUp(string.Format("Files should not be larger than {0}MB", Settings.Instance.AdvertisementMediaMaxSize));
            return false;
        }
        return true;
    }

    public void GoToTimeSeterView()
    {
        // An empty album cannot move on to setting the time.
        if(_albomMedias.Count == 0)
        {
            return;
        }
        _timeSeterView.SetActive(true);
        // The album viewer is reparented under the time-setter view and initialized, then placed
        // at the configured position and scale there.
        _albomViewer.transform.SetParent(_timeSeterView.transform);
        InitializeAlbomViewer();
        _albomViewerRectTf.anchoredPosition = _albomViewerPosInTimeSeterView;
        _albomViewerRectTf.localScale = _albomViewerScaleInTimeSeterView * Vector3.one;
        _mediaUploader.gameObject.SetActive(false);
    }

    public void GoToAlbomViewerView()
    {
        _albomViewerView.SetActive(true);
        _albomViewer.transform.SetParent(_albomViewerView.transform);
        _albomViewerRectTf.anchoredPosition = _albomViewerDefaultPos;
        _albomViewerRectTf.localScale = Vector3.one;
        (_albomViewer.AlbomData as MyAdAlbomData).duration = _timer.GetNumber();
        _timeSeterView.SetActive(false);
    }

    public void BackToMediaUploaderView()
    {
        // The album viewer stays parented under the hidden time-setter view.
        _timeSeterView.SetActive(false);
        _mediaUploader.gameObject.SetActive(true);
    }

    public void BackToTimeSeterView()
    {
        // Same placement as GoToTimeSeterView, but the viewer is not initialized again.
        _timeSeterView.SetActive(true);
        _albomViewer.transform.SetParent(_timeSeterView.transform);
        _albomViewerRectTf.anchoredPosition = _albomViewerPosInTimeSeterView;
        _albomViewerRectTf.localScale = _albomViewerScaleInTimeSeterView * Vector3.one;
        _albomViewerView.SetActive(false);
    }

    public void Advertise()
    {
        // When an ad is being edited, only the changes are sent, and the upload UI and minimizer
        // below are skipped.
        if (_editingAlbom != null)
        {
            UpdateEditedAlbom();
            return;
        }
        SetWaitingToUpload();
        MyAdAlbomData albom = _albomViewer.AlbomData as MyAdAlbomData;
        RequestManager.PostAdAlbom(albom, (advertisementID) =>
        {
            // On success the ad is added to the local profile list, which avoids a reload.
            RuntimeData.MyProfileData.advertisements.Add(albom);
            SetUploadSuccess();
            MemoryCleaner.Instance.MixedClean(true);
        },
        (errorCode, errorMessage) =>
        {
            // On failure the controls are restored and the error pop-up offers Advertise as a
            // retry.
            SetUploadError(errorCode, errorMessage);
            MemoryCleaner.Instance.MixedClean(true);
        });
        // An Advertisement is built from the album right after the request is sent, and the view
        // is minimized; SetUploadError maximizes it again.
        new Advertisement(albom);
        _minimizer.Minimize();
    }

    /// <summary>
    /// Sends what changed against the ad being edited: media removed, media whose image size,
    /// texts or price changed (a texture only with a new size), new media, and the link.
    /// </summary>
    void UpdateEditedAlbom()
    {
        MyAdAlbomData albom = _albomViewer.AlbomData as MyAdAlbomData;
        // Media with id 0 were added during this edit and have no server id yet.
        var newMedias = albom.medias.Where(media => media.id == 0).ToList();
        // Ids present in the original ad but missing from the edited album were removed.
        var deletedMediaIds = _editingAlbom.medias.Where(old => albom.medias.All(media => media.id != old.id)).Select(old => old.id).ToList();
        var changedMedias = new List<MediaData>();
        foreach (var media in albom.medias.Where(media => media.id != 0).Cast<AdMediaData>())
        {
            var old = _editingAlbom.medias.First(m => m.id == media.id) as AdMediaData;
            // Only image media can count as resized, by comparing texture width and height with
            // the original's.
            var resized = media is IImage image && (image.GetTexture().width != (old as IImage).GetTexture().width || image.GetTexture().height != (old as IImage).GetTexture().height);
            if (!resized && media.title == old.title && media.description == old.description && media.price == old.price)
                continue;
            // A resized media is sent with its texture; otherwise a plain AdMediaData carries only
            // the id, texts and price.
            var altered = resized ? new AdImageData(media.path, (media as IImage).GetTexture()) : new AdMediaData();
            altered.id = media.id;
            altered.title = media.title;
            altered.description = media.description;
            altered.price = media.price;
            changedMedias.Add(altered);
        }

        PopUpManager.Instance.ShowLoading(null, LoadingType.Simple);
        RequestManager.UpdateAdAlbom(_editingAlbom.id, albom.link, deletedMediaIds, changedMedias, newMedias, _ =>
        {
            PopUpManager.Instance.HideLoading(LoadingType.Simple);
            // The original ad object is updated in place, so any holder of that reference sees the
            // new link and media before the callback runs.
            var edited = _editingAlbom;
            var onEdited = _onEdited;
            edited.link = albom.link;
            edited.Medias.Clear();
            edited.Medias.AddRange(albom.Medias);
            _albomViewerView.SetActive(false);
            gameObject.SetActive(false);
            PopUpManager.Instance.ShowDisappearingPopUpPrefab(Messages.Instance.Updated, null);
            onEdited?.Invoke(edited);
        },
        (_, _) =>
        {
            // On failure the maker stays open with the edits intact, so the user can try again.
            PopUpManager.Instance.HideLoading(LoadingType.Simple);
            PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Messages.Instance.SomethingWentWrongUpdatingFormat, "the advertisement"), null);
        });
    }

    void SetWaitingToUpload()
    {
        // Both buttons are locked so that no second upload or back navigation can start while the
        // request runs.
        _finalViewBackButton.interactable = false;
        _advertiseButton.interactable = false;
        _advertiseButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Uploading";
        _advertiseButton.GetComponent<Image>().material = _advertiseButtonWaitingMaterial;
        _uploaderButtonLoading.SetActive(true);
    }

    void SetUploadError(int code, string errorMessage)
    {
        _minimizer.Maximize();
        _finalViewBackButton.interactable = true;
        _advertiseButton.interactable = true;
        _advertiseButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Advertise";
        _advertiseButton.GetComponent<Image>().material = null;
        // Advertise is passed as the retry action of the error pop-up.
        PopUpManager.Instance.ShowRequestErrorPopUp(code, errorMessage, Advertise, null);
        _uploaderButtonLoading.SetActive(false);
    }

    void SetUploadSuccess()
    {
        _advertiseButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Advertise";
        _advertiseButton.GetComponent<Image>().material = null;
        // The maker is released without animation before the success pop-up shows.
        DestroyThisGameobject(false);
        PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.PostUploaded, new Vector2(0, 650), 2);
        _uploaderButtonLoading.SetActive(false);
    }

    public void DestroyThisGameobject (bool withAnim)
    {
        // The release is delegated to the AddressableReleaser on this object, and withAnim is
        // passed through.
        GetComponent<AddressableReleaser> ().TryRelease (withAnim);
    }
}
