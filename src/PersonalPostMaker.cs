/*
 * Builds or edits a personal album on top of the shared album-making panel, in one of two modes
 * chosen by CreateNewAlbom or EditAlbom. Title and description fields write straight into the
 * selected media, and a counter tracks media against the configured maximum. In edit mode all
 * changes go to a clone, so the original album is left alone until OK succeeds. On OK, a new album
 * is registered as uploading and posted in the background. An edited album is instead diffed
 * against the original into deleted, changed and new media, and sent as one update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PersonalPostMaker : PostMaker
{
    [SerializeField] private TMP_InputField     _title;
    [SerializeField] private TMP_InputField     _description;
    [SerializeField] private TextMeshProUGUI    _uploadedMediasCount;
    [SerializeField] private Button             _okButton;
    [SerializeField] private Button             _backButton;
    [SerializeField] private ProfilePersonalAlbomsView      _profilePersonalAlbomsView;
    [SerializeField] private GameObject         _firstVoew;
    /// <summary>
    /// Completion callbacks for the two modes; each receives the resulting album, or null when the
    /// user backs out.
    /// </summary>
    private Action<Data.MyPersonalAlbomData> _onNewAlbomCreated;
    private Action<Data.MyPersonalAlbomData> _onAlbomEdited;
    private bool _isNewAlbom;
    /// <summary>
    /// The album passed to EditAlbom; it only receives the edited media once the update succeeds or
    /// no media remain.
    /// </summary>
    private Data.MyPersonalAlbomData _editingAlbom;
    /// <summary>
    /// Working copy of _editingAlbom whose media list is given to the uploader, so edits never
    /// reach the original directly.
    /// </summary>
    private Data.MyPersonalAlbomData _clonedAlbom;

    #region Unity Methods
    protected void Awake()
    {
        // Edits are written only while a media is selected, so typing does nothing when the fields
        // are cleared for an empty selection.
        _title.onValueChanged.AddListener((value) =>
        {
            if (SelectedMediaData == null)
                return;

            (SelectedMediaData as IPersonalMedia).SetTitle(value);
        });
        _description.onValueChanged.AddListener((value) =>
        {
            if (SelectedMediaData == null)
                return;

            (SelectedMediaData as IPersonalMedia).SetDescription(value);
        });
        _okButton.onClick.AddListener(OkButtonClickHandler);
        _backButton.onClick.AddListener(BackButtonClickHandler);
    }
    #endregion

    #region Public Methods
    public void CreateNewAlbom(Action<Data.MyPersonalAlbomData> onCreated)
    {
        _isNewAlbom = true;
        _onNewAlbomCreated = onCreated;
        Prepare();
        // Prepare runs first so the counter and collections are reset before the uploader starts
        // asking for the first media.
        _mediaUploader.AddMedia();
    }
    public void EditAlbom(Data.MyPersonalAlbomData albomData, Action<Data.MyPersonalAlbomData> onEdited)
    {
        _isNewAlbom = false;
        _onAlbomEdited = onEdited;
        // Prepare runs before the clone is made and handed to the uploader, so its uploader reset
        // cannot wipe the media just loaded.
        Prepare();
        _editingAlbom = albomData;
        Debug.Log(albomData.medias.Count);
        _clonedAlbom = _editingAlbom.Clone();
        _mediaUploader.Initialize(_clonedAlbom.Medias);
    }
    public override void Prepare()
    {
        base.Prepare();
        _title.text                          = string.Empty;
        _description.text                    = string.Empty;
        _uploadedMediasCount.text            = $"0/{Scriptables.Settings.Instance.PersonalAlbomMediasMaxCount}";
        // Re-shown here because GoToTimeSeterView hides the uploader.
        _mediaUploader.gameObject.SetActive(true);
    }
    protected override void PreviewMedia(Data.MediaData mediaData)
    {
        base.PreviewMedia(mediaData);

        if (SelectedMediaData == null)
        {
            // With nothing selected, the fields are locked and emptied, so no edit can be lost.
            _title.interactable                  = false;
            _description.interactable            = false;

            _title.text                          = string.Empty;
            _description.text                    = string.Empty;

            return;
        }

        _title.interactable                  = true;
        _description.interactable            = true;

        // base.PreviewMedia has already switched SelectedMediaData, so setting the text here runs
        // the field listeners against the new media and writes its own values back to it, not onto
        // the one selected before.
        _title.text                          = (SelectedMediaData as IPersonalMedia).GetTitle();
        _description.text                    = (SelectedMediaData as IPersonalMedia).GetDescription();
    }
    #endregion

    #region Private Methods
    #region Override Methods
    protected override Data.AlbomData CreateAndSetAlbomObject()
    {
        if (_isNewAlbom)
            return base.CreateAndSetAlbomObject() as Data.MyPersonalAlbomData;

        // The clone is refilled rather than replaced, so it keeps the id and other fields copied
        // from the album being edited.
        _clonedAlbom.Medias.Clear();

        // Walked from the end, as in the base, so the last added media comes first: an ordered
        // list A, B, C is added to the clone as C, B, A.
        for (var i = _albomMediasOrdered.Count - 1; i >= 0; i--)
        {
            var mediaData = _albomMediasOrdered[i];
            _clonedAlbom.Add(mediaData);
        }

        return _clonedAlbom;
    }
    protected override void CreateNewMediaObjectInAlbom(Data.MediaData mediaData)
    {
        base.CreateNewMediaObjectInAlbom(mediaData);
        // Updated after the base call so the count includes the media just added, e.g. "4/10"
        // after the fourth.
        _uploadedMediasCount.text = $"{_albomMedias.Count}/{Scriptables.Settings.Instance.PersonalAlbomMediasMaxCount}";
    }
    protected override void RemoveMediaObjectFromAlbom(Data.MediaData mediaData)
    {
        base.RemoveMediaObjectFromAlbom(mediaData);
        _uploadedMediasCount.text = $"{_albomMedias.Count}/{Scriptables.Settings.Instance.PersonalAlbomMediasMaxCount}";
    }
    protected override int AvailableMediasCountRequestHandler()
    {
        // Remaining slots, e.g. a maximum of 10 with 3 media added leaves 7.
        return Scriptables.Settings.Instance.PersonalAlbomMediasMaxCount - _albomMedias.Count;
    }
    protected override bool MediaUploadingPermissionRequestHandler()
    {
        // Uses >= so an album already at the maximum refuses more, with a warning.
        if (_albomMedias.Count >= Scriptables.Settings.Instance.PersonalAlbomMediasMaxCount)
        {
            PopUpManager.Instance.ShowWarningPopUp($"Files should not be more than {Scriptables.Settings.Instance.PersonalAlbomMediasMaxCount}");
            return false;
        }
        else
            return true;
    }
    protected override bool SelectedMediaValidationRequestHandler(string mediaPath)
    {
        // Compared in fractional megabytes, so with a 5 MB limit a 5.9 MB file is refused.
        if (new System.IO.FileInfo(mediaPath).Length / 1048576f > Scriptables.Settings.Instance.PersonalMediaMaxSize)
        {
            PopUpManager.Instance.ShowWarningPopUp($"Files should not be larger than {Scriptables.Settings.Instance.PersonalMediaMaxSize}MB");
            return false;
        }
        else
            return true;
    }
    #endregion

    public void GoToTimeSeterView()
    {
        // With no media there is nothing to preview, so the view stays as it is.
        if (_albomMedias.Count == 0)
            return;

        InitializeAlbomViewer();
        // The uploader is hidden while the viewer shows the built album; Prepare shows it again.
        _mediaUploader.gameObject.SetActive(false);
    }
    #region Callback Methods
    private void OkButtonClickHandler()
    {
        // New album: an empty album just closes the panel without calling back, while a non-empty
        // one is created and uploaded in the background.
        if (_isNewAlbom)
        {
            Data.MyPersonalAlbomData albomData = null;

            if (_albomMediasOrdered.Count > 0)
            {
                // Cropping first makes sure the selected image's crop is in the album being built.
                _mediaUploader.TryCropSelectedTexture();

                albomData = CreateAndSetAlbomObject() as Data.MyPersonalAlbomData;

                // The album is registered as not uploaded and shown as uploading in the profile
                // before the request, and the panel closes straight away.
                RuntimeData.notUploadedPersonlAlboms.Add(albomData);
                _profilePersonalAlbomsView.AddUploadingAlbom(albomData);

                gameObject.SetActive(false);
                _firstVoew.SetActive(true);

                RequestManager.PostPersonalAlbom(albomData, (personalAlbom) =>
                {
                    // On both success and failure the uploading placeholder and pending entry are
                    // removed; only success calls back with the album.
                    _profilePersonalAlbomsView.RemoveAlbom(albomData.id);
                    RuntimeData.notUploadedPersonlAlboms.Remove(albomData);

                    PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.Saved, null);
                    _onNewAlbomCreated?.Invoke(albomData);
                }, 
                (errorCode, error) =>
                {
                    _profilePersonalAlbomsView.RemoveAlbom(albomData.id);
                    RuntimeData.notUploadedPersonlAlboms.Remove(albomData);

                    PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Scriptables.Messages.Instance.SomethingWentWrongSavingFormat, $" the albom"), null);
                });
            }
            else
            {
                gameObject.SetActive(false);
            }

            return;
        }

        // Edit mode: the current media are compared with the original album to build one update
        // request.
        if (_albomMediasOrdered.Count > 0)
        {
            _mediaUploader.TryCropSelectedTexture();

            // Media with id 0 were added in this session and are sent as new.
            var newMedias = _albomMediasOrdered.Where(mediaData => mediaData.id == 0).ToList();
            var deletedMediaIds = new List<int>();
            var changedMedias = new List<Data.MediaData>();

            foreach (var oldMedia in _editingAlbom.medias)
            {
                // An original media missing from the current list was removed by the user, so its
                // id is queued for deletion.
                var existingMedia = _albomMediasOrdered.FirstOrDefault(media => media.id == oldMedia.id);

                if (existingMedia == null)
                {
                    deletedMediaIds.Add(oldMedia.id);
                    continue;
                }

                Data.PersonalMediaData alteredMedia = null;

                // For images, only a change in width or height counts as an edited picture; the
                // change record then carries the current texture.
                if (existingMedia is IImage)
                {
                    if ((existingMedia as IImage).GetTexture().width != (oldMedia as IImage).GetTexture().width || (existingMedia as IImage).GetTexture().height != (oldMedia as IImage).GetTexture().height)
                    {
                        alteredMedia = new Data.PersonalImageData();
                        (alteredMedia as IImage).SetTexture((existingMedia as IImage).GetTexture());
                    }
                }

                // A changed title or description adds the text to the same change record, creating
                // one of the matching kind if the texture was unchanged. E.g. a same-size image
                // with a new title gives a PersonalImageData with title, description and id but no
                // texture.
                if ((existingMedia as Data.PersonalMediaData).title != (oldMedia as Data.PersonalMediaData).title || (existingMedia as Data.PersonalMediaData).description != (oldMedia as Data.PersonalMediaData).description)
                {
                    if (alteredMedia == null)
                    {
                        alteredMedia = !(existingMedia is IImage) ? new Data.PersonalVideoData() : new Data.PersonalImageData();
                    }

                    alteredMedia.title = (existingMedia as Data.PersonalMediaData).title;
                    alteredMedia.description = (existingMedia as Data.PersonalMediaData).description;
                }

                if (alteredMedia != null)
                {
                    // A change record carries only the original id and the changed parts; media
                    // with no changes are left out.
                    alteredMedia.id = oldMedia.id;
                    changedMedias.Add(alteredMedia);
                }
            }

            PopUpManager.Instance.ShowLoading(null, LoadingType.Simple);
            // The panel stays open until the server answers; on failure the clone is kept, so the
            // user can retry.
            RequestManager.UpdatePersonalAlbom(_editingAlbom.id, deletedMediaIds, changedMedias, newMedias, (newUpdatedMedias) =>
            {
                PopUpManager.Instance.HideLoading(LoadingType.Simple);

                UpdateCloneAndInitializeEdit();
                PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.Updated, null);
            },
            (errorCode, errorText) =>
            {
                PopUpManager.Instance.HideLoading(LoadingType.Simple);

                PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Scriptables.Messages.Instance.SomethingWentWrongUpdatingFormat, $"the albom"), null);
            });
        }
        else
        {
            // With no media left, the album is applied locally and no request is made.
            UpdateCloneAndInitializeEdit();
        }

        // Rebuilds the clone from the current order, then copies its media into the original album
        // in place, so holders of that object see the new list; the clone is then dropped.
        void UpdateCloneAndInitializeEdit()
        {
            CreateAndSetAlbomObject();
            _editingAlbom.Medias.Clear();

            foreach (var mediaData in _clonedAlbom.Medias)
            {
                _editingAlbom.Add(mediaData);
            }

            _clonedAlbom = null;

            var album = _editingAlbom;

            gameObject.SetActive(false);

            _onAlbomEdited?.Invoke(album);
        }
    }
    private void BackButtonClickHandler()
    {
        if (_isNewAlbom)
        {
            Data.MyPersonalAlbomData albomData = null;

            if (_albomMediasOrdered.Count > 0)
            {
                // With unsaved media the user is asked: saving builds the album locally and hands
                // it to the callback without uploading, discarding hands null.
                PopUpManager.Instance.ShowChangesSavingWarningPopUp(() =>
                {
                    _mediaUploader.TryCropSelectedTexture();

                    albomData = CreateAndSetAlbomObject() as Data.MyPersonalAlbomData;
                    gameObject.SetActive(false);
                    _onNewAlbomCreated?.Invoke(albomData);
                }, delegate ()
                {
                    gameObject.SetActive(false);
                    _onNewAlbomCreated?.Invoke(null);
                });
            }
            else
            {
                gameObject.SetActive(false);
                _onNewAlbomCreated?.Invoke(null);
            }

            return;
        }

        // Backing out of an edit drops the clone and leaves the original album as it was.
        _clonedAlbom = null;
        gameObject.SetActive(false);
        _onAlbomEdited?.Invoke(null);
    }
    #endregion
    #endregion
}
