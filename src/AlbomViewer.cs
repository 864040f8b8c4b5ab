/*
 * Shows an album's media as a horizontal strip of pages that the user swipes through, with one
 * indicator point per media and the selected point marking the current one. Initialize clears the
 * old content through Prepare, then builds one child under _mediasParent per media in list order,
 * so a child's sibling index equals its media index, and adds the indicator points. Drag handlers
 * move the strip with the pointer, then either snap back or tween to a neighbouring page. Each
 * page change goes through SetIndex, which moves sound and the indicator, and SetFields, which
 * updates the per-media UI a frame later.
 */
using Data;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class AlbomViewer : MonoBehaviour, IPreparable, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    protected RectTransform _sizeEtalon;

    [SerializeField]
    protected RectTransform _mediasParent;

    [SerializeField]
    protected Transform _selectedPoint;

    [SerializeField]
    protected GameObject _pointPrefab;

    [SerializeField]
    protected AlbomImageNonFillable _imagePrefab;

    [SerializeField]
    protected AlbomVideoNonFillable _videoPrefab;

    [SerializeField]
    protected VideoSlider _videoSlider;

    [SerializeField]
    protected RectTransform _descriptionView;

    [SerializeField]
    protected DescriptionElipseController _descriptionElipseController;

    [Inject]
    private DiContainer _diContainer;

    [SerializeField]
    protected bool _resetOnDisable = true;

    [SerializeField]
    protected bool _playVideoWithSound = true;

    protected AlbomData _albomData;

    protected int _currentMediaIndex;

    /// <summary>
    /// Pointer x at drag start and at the previous drag event, both in _sizeEtalon's local space.
    /// </summary>
    private float _dragStartPosX;
    private float _dragLastPosX;

    public RectTransform MediasParent => _mediasParent;
    public AlbomData AlbomData => _albomData;

    private void Update()
    {
        if (_videoPrefab == null)
        {
            Debug.Log("null");
        }
    }

    /// <summary>
    /// Rebuilds the viewer for a new album, starting from a cleared state and ending on the first
    /// media.
    /// </summary>
    public void Initialize<T>(T albomData) where T : AlbomData
    {
        Prepare();
        // Destroy waits for the frame's end, so the old media are taken out now to leave the new
        // ones at the indices of their media.
        _mediasParent.DetachChildren();
        _albomData = albomData;
        if (_albomData == null)
        {
            Debug.Log("null 1");
        }
        foreach (MediaData mediaData in _albomData.Medias)
        {
            CreateMedia(mediaData);
        }

        SetFields();
        // One point already exists (_selectedPoint), so Count - 1 more are added: Count 4 gives 3
        // new points and 4 in all.
        for (int i = 1; i < albomData.Count; i++)
        {
            Instantiate(_pointPrefab, _selectedPoint.parent);
        }

        // _currentMediaIndex is 0 after Prepare, so this shows the first media; with current and
        // new index equal, SetIndex turns that page's sound off and then on again, leaving it on.
        SetIndex(_currentMediaIndex);
    }
    /// <summary>
    /// Returns the viewer to an empty state: media and every point but the selected one are
    /// destroyed, the strip goes back to x = 0, the index to 0 and the data to null.
    /// </summary>
    public virtual void Prepare()
    {
        _descriptionElipseController.Reset();
        for (int i = _mediasParent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(_mediasParent.transform.GetChild(i).gameObject);
        }
        for (int i = _selectedPoint.parent.childCount - 1; i >= 0; i--)
        {
            Transform child = _selectedPoint.parent.GetChild(i);
            // The selected point is kept so it serves as the first indicator point of the next
            // album.
            if (child != _selectedPoint)
            {
                Destroy(child.gameObject);
            }
        }
        RectTransform rectTransform = _mediasParent.GetComponent<RectTransform>();
        // Only x is reset; y keeps its layout value.
        rectTransform.anchoredPosition = new Vector2(0, rectTransform.anchoredPosition.y);
        _currentMediaIndex = 0;
        _albomData = null;
        if (_videoSlider != null)
        {
            _videoSlider.gameObject.SetActive(false);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A null camera is passed, so the conversion treats the pointer as being on a screen-space
        // overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_sizeEtalon, eventData.position, null, out Vector2 localPoint);

        _dragStartPosX = localPoint.x;
        _dragLastPosX = _dragStartPosX;
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_sizeEtalon, eventData.position, null, out Vector2 localPoint);

        // The strip follows the pointer by the x change since the previous event; y is untouched.
        _mediasParent.anchoredPosition += new Vector2(localPoint.x - _dragLastPosX, 0);
        _dragLastPosX = localPoint.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_sizeEtalon, eventData.position, null, out Vector2 localPoint);

        float delta = localPoint.x - _dragStartPosX;
        // A swipe must cover at least a tenth of the page width: with width 1000, a 90-unit drag
        // snaps back and a 100-unit drag changes page.
        if (Mathf.Abs(delta) < _sizeEtalon.rect.width / 10)
        {
            CancelDrag();
            return;
        }
        // Dragging right (positive delta) brings in the previous media, dragging left the next.
        if (delta > 0)
        {
            MovePrevious();
        }
        else
        {
            MoveNext();
        }
    }

    protected virtual void OnDisable()
    {
        if (_resetOnDisable)
        {
            Prepare();
        }
    }

    /// <summary>
    /// Picks the image prefab for IImage data and the video prefab for anything else, instantiates
    /// it through the Zenject container so its injected fields are filled, sizes it to one page and
    /// hands it the data. Called in list order, so the new child's index matches the media's index.
    /// </summary>
    protected virtual void CreateMedia(MediaData mediaData)
    {
        AlbomMedia albomMediaPrefab;

        if (mediaData is IImage)
        {
            albomMediaPrefab = _imagePrefab;
        }
        else
        {
            albomMediaPrefab = _videoPrefab;
        }

        AlbomMedia albomMedia = _diContainer.InstantiatePrefab(albomMediaPrefab.gameObject, _mediasParent).GetComponent<AlbomMedia>();

        albomMedia.GetComponent<RectTransform>().sizeDelta = _sizeEtalon.rect.size;
        albomMedia.Initialize(mediaData);
    }

    /// <summary>
    /// Tweens the strip over 0.1 s so the current child's x lands at half the page width: with
    /// width 1000 and child x 2500, the strip goes to x = -2000.
    /// </summary>
    protected virtual void CancelDrag()
    {
        float x = _mediasParent.GetChild(_currentMediaIndex).GetComponent<RectTransform>().anchoredPosition.x;
        _mediasParent.DOAnchorPos(new Vector2(-x + _sizeEtalon.rect.width / 2, _mediasParent.anchoredPosition.y), 0.1f).Play();
    }
    protected virtual void MoveNext()
    {
        // An index above childCount - 2 means the last media is shown (with 3 children, index 2),
        // so there is no next page and the strip snaps back.
        if (_currentMediaIndex > _mediasParent.childCount - 2)
        {
            CancelDrag();
            return;
        }

        float nextX = _mediasParent.GetChild(_currentMediaIndex + 1).GetComponent<RectTransform>().anchoredPosition.x;
        Vector2 nextPos = new Vector2(-nextX + _sizeEtalon.rect.width / 2, _mediasParent.anchoredPosition.y);
        _mediasParent.DOAnchorPos(nextPos, 0.1f).Play();

        // The index and fields change at once, while the tween is still running.
        SetIndex(_currentMediaIndex + 1);
        SetFields();
    }
    protected virtual void MovePrevious()
    {
        // At the first media there is no previous page, so the strip snaps back.
        if (_currentMediaIndex < 1)
        {
            CancelDrag();
            return;
        }

        float nextX = _mediasParent.GetChild(_currentMediaIndex - 1).GetComponent<RectTransform>().anchoredPosition.x;
        Vector2 nextPos = new Vector2(-nextX + _sizeEtalon.rect.width / 2, _mediasParent.anchoredPosition.y);
        _mediasParent.DOAnchorPos(nextPos, 0.1f).Play();
        
        SetIndex(_currentMediaIndex - 1);
        SetFields();
    }
    /// <summary>
    /// Without a video slider there is nothing to set here; subclass overrides still run their own
    /// part after calling this.
    /// </summary>
    protected virtual void SetFields()
    {
        if (_videoSlider == null)
        {
            return;
        }

        // The lambda reads _currentMediaIndex when it runs, a frame later, so if the index changes
        // twice in one frame only the latest media is set up.
        StartCoroutine(ExecuteNextFrame(
        () =>
        {
            if (_albomData.GetMediaData(_currentMediaIndex) is IImage)
            {
                _videoSlider.gameObject.SetActive(false);
                // Images have no slider, so the description sits lower (y 10) than for videos (y
                // 80).
                _descriptionView.anchoredPosition = new Vector2(_descriptionView.anchoredPosition.x, 10);
                return;
            }

            AlbomVideo albomVideo = _mediasParent.GetChild(_currentMediaIndex).GetComponent<AlbomVideo>();

            if (albomVideo.GetVideoPlayer().isPrepared)
            {
                _videoSlider.InitializeAndActivate(albomVideo.GetVideoPlayer());
            }
            else
            {
                // The slider is set up only once the player reports it is prepared, and only if
                // this video is still the one shown; the callback is assigned, replacing any
                // earlier one.
                albomVideo.OnPrepared = videoPlayer =>
                {
                    if (_mediasParent.GetChild(_currentMediaIndex) == albomVideo.transform)
                        _videoSlider.InitializeAndActivate(videoPlayer);
                };
            }

            _descriptionView.anchoredPosition = new Vector2(_descriptionView.anchoredPosition.x, 80);
        }));
    }

    /// <summary>
    /// Yields once so the action runs on the next frame; as a coroutine it only starts while this
    /// object is active.
    /// </summary>
    private IEnumerator ExecuteNextFrame(Action action)
    {
        yield return null;

        action();
    }

    /// <summary>
    /// Moves sound from the page being left to the page reached, then records the index. Both
    /// indices must be valid children of _mediasParent.
    /// </summary>
    protected void SetIndex(int index)
    {
        if (_playVideoWithSound)
        {
            _mediasParent.GetChild(_currentMediaIndex).TryGetComponent<IVideoViewer>(out IVideoViewer currentVideoViewer);
            _mediasParent.GetChild(index).TryGetComponent<IVideoViewer>(out IVideoViewer nextVideoViewer);

            if (currentVideoViewer != null)
            {
                currentVideoViewer.DisableSound();
            }

            if (nextVideoViewer != null)
            {
                nextVideoViewer.EnableSound();
            }
        }


        _currentMediaIndex = index;
        // The points are ordered siblings, so sibling index 2 places the marker third.
        _selectedPoint.SetSiblingIndex(_currentMediaIndex);
    }

    /// <summary>
    /// This method and DisableSound act only on the current page; other pages keep their sound
    /// state.
    /// </summary>
    public void EnableSound()
    {
        _mediasParent.GetChild(_currentMediaIndex).TryGetComponent<IVideoViewer>(out IVideoViewer currentVideoViewer);

        if (currentVideoViewer != null)
        {
            currentVideoViewer.EnableSound();
        }
    }

    public void DisableSound()
    {
        _mediasParent.GetChild(_currentMediaIndex).TryGetComponent<IVideoViewer>(out IVideoViewer currentVideoViewer);

        if (currentVideoViewer != null)
        {
            currentVideoViewer.DisableSound();
        }
    }
}
