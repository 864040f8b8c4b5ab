/*
 * Drives the user's own profile screen. It shows the main photo or video, view count, karma and
 * four editable text fields from RuntimeData.MyProfileData. Field edits and a newly uploaded main
 * media are sent through RequestManager, and the runtime profile is updated only when the request
 * succeeds. MediaUploader reaches this controller through static events and delegate hooks, which
 * report uploads and deletions and ask for limits and validation. Two collapsible panels are
 * animated with DOTween. Because either panel must be open before the other is toggled, their
 * toggles can chain through stored callbacks. Selecting an album hides this screen and opens a
 * viewer, which calls back to show the screen again.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;
using UI;
using Data;

public class MyProfileFirstViewController : MonoBehaviour
{

    /// <summary>
    /// Area covered by the loading indicator while the main media is being saved.
    /// </summary>
    [SerializeField] private RectTransform _mainMediaView;

    [SerializeField] private GameObject _readvertiseView;
    [SerializeField] private CircularTimer _timer;
    [SerializeField] private ProfilePersonalAlbomsView _albomsView;
    [SerializeField] private AdAlbomsView _myAdAlbomsView;
    [SerializeField] private SavedAdAlbomsView _savedAdAlbomsView;
    [SerializeField] private MyPersonalAlbomViewer _albomViewer;
    [SerializeField] private MyAdAlbomViewer _myAdAlbomViewer;
    [SerializeField] private SavedAdAlbomViewer _savedAdAlbomViewer;
    [SerializeField] private MediaUploader _mediaUploader;
    [SerializeField] private ViewResizer _viewResizer;

    [SerializeField] private GameObject _profileMainMediaView;
    [SerializeField] private Button _profileMainMediaSaveButton;
    [SerializeField] private ViewsShower _viewsShower;
    [SerializeField] private Karma _karma;
    [SerializeField] private TMP_InputField _name;
    [SerializeField] private TMP_InputField _bio;
    [SerializeField] private TMP_InputField _email;
    [SerializeField] private TMP_InputField _phoneNumber;

    /// <summary>
    /// Every tween in both panel toggles uses this duration and runs in parallel, so one toggle
    /// takes this long in total.
    /// </summary>
    [SerializeField] private float _animationDuration = 0.5f;

    [SerializeField] private RectTransform _parentView;
    [SerializeField] private RectTransform _topView;
    [SerializeField] private RectTransform _bottomView;

    [SerializeField] private RectTransform _mediasView;
    [SerializeField] private RectTransform _settingsView;

    [SerializeField] private Button _topViewButton;
    [SerializeField] private Button _bottomViewButton;
    [SerializeField] private RectTransform _albomsViewContent;
    [SerializeField] private RectTransform _settingsContentView;

    [Header("Top view")]
    [SerializeField] private float _topViewOpenY;
    [SerializeField] private float _topViewCloseY;
    [SerializeField] private float _topViewButtonOpenY;
    [SerializeField] private float _topViewButtonCloseY;
    [SerializeField] private float _mediasViewOpenedHeight;
    [SerializeField] private float _mediasViewClosedHeight;

    [Header("Bottom view")]
    [SerializeField] private float _bottomViewCloseY;
    [SerializeField] private float _bottomViewOpenY;
    [SerializeField] private float _bottmViewButtonCloseY;
    [SerializeField] private float _bottomViewButtonOpenY;
    [SerializeField] private float _settingsViewOpenedHeight;
    [SerializeField] private float _settingsViewClosedHeight;

    /// <summary>
    /// Main media about to be saved or currently shown; set by the upload event and again by
    /// ActivateAndInitializeProfileMainMediaView, and null when there is none.
    /// </summary>
    private ProfileMainMediaData _profileMainMedia;

    /// <summary>
    /// These flags change only in a sequence's onComplete, so during an animation they still
    /// describe the state from before it.
    /// </summary>
    private bool _isTopViewOpened = true;
    private bool _isBottomViewOpened = true;

    /// <summary>
    /// Continuations set when one panel must reopen before the other can close; each is invoked
    /// after its panel finishes reopening.
    /// </summary>
    private UnityEngine.Events.UnityAction _onTopViewOpened;
    private UnityEngine.Events.UnityAction _onBottomViewOpened;

    /// <summary>
    /// Text captured when a field is selected, so that end-edit or deselect can skip a request when
    /// nothing changed.
    /// </summary>
    private string _nameLastText;
    private string _bioLastText;
    private string _emailLastText;
    private string _phoneLastText;

    /// <summary>
    /// Each field is hooked to both onEndEdit and onDeselect, so an edit is committed whether the
    /// user submits or just leaves the field.
    /// </summary>
    private void Awake()
    {
        _profileMainMediaSaveButton.onClick.AddListener(OnMainMediaSaveButtonClick);

        _topViewButton.onClick.AddListener(ChangeTopViewActivity);
        _bottomViewButton.onClick.AddListener(ChangeBottomViewActivity);

        _name.onEndEdit.AddListener(OnNameChanged);
        _name.onDeselect.AddListener(OnNameChanged);
        _bio.onEndEdit.AddListener(OnBioChanged);
        _bio.onDeselect.AddListener(OnBioChanged);
        _email.onEndEdit.AddListener(OnEmailChanged);
        _email.onDeselect.AddListener(OnEmailChanged);
        _phoneNumber.onEndEdit.AddListener(OnPhoneNumberChanged);
        _phoneNumber.onDeselect.AddListener(OnPhoneNumberChanged);
        // These captures run on select, before any edit; that makes the later comparison mean
        // "changed since focus".
        _name.onSelect.AddListener((value) => _nameLastText = _name.text);
        _bio.onSelect.AddListener((value) => _bioLastText = _bio.text);
        _email.onSelect.AddListener((value) => _emailLastText = _email.text);
        _phoneNumber.onSelect.AddListener((value) => _phoneLastText = _phoneNumber.text);
    }

    /// <summary>
    /// The three request hooks are assigned with '=' rather than subscribed, so they replace any
    /// handler MediaUploader already held, and OnDisable does not reset them.
    /// </summary>
    private void OnEnable()
    {
        MediaUploader.onMediaUploaded += SetProfileMainMedia;
        MediaUploader.onMediaDeleted += RemoveProfileMainMedia;
        PersonalAlbomPreviewer.OnSelected += OnAlbomSelected;
        AdAlbomPreviewer.OnSelected += OnAdAlbomSelected;
        MediaUploader.availableMediasCountRequest = AvailableMediasCountRequestHandler;
        MediaUploader.mediaUploadingPermissionRequest = MediaUploadingPermissionRequestHandler;
        MediaUploader.selectedMediaValidationRequest = SelectedMediaValidationRequestHandler;
        Utility.UI.AdsSelectionManager.OnRemoved += OnRemovedFromSavedAds;
        Utility.UI.MyAdsSelectionManager.OnRemoved += OnAdAlbomDeleted;
    }

    /// <summary>
    /// Hiding this object for an album viewer triggers this method, so selections and uploads are
    /// ignored until OnCameBackFromAlbomViewerView reactivates it.
    /// </summary>
    private void OnDisable()
    {
        MediaUploader.onMediaUploaded -= SetProfileMainMedia;
        MediaUploader.onMediaDeleted -= RemoveProfileMainMedia;
        PersonalAlbomPreviewer.OnSelected -= OnAlbomSelected;
        AdAlbomPreviewer.OnSelected -= OnAdAlbomSelected;
        Utility.UI.AdsSelectionManager.OnRemoved -= OnRemovedFromSavedAds;
        Utility.UI.MyAdsSelectionManager.OnRemoved -= OnAdAlbomDeleted;
    }

    private void OnReadvertiseNeed(Action<int> onTimerseted)
    {
        _readvertiseView.SetActive(true);
    }

    /// <summary>
    /// Example: select the field while it reads "Ann", leave it unchanged, and no request is sent.
    /// Change it to "Anna" and an update is sent.
    /// </summary>
    public void OnNameChanged(string name)
    {
        if (name != _nameLastText)
        {
            // The lambda captures the new text; RuntimeData is written only in the success
            // callback.
            UpdateStringValue(name, StringInfo.Name, () => RuntimeData.MyProfileData.name = name);
        }
    }

    public void OnBioChanged(string bio)
    {
        if (bio != _bioLastText)
        {
            UpdateStringValue(bio, StringInfo.Bio, () => RuntimeData.MyProfileData.bio = bio);
        }
    }
 
    public void OnEmailChanged(string email)
    {
        if (email != _emailLastText)
        {
            UpdateStringValue(email, StringInfo.Email, () => RuntimeData.MyProfileData.email = email);
        }
    }

    public void OnPhoneNumberChanged(string phoneNumber)
    {
        if (phoneNumber != _phoneLastText)
        {
            UpdateStringValue(phoneNumber, StringInfo.PhoneNumber, () => RuntimeData.MyProfileData.phoneNumber = phoneNumber);
        }
    }

    /// <summary>
    /// Both outcomes show a two-second popup formatted with the enum name. onSuccess runs only on
    /// success, so after a failure the runtime data keeps the old value while the input field keeps
    /// the new text.
    /// </summary>
    private void UpdateStringValue(string value, StringInfo type, Action onSuccess) 
    {
        RequestManager.UpdateStringData(value, type, _ =>
        {
            PopUpManager.Instance.ShowDisappearingPopUpPrefab(
                    string.Format(Scriptables.Messages.Instance.UpdatedFormat, type.ToString()),
                    null, 2.0f);

            onSuccess?.Invoke();
        },
        (code, message) =>
        {
            PopUpManager.Instance.ShowDisappearingPopUpPrefab(
                    string.Format(Scriptables.Messages.Instance.SomethingWentWrongUpdatingFormat, type.ToString()),
                    null, 2.0f);
        });
    }

    /// <summary>
    /// Only images are cropped before saving; any other media is saved as is.
    /// </summary>
    private void OnMainMediaSaveButtonClick()
    {
        if (_profileMainMedia is IImage)
        {
            _mediaUploader.TryCropSelectedTexture();
        }

        SaveProfileMainMedia(_profileMainMedia);
    }

    /// <summary>
    /// Shows a simple loading overlay over _mainMediaView with a transparent input blocker, and
    /// hides it in both the success and failure callbacks.
    /// </summary>
    private void SaveProfileMainMedia(MediaData mediaData)
    {
        PopUpManager.Instance.ShowLoading(_mainMediaView, LoadingType.Simple, InputDisablerType.Transparent);

        RequestManager.UpdateProfileMainMedia(mediaData, (path) =>
        {
            PopUpManager.Instance.HideLoading(LoadingType.Simple);
            // The server-returned path is stored on the media before it is displayed and copied
            // into the runtime profile.
            mediaData.path = path;

            _viewResizer.gameObject.SetActive(false);

            ActivateAndInitializeProfileMainMediaView(mediaData);
            // This takes _profileMainMedia, which the previous call has just set from mediaData
            // with an 'as' cast.
            RuntimeData.MyProfileData.mainMedia = _profileMainMedia;

            PopUpManager.Instance.ShowDisappearingPopUpPrefab(
                Scriptables.Messages.Instance.Saved,
                    null, 2.0f);
        },
        (code, message) =>
        {
            PopUpManager.Instance.HideLoading(LoadingType.Simple);
            PopUpManager.Instance.ShowDisappearingPopUpPrefab(
                string.Format(Scriptables.Messages.Instance.SomethingWentWrongSavingFormat, "profile picture"),
                    null, 2.0f);
        });
    }

    /// <summary>
    /// The 'as' cast makes any uploaded media that is not ProfileMainMediaData count as null.
    /// </summary>
    private void SetProfileMainMedia(MediaData mediaData)
    {
        _profileMainMedia = mediaData as ProfileMainMediaData;
    }

    /// <summary>
    /// Image and video child views are looked up including inactive ones, so they are found even
    /// while hidden. Exactly one of them stays active for non-null media.
    /// </summary>
    private void ActivateAndInitializeProfileMainMediaView(MediaData mediadata)
    {
        _profileMainMediaView.SetActive(true);
        var imageView = _profileMainMediaView.GetComponentInChildren<AlbomImage>(true);
        var videoView = _profileMainMediaView.GetComponentInChildren<AlbomVideo>(true);

        // Null input hides both child views but leaves the container active, and it clears the
        // stored main media.
        if (mediadata == null)
        {
            imageView.gameObject.SetActive(false);
            videoView.gameObject.SetActive(false);
            _profileMainMedia = null;

            return;
        }

        _profileMainMedia = mediadata as ProfileMainMediaData;

        AlbomMedia albomMedia;

        // Anything that does not implement IImage is shown with the video view.
        if (mediadata is IImage)
        {
            albomMedia = imageView;
            videoView.gameObject.SetActive(false);
        }
        else
        {
            albomMedia = videoView;
            imageView.gameObject.SetActive(false);
        }

        albomMedia.gameObject.SetActive(true);
        albomMedia.Initialize(mediadata);
    }

    /// <summary>
    /// Reacts to MediaUploader's delete event by closing the resizer and clearing the main media
    /// from both the runtime profile and the view.
    /// </summary>
    private void RemoveProfileMainMedia(MediaData mediaData)
    {
            Debug.Log("removed");

            _viewResizer.gameObject.SetActive(false);

            RuntimeData.MyProfileData.mainMedia = null;
            ActivateAndInitializeProfileMainMediaView(null);
    }

    /// <summary>
    /// Fills the screen from RuntimeData.MyProfileData. The login username then overwrites either
    /// the phone or the email field.
    /// </summary>
    public void SetState()
    {
        ActivateAndInitializeProfileMainMediaView(RuntimeData.MyProfileData.mainMedia);

        _viewsShower.SetCount(RuntimeData.MyProfileData.views);
        _karma.SetValue(RuntimeData.MyProfileData.karma);
        _name.text = RuntimeData.MyProfileData.name;
        _bio.text = RuntimeData.MyProfileData.bio;
        _email.text = RuntimeData.MyProfileData.email;
        _phoneNumber.text = RuntimeData.MyProfileData.phoneNumber;

        // This pattern matches phone-like usernames: an optional +, digits, optional brackets,
        // dashes, dots and spaces, ending in a digit. Any username that does not match is treated
        // as an email.
        string phonePattern = @"^\+?(\d[\d-. ]+)?(\([\d-. ]+\))?[\d-. ]+\d$";

        //phone
        if (System.Text.RegularExpressions.Regex.IsMatch(RuntimeData.MyProfileData.AuthData.Username, phonePattern))
        {
            // The username replaces the stored phone number set a few lines above, and the field
            // is locked so the login identifier can't be edited here.
            _phoneNumber.interactable = false;
            _phoneNumber.text = RuntimeData.MyProfileData.AuthData.Username;
        }
        //email
        else
        {
            // Same rule for email logins: the email field shows the username and becomes
            // read-only.
            _email.interactable = false;
            _email.text = RuntimeData.MyProfileData.AuthData.Username;
        }
    }

    public void OnMainMediaHolded()
    {
        // Does nothing until a main media exists; otherwise it gives a short vibration and opens
        // the preview.
        if (RuntimeData.MyProfileData.mainMedia != null)
        {
            AudioManager.Instance.Vibrate(0.09f);
            _mediaUploader.PreviewMedia(RuntimeData.MyProfileData.mainMedia);
        }
    }

    /// <summary>
    /// Builds one sequence in which the button turns 540 degrees while the panel moves, the button
    /// moves and the medias view resizes. RotateMode.FastBeyond360 keeps the extra half turn, so
    /// the arrow ends flipped by 180 degrees. UI input is blocked until the sequence completes.
    /// </summary>
    private void ChangeTopViewActivity()
    {
        var rotation = _topViewButton.transform.DOLocalRotate(_topViewButton.transform.localEulerAngles + new Vector3(0, 0, 540), _animationDuration, RotateMode.FastBeyond360);
        Tween move = null;
        Tween moveButton = null;
        Tween resize = null;
        Tween moveContent = null;

        if (_isTopViewOpened)
        {
            move = _parentView.DOAnchorPosY(_topViewCloseY, _animationDuration);
            moveButton = _topViewButton.GetComponent<RectTransform>().DOAnchorPosY(_topViewButtonCloseY, _animationDuration);
            // The album list is reset to its top and made visible before it grows, so it opens at
            // its first row.
            _albomsViewContent.anchoredPosition = new Vector2(_albomsViewContent.anchoredPosition.x, 0.0f);
            _mediasView.gameObject.SetActive(true);
            resize = _mediasView.DOSizeDelta(new Vector2(_mediasView.sizeDelta.x, _mediasViewOpenedHeight), _animationDuration);
        }
        else
        {
            move = _parentView.DOAnchorPosY(_topViewOpenY, _animationDuration);
            moveButton = _topViewButton.GetComponent<RectTransform>().DOAnchorPosY(_topViewButtonOpenY, _animationDuration);
            resize = _mediasView.DOSizeDelta(new Vector2(_mediasView.sizeDelta.x, _mediasViewClosedHeight), _animationDuration);
            // On reopening, the list scrolls back to zero while it shrinks. It is deactivated only
            // in onComplete, after the shrink has finished.
            moveContent = _albomsViewContent.DOAnchorPosY(0.0f, _animationDuration);
        }

        PopUpManager.Instance.DisableUiInput();

        Sequence sequence = DOTween.Sequence();
        sequence.Append(rotation);
        sequence.Join(move);
        sequence.Join(moveButton);
        sequence.Join(resize);

        if (moveContent != null)
        {
            sequence.Join(moveContent);
        }

        sequence.onComplete += () =>
        {
            _isTopViewOpened = !_isTopViewOpened;

            if (_isTopViewOpened)
            {
                _mediasView.gameObject.SetActive(false);
            }

            PopUpManager.Instance.EnableUiInput();

            if (_isTopViewOpened)
            {
                _onTopViewOpened?.Invoke();
            }
        };

        // If the bottom panel is closed, it is toggled open first, and this sequence's Play is
        // stored in _onBottomViewOpened to run when that finishes.
        if (!_isBottomViewOpened)
        {
            _onBottomViewOpened = () => sequence.Play();
            ChangeBottomViewActivity();
        }
        else
        {
            sequence.Play();
        }
    }

    /// <summary>
    /// Mirror of ChangeTopViewActivity for the bottom panel and the settings view. When this panel
    /// closes, its content also moves, and it moves back to zero when the panel reopens.
    /// </summary>
    private void ChangeBottomViewActivity()
    {
        var rotation = _bottomViewButton.transform.DOLocalRotate(_bottomViewButton.transform.localEulerAngles + new Vector3(0, 0, 540), _animationDuration, RotateMode.FastBeyond360);
        Tween move = null;
        Tween moveButton = null;
        Tween moveContent = null;
        Tween resize = null;
        Tween moveContentBack = null;

        if (_isBottomViewOpened)
        {
            move = _bottomView.DOAnchorPosY(_bottomViewCloseY, _animationDuration);
            moveButton = _bottomViewButton.GetComponent<RectTransform>().DOAnchorPosY(_bottmViewButtonCloseY, _animationDuration);
            moveContent = _settingsContentView.DOAnchorPosY(1000.0f, _animationDuration);
            _settingsView.gameObject.SetActive(true);
            resize = _settingsView.DOSizeDelta(new Vector2(_mediasView.sizeDelta.x, _settingsViewOpenedHeight), _animationDuration);
        }
        else
        {
            move = _bottomView.DOAnchorPosY(_bottomViewOpenY, _animationDuration);
            moveButton = _bottomViewButton.GetComponent<RectTransform>().DOAnchorPosY(_bottomViewButtonOpenY, _animationDuration);
            resize = _settingsView.DOSizeDelta(new Vector2(_mediasView.sizeDelta.x, _settingsViewClosedHeight), _animationDuration);
            moveContentBack = _settingsContentView.DOAnchorPosY(0.0f, _animationDuration);
        }

        PopUpManager.Instance.DisableUiInput();

        Sequence sequence = DOTween.Sequence();
        sequence.Append(rotation);
        sequence.Join(move);
        sequence.Join(moveButton);
        sequence.Join(resize);

        if (moveContent != null)
        {
            sequence.Join(moveContent);
        }

        if (moveContentBack != null)
        {
            sequence.Join(moveContentBack);
        }

        sequence.onComplete += () =>
        {
            _isBottomViewOpened = !_isBottomViewOpened;

            if (_isBottomViewOpened)
            {
                _settingsView.gameObject.SetActive(false);
            }

            PopUpManager.Instance.EnableUiInput();

            if (_isBottomViewOpened)
            {
                _onBottomViewOpened?.Invoke();
            }
        };

        // Same chaining in the other direction: a closed top panel is reopened before this
        // sequence is played.
        if (!_isTopViewOpened)
        {
            _onTopViewOpened = () => sequence.Play();
            ChangeTopViewActivity();
        }
        else
        {
            sequence.Play();
        }
    }

    /// <summary>
    /// Hides this screen, which also unsubscribes it, then shows the viewer's parent and passes
    /// callbacks for edit, delete and return.
    /// </summary>
    private void OnAlbomSelected(MyPersonalAlbomData albomData)
    {
        gameObject.SetActive(false);
        _albomViewer.transform.parent.gameObject.SetActive(true);
        _albomViewer.Initialize(albomData, OnAlbomEdited, OnAlbomDeleted, OnCameBackFromAlbomViewerView);
    }

    private void OnAdAlbomSelected(AdAlbomData albomData)
    {
        // The selection event is static, so this check ignores selections made while another page
        // is current.
        if(RuntimeData.CurrentPage != Page.MyProfile) { return; }

        gameObject.SetActive(false);

        if (albomData is MyAdAlbomData)
        {
            _myAdAlbomViewer.transform.parent.gameObject.SetActive(true);
            _myAdAlbomViewer.Initialize(albomData, OnAdAlbomEdited, OnAdAlbomDeleted, OnCameBackFromAlbomViewerView);
        }
        else
        {
            Debug.Log("saved ad selected");

            _savedAdAlbomViewer.transform.parent.gameObject.SetActive(true);
            // The viewer gets the entry stored in savedAds under the album's id, not the object
            // that was selected.
            _savedAdAlbomViewer.Initialize(RuntimeData.MyProfileData.savedAds[albomData.id], OnCameBackFromAlbomViewerView, OnRemovedFromSavedAds);
        }
    }

    /// <summary>
    /// Limits the profile main media upload to a single item.
    /// </summary>
    protected int AvailableMediasCountRequestHandler()
    {
        return 1;
    }

    protected bool MediaUploadingPermissionRequestHandler()
    {
        return true;
    }

    /// <summary>
    /// Validates a picked file first by size in megabytes, then by video length, and shows a
    /// warning popup for the first limit that fails.
    /// </summary>
    protected bool SelectedMediaValidationRequestHandler(string mediaPath)
    {
        //need to check size and duration
        var fileSize = new System.IO.FileInfo(mediaPath).Length;
        // In fractional megabytes: with a 5 MB limit, a 5.9 MB file (6,186,598 bytes / 1,048,576
        // = 5.9) is refused.
        var fileSizeMB = fileSize / (1024f * 1024);

        //we show message for a while about max file length and return
        if (fileSizeMB > Scriptables.Settings.Instance.ProfileMainMediaMaxSize)
        {
            UI.PopUpManager.Instance.ShowWarningPopUp("Files should not be larger than " + $"{Scriptables.Settings.Instance.ProfileMainMediaMaxSize}MB");

            return false;
        }

        //we show message for a while about max video length and return
        if (FileChecker.IsVideo(mediaPath) && NativeGallery.GetVideoProperties(mediaPath).duration / 1000 > Scriptables.Settings.Instance.ProfileMainMediaMaxDuration)
        {
            UI.PopUpManager.Instance.ShowWarningPopUp("Videos should not be longer than " + $"{Scriptables.Settings.Instance.ProfileMainMediaMaxDuration} seconds");

            return false;
        }

        return true;
    }

    /// <summary>
    /// A null result means nothing was saved, so the personal album list is rebuilt only when
    /// edited data comes back.
    /// </summary>
    private void OnAlbomEdited(PersonalAlbomData albomData)
    {
        if (albomData != null)
        {
            _albomsView.Initialize(RuntimeData.MyProfileData.personalAlboms);
        }
    }

    /// <summary>
    /// The runtime type decides which list is rebuilt: the user's own ads or the saved ones.
    /// </summary>
    private void OnAdAlbomEdited(AdAlbomData albomData)
    {
        if (albomData != null)
        {
            if (albomData is MyAdAlbomData)
            {
                _myAdAlbomsView.Initialize(RuntimeData.MyProfileData.advertisements);
            }
            else
            {
                _savedAdAlbomsView.Initialize(RuntimeData.MyProfileData.savedAds);
            }
        }
    }

    /// <summary>
    /// Removes the album from the runtime list before rebuilding the view, so the rebuilt list no
    /// longer contains it, then returns to this screen.
    /// </summary>
    private void OnAlbomDeleted(MyPersonalAlbomData albomData)
    {
        RuntimeData.MyProfileData.personalAlboms.Remove(albomData);
        _albomsView.Initialize(RuntimeData.MyProfileData.personalAlboms);

        OnCameBackFromAlbomViewerView();
    }

    /// <summary>
    /// Also handles removals reported by MyAdsSelectionManager. Own ads are removed from the list
    /// by object and saved ads from savedAds by id, and the matching view drops the album in place
    /// without a rebuild.
    /// </summary>
    private void OnAdAlbomDeleted(AdAlbomData albomData)
    {
        if (albomData is MyAdAlbomData)
        {
            RuntimeData.MyProfileData.advertisements.Remove((MyAdAlbomData)albomData);
            _myAdAlbomsView.RemoveAlbom(albomData);
        }
        else
        {
            RuntimeData.MyProfileData.savedAds.Remove(albomData.id);
            _savedAdAlbomsView.RemoveAlbom(albomData);
        }

        OnCameBackFromAlbomViewerView();
    }

    /// <summary>
    /// A saved ad is not MyAdAlbomData, so it goes through the saved-ads branch of
    /// OnAdAlbomDeleted.
    /// </summary>
    private void OnRemovedFromSavedAds(AdAlbomData adAlbomData)
    {
        OnAdAlbomDeleted(adAlbomData);
    }

    /// <summary>
    /// Reactivating this object runs OnEnable again, which restores the event subscriptions dropped
    /// when the viewer opened.
    /// </summary>
    private void OnCameBackFromAlbomViewerView()
    {
        gameObject.SetActive(true);
    }

    public void Prepare()
    {

    }
}
