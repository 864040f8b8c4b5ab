/*
 * Base for panels that collect uploaded media into an album of a chosen usage and build the album
 * object from them. While enabled, it listens to the static media-selection and uploader events
 * and installs its own handlers as the uploader's count, permission and validation hooks. Each
 * media is kept both in _albomMedias, which maps it to its item in the pooled scroll view, and in
 * _albomMediasOrdered, which keeps the order of addition. Prepare replaces both and clears the
 * view. CreateAndSetAlbomObject turns the ordered list into an album, newest first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI;
using Utility.Tools;
using Utility.UI;

using UnityEngine;

using Data;
using System;
using Newtonsoft.Json;

public abstract class PostMaker : MonoBehaviour, IPreparable
{        
    [SerializeField] protected   MediaUploader               _mediaUploader;
    [SerializeField] protected   AlbomViewer                 _albomViewer;
    [SerializeField] protected   AlbomPoolingScrollView      _albomPoolingView;
    [SerializeField] protected   AlbomUsage                  _createdAlbomUsage;
    /// <summary>
    /// Whether the panel resets itself when shown and when hidden.
    /// </summary>
    [SerializeField] protected   bool                        _prepareOnEnable = true;
    [SerializeField] protected   bool                        _prepareOnDisable = true;
    /// <summary>
    /// Whether hiding the panel forces a garbage collection and unloads unused assets.
    /// </summary>
    [SerializeField] protected   bool                        _releaseMemeryOnDisable = true;

    /// <summary>
    /// Same media set as _albomMediasOrdered; the two are always updated together.
    /// </summary>
    protected Dictionary<MediaData, AlbomMediaSeter>        _albomMedias;
    protected List<MediaData>                               _albomMediasOrdered;

    protected MediaData _selectedMediaData;

    #region Unity Methods
    protected virtual void OnEnable()
    {
        // The events are static, so each enabled maker receives them; subscribing here and
        // unsubscribing in OnDisable limits that to while the panel is shown.
        AlbomMedia.onSelected += OnMediaSelected;
        MediaUploader.onMediaUploaded += CreateNewMediaObjectInAlbom;
        MediaUploader.onMediaResized += ResizeMedia; 
        MediaUploader.onMediaDeleted += RemoveMediaObjectFromAlbom;
        // These are single delegates assigned with =, so the uploader consults only the handlers
        // of the maker enabled last.
        MediaUploader.availableMediasCountRequest = AvailableMediasCountRequestHandler;
        MediaUploader.mediaUploadingPermissionRequest = MediaUploadingPermissionRequestHandler;
        MediaUploader.selectedMediaValidationRequest = SelectedMediaValidationRequestHandler;

        if (_prepareOnEnable)
        {
            Prepare();
        }
    }
    protected virtual void OnDisable()
    {
        AlbomMedia.onSelected -= OnMediaSelected;
        MediaUploader.onMediaUploaded -= CreateNewMediaObjectInAlbom;
        MediaUploader.onMediaResized -= ResizeMedia; 
        MediaUploader.onMediaDeleted -= RemoveMediaObjectFromAlbom;

        if (_prepareOnDisable)
        {
            Prepare();
        }

        if (_releaseMemeryOnDisable)
        {
            // Collecting and running finalizers first leaves released textures unreferenced, so
            // UnloadUnusedAssets can free them.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Resources.UnloadUnusedAssets();
        }
    }
    #endregion

    #region Public Methods        
    protected abstract int  AvailableMediasCountRequestHandler();
    protected abstract bool MediaUploadingPermissionRequestHandler();
    protected abstract bool SelectedMediaValidationRequestHandler(string mediaPath);
    
    public virtual void Prepare()
    {
        // The selection is cleared through the property so the pooled view also drops its
        // highlight.
        SelectedMediaData = null;

        _albomMedias = new Dictionary<MediaData, AlbomMediaSeter>();
        _albomMediasOrdered = new List<MediaData>();

        _mediaUploader.Reset();
        // Lets subclasses clear their preview UI for an empty selection.
        PreviewMedia(null);

        DestroyObjects();
    }
    public virtual void DestroyObjects()
    {
        _albomPoolingView.Clear();
    }
    public virtual void InitializeAlbomViewer()
    {
        _mediaUploader.TryCropSelectedTexture();

        // The selected item is resized after the crop so its view item matches the cropped media
        // before the album is built.
        if (SelectedMediaData != null)
            ResizeMedia(SelectedMediaData);

        var newAlbom = CreateAndSetAlbomObject();

        _albomViewer.Initialize(newAlbom);
    }
    #endregion

    #region Protected Methods
    protected virtual void CreateNewMediaObjectInAlbom(MediaData mediaData)
    {
        AlbomMediaSeter newMedia = _albomPoolingView.AddMedia(mediaData);
        newMedia.gameObject.name = Path.GetFileName(mediaData.path);
        // Dictionary.Add throws if the same media object is added twice.
        _albomMedias.Add(mediaData, newMedia);
        _albomMediasOrdered.Add(mediaData);

        // A newly added media becomes the selected one.
        PreviewMedia(mediaData);
    }
    protected virtual void RemoveMediaObjectFromAlbom(MediaData mediaData)
    {
        // The indexer throws KeyNotFoundException for a media that was never added.
        AlbomMediaSeter albomMedia = _albomMedias[mediaData];

        if (albomMedia != null)
        {
            _albomMedias.Remove(mediaData);
            _albomMediasOrdered.Remove(mediaData);
            _albomPoolingView.DeleteMedia(albomMedia);
            MemoryCleaner.Instance.MixedClean(true);
        }

        // After a removal, selection moves to the latest added media, or is cleared when none
        // remain.
        if (_albomMedias.Count == 0)
        {
            OnMediaSelected(null);
        } 
        else
            _albomPoolingView.ForceSelect(_albomMedias[_albomMediasOrdered.Last()]);
    }
    protected virtual void ResizeMedia(MediaData mediaData)
    {
        AlbomMediaSeter albomMedia = _albomMedias[mediaData];
        _albomPoolingView.ResizeMedia(albomMedia);
    }
    protected virtual void OnMediaSelected(MediaData mediaData)
    {
        PreviewMedia(mediaData);        
    }

    protected virtual void PreviewMedia(MediaData mediaData)
    {
        SelectedMediaData = mediaData;
    } 
    protected virtual AlbomData CreateAndSetAlbomObject()
    {
        AlbomData newAlbom = CreateAlbomObject();
        // The id is the negated whole seconds since startup, e.g. Time.time 12.7 gives -12, so it
        // is never positive.
        newAlbom.id = -(int)Time.time;

        // Walked from the end so the most recently added media is added to the album first.
        for (var i = _albomMediasOrdered.Count - 1; i >= 0; i--)
        {
            var mediaData = _albomMediasOrdered[i];
            newAlbom.Add(mediaData);
        }

        return newAlbom;
    }
    protected AlbomData CreateAlbomObject()
    {        
        AlbomData newAlbom;
        switch (_createdAlbomUsage)
        {
            case AlbomUsage.Post:
                newAlbom = new AlbomData(_albomMedias.Count);
                break;
            case AlbomUsage.Advertisement:
                newAlbom = new MyAdAlbomData(_albomMedias.Count);
                break;
            case AlbomUsage.PersonalAlbom:
                newAlbom = new MyPersonalAlbomData(_albomMedias.Count);
                break;
            default:
                // A usage with no matching album type throws.
                throw new System.NotImplementedException();
        }

        return newAlbom;
    }
    #endregion

    #region Propeties
    protected MediaData SelectedMediaData
    {
        get { return _selectedMediaData; }
        // Each assignment, including null, is mirrored to the pooled view so its highlight follows
        // the selection.
        set 
        {
            _selectedMediaData = value;
            _albomPoolingView.MakeSelected(_selectedMediaData);
        }
    }

    #endregion
}
