/*
 * Runs an interactive crop frame (_resizeView) over an image (_imageView) inside a bounding area
 * (_areaView). AdjustSize resets everything through Prepare and sizes the frame and image for the
 * media, but leaves input off until EnableInput is called. Handle drags reshape the frame within
 * the area and image bounds, and an image drag pans the image under the frame. When a handle drag
 * ends, a DOTween sequence waits, then recentres the frame and scales frame and image up to fill
 * the area. Pinch or mouse-scroll zoom rescales the image about the pointer, and HorizontalCrop
 * and VerticalCrop report the frame as fractions of the image.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UI
{
  public class ViewResizer : MonoBehaviour, IPreparable
  {
    /// <summary>
    /// Set by any handle drag end, image pan or finished zoom, and cleared only by Prepare.
    /// </summary>
    public bool IsResized { get; private set; } = false;
    /// <summary>
    /// Measures the frame's left and right edges from the image's left edge, divided by the image
    /// width and clamped to 0..1; e.g. leftPartSize -200, frame Left() -100, frame width 200 and
    /// image width 400 give left 100, right 300, so (0.25, 0.75).
    /// </summary>
    public MinMax HorizontalCrop
    {
      get
      {
        float leftPartSize = _imageView.LeftRelativeParent();
        float left = _resizeView.Left() - leftPartSize;
        float right = left + _resizeView.rect.width;
        return new MinMax(
          Mathf.Clamp(left / _imageView.rect.width, 0f, 1f),
          Mathf.Clamp(right / _imageView.rect.width, 0f, 1f));
      }
    }
    /// <summary>
    /// Vertical counterpart of HorizontalCrop, measured upward from the image's bottom edge using
    /// heights.
    /// </summary>
    public MinMax VerticalCrop
    {
      get
      {
        float bottomPartSize = _imageView.BottomRelativeParent();
        float bottom = _resizeView.Bottom() - bottomPartSize;
        float top = bottom + _resizeView.rect.height;
        return new MinMax(
          Mathf.Clamp(bottom / _imageView.rect.height, 0f, 1f),
          Mathf.Clamp(top / _imageView.rect.height, 0f, 1f));
      }
    }

    [SerializeField]
    protected RectTransform _resizeView;
    [SerializeField]
    protected RectTransform _areaView;
    [SerializeField]
    protected RectTransform _imageView;
    [Header("Resize components")]
    [SerializeField]
    protected DragHandler _imageDrag;
    [SerializeField]
    protected DragHandler _leftTopDrag;
    [SerializeField]
    protected DragHandler _leftBottomDrag;
    [SerializeField]
    protected DragHandler _rightTopDrag;
    [SerializeField]
    protected DragHandler _rightBottomDrag;
    [SerializeField]
    protected DragHandler _leftDrag;
    [SerializeField]
    protected DragHandler _rightDrag;
    [SerializeField]
    protected DragHandler _topDrag;
    [SerializeField]
    protected DragHandler _bottomDrag;
    [SerializeField]
    protected float _minWidth;
    [SerializeField]
    protected float _minHeight;
    [SerializeField]
    protected float _zoomSensitivity;
    [SerializeField]
    protected float _maxZoom = 10f;

    /// <summary>
    /// Indexed by (int)RectSide in OnViewDrag, so the order filled in Awake must follow RectSide's
    /// integer values.
    /// </summary>
    protected Action<Vector2>[] _dragsHandlers;
    /// <summary>
    /// Drag limits recomputed at the start of each OnViewDrag call and read by the per-side
    /// handlers during that call.
    /// </summary>
    protected float _leftClamp;
    protected float _rightClamp;
    protected float _topClamp;
    protected float _bottomClamp;

    /// <summary>
    /// Frame size captured in Awake before any resizing; Prepare restores it.
    /// </summary>
    protected Vector2 _viewDefaultRectSize = Vector2.zero;
    /// <summary>
    /// Pending grow-back animation from IncreaseViewSize; killed by Prepare and by the start of any
    /// new drag.
    /// </summary>
    protected Sequence _viewIncreaserSequence = null;
    /// <summary>
    /// Gate for Zoom: only StartZooming sets it, so scroll or pinch input that began outside the
    /// frame changes nothing.
    /// </summary>
    private bool _isZoomActive = false;

    protected Vector2 _zoomCentrePos;

    /// <summary>
    /// Image size right after AdjustSize; the base for the zoom ceiling in Zoom and in OnDragStart.
    /// </summary>
    private Vector2 _mediaDefaultSize = Vector2.zero;
    /// <summary>
    /// True after AdjustSize and recomputed on each drag start; while false,
    /// IsAllowedSizeOfResizeView lets handle drags only grow the frame.
    /// </summary>
    private bool _allowZoom = false;

    /// <summary>
    /// Largest multiple of _mediaDefaultSize that the image may reach through zoom or grow-back.
    /// </summary>
    private float _zoomMaxClamp;

    /// <summary>
    /// Created in Awake, and enabled and subscribed only between EnableInput and DisableInput.
    /// </summary>
    private InputAction _doubleTouch;
    private InputAction _touchPos1;
    private InputAction _touchPos2;
    private InputAction _touchDelta1;
    private InputAction _touchDelta2;
    private InputAction _mouseScroll;
    /// <summary>
    /// Handle to the per-frame pinch loop started by OnTouchZoomStart, so OnTouchZoomCancel can
    /// stop it.
    /// </summary>
    private Coroutine _touchZoomCoroutine;

    /// <summary>
    /// Indexed by (int)RectSide in the same order as _dragsHandlers; each entry is the drag
    /// direction that shrinks the frame for that handle, e.g. LeftTop shrinks when moved right and
    /// down (1, -1).
    /// </summary>
    private List<Vector2> _resizeViewSidesShrinkingDirection = new List<Vector2>()
    {
      new Vector2(1f, -1f),
      new Vector2(1f, 1f),
      new Vector2(-1f, -1f),
      new Vector2(-1f, 1f),
      new Vector2(1f, 0f),
      new Vector2(-1f, 0f),
      new Vector2(0f, -1f),
      new Vector2(0f, 1f)
    };

    /// <summary>
    /// Returns frame and image to their starting placement and turns input off, dropping a pending
    /// grow-back; AdjustSize calls this first.
    /// </summary>
    public void Prepare()
    {
      _viewIncreaserSequence?.Kill();
      IsResized = false;
      DisableInput();
      _resizeView.anchoredPosition = Vector2.zero;
      // Size captured in Awake, so Awake must run before Prepare.
      _resizeView.sizeDelta = _viewDefaultRectSize;
      _imageView.anchoredPosition = Vector2.zero;
      _isZoomActive = false;
    }
    /// <summary>
    /// Resets through Prepare, fits frame and image to mediaSize by sizeAdjustType, then stores the
    /// zoom base and ceiling; input stays disabled afterwards.
    /// </summary>
    public void AdjustSize(Vector2 mediaSize, SizeAdjustType sizeAdjustType)
    {
      Prepare();
      // Allows handle drags in any direction until the first drag start recomputes it.
      _allowZoom = true;

      if (sizeAdjustType == SizeAdjustType.AdjustFrameToMedia)
      {
        // Narrowest and widest frame aspect ratios that keep the frame within _minWidth/_minHeight
        // and the area; with area 1000x800 and minimums 100 these are 0.125 and 10.
        MinMax aspectRatio = new MinMax(
          _minWidth / _areaView.sizeDelta.y,
          _areaView.sizeDelta.x / _minHeight);

        float mediaWidth = mediaSize.x;
        float mediaHeight = mediaSize.y;
        float mediaAspectRatio = mediaWidth / mediaHeight;
        float resizeViewAspectRatio = Mathf.Clamp(mediaAspectRatio, aspectRatio.min, aspectRatio.max);
        float aspectRatioRelativeArea = _areaView.sizeDelta.x / _areaView.sizeDelta.y;

        // Fits the clamped ratio into the area: wider than the area fills the width, otherwise the
        // height. With area 1000x800, 1920x1080 media (ratio 1.778 > 1.25) gives a frame of
        // 1000x562.5.
        Vector2 resizeViewSizeDelta = new Vector2(resizeViewAspectRatio, 1f) *
          ((resizeViewAspectRatio > aspectRatioRelativeArea)
            ? _areaView.sizeDelta.x / resizeViewAspectRatio : _areaView.sizeDelta.y);
        // Sizes the image to cover the frame. When the ratio was clamped, e.g. 3000x100 media
        // (ratio 30, clamped to 10), the frame is 1000x100 and the image 3000x100, so it overflows
        // the frame sideways.
        Vector2 imageSizeDelta = new Vector2(mediaAspectRatio, 1f) *
          ((mediaAspectRatio > resizeViewAspectRatio)
            ? resizeViewSizeDelta.y : resizeViewSizeDelta.x / mediaAspectRatio);

        _resizeView.sizeDelta = resizeViewSizeDelta;
        _imageView.sizeDelta = imageSizeDelta;
      }
      else if (sizeAdjustType == SizeAdjustType.AdjustMediaToFrame)
      {
        _imageView.sizeDelta = mediaSize;
        _imageView.ResizeToFillParent();
      }

      _mediaDefaultSize = _imageView.sizeDelta;
      // Ceiling is the shorter media side divided by 64, kept in 1.._maxZoom; a 1920x1080 media
      // gives 16.875, which becomes 10 with the default _maxZoom.
      _zoomMaxClamp =
        Mathf.Clamp(Mathf.Min(mediaSize.x, mediaSize.y) / 64f, 1f, _maxZoom);
    }
    /// <summary>
    /// Each call adds the input-action handlers again, so it should alternate with DisableInput,
    /// which removes one set.
    /// </summary>
    public void EnableInput()
    {
      EnableDrags();
      EnableInputActions();
    }
    public void DisableInput()
    {
      DisableDrags();
      DisableInputActions();
    }

    protected void Awake()
    {
      InitializeInputActions();
      // Captured before anything resizes the frame; Prepare later restores this size.
      _viewDefaultRectSize = _resizeView.rect.size;
      // Order must match RectSide's integer values and _resizeViewSidesShrinkingDirection, since
      // both are indexed by (int)side.
      _dragsHandlers = new Action<Vector2>[]
      {
        OnLeftTopPointerDrag,
        OnLeftBottomPointerDrag,
        OnRightTopPointerDrag,
        OnRightBottomPointerDrag,
        OnLeftPointerDrag,
        OnRightPointerDrag,
        OnTopPointerDrag,
        OnBottomPointerDrag
      };

      // assigning events
      _imageDrag.onPointerDrag = (pos, lastPos) => OnImageDrag(pos, lastPos);
      _leftTopDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.LeftTop, pos, lastPos);
      _leftBottomDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.LeftBottom, pos, lastPos);
      _rightTopDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.RightTop, pos, lastPos);
      _rightBottomDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.RightBottom, pos, lastPos);
      _leftDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.Left, pos, lastPos);
      _rightDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.Right, pos, lastPos);
      _topDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.Top, pos, lastPos);
      _bottomDrag.onPointerDrag = (pos, lastPos) => OnViewDrag(RectSide.Bottom, pos, lastPos);
      // Every drag start, panning included, cancels a pending grow-back and recomputes _allowZoom.
      _imageDrag.onPointerDragStart = OnDragStart;
      _leftTopDrag.onPointerDragStart = OnDragStart;
      _leftBottomDrag.onPointerDragStart = OnDragStart;
      _rightTopDrag.onPointerDragStart = OnDragStart;
      _rightBottomDrag.onPointerDragStart = OnDragStart;
      _leftDrag.onPointerDragStart = OnDragStart;
      _rightDrag.onPointerDragStart = OnDragStart;
      _topDrag.onPointerDragStart = OnDragStart;
      _bottomDrag.onPointerDragStart = OnDragStart;
      // Only the eight frame handles get a drag-end callback, so panning the image never triggers
      // IncreaseViewSize.
      _leftTopDrag.onPointerDragEnd = OnDragEnd;
      _leftBottomDrag.onPointerDragEnd = OnDragEnd;
      _rightTopDrag.onPointerDragEnd = OnDragEnd;
      _rightBottomDrag.onPointerDragEnd = OnDragEnd;
      _leftDrag.onPointerDragEnd = OnDragEnd;
      _rightDrag.onPointerDragEnd = OnDragEnd;
      _topDrag.onPointerDragEnd = OnDragEnd;
      _bottomDrag.onPointerDragEnd = OnDragEnd;
    }

    private void EnableDrags()
    {
      _imageDrag.enabled = true;

      _leftTopDrag.enabled = true;
      _leftBottomDrag.enabled = true;
      _rightTopDrag.enabled = true;
      _rightBottomDrag.enabled = true;

      _leftDrag.enabled = true;
      _rightDrag.enabled = true;
      _topDrag.enabled = true;
      _bottomDrag.enabled = true;
    }
    private void DisableDrags()
    {
      _imageDrag.enabled = false;

      _leftTopDrag.enabled = false;
      _leftBottomDrag.enabled = false;
      _rightTopDrag.enabled = false;
      _rightBottomDrag.enabled = false;

      _leftDrag.enabled = false;
      _rightDrag.enabled = false;
      _topDrag.enabled = false;
      _bottomDrag.enabled = false;
    }
    /// <summary>
    /// Decides whether a handle drag may run when the image has reached its zoom ceiling.
    /// </summary>
    private bool IsAllowedSizeOfResizeView(RectSide side, Vector2 delta)
    {
      if (_allowZoom)
      {
        return true;
      }
      // Corners, the first four entries, pass only within 45 degrees of the growing diagonal
      // (angle over 135); sides pass when the delta has any component away from the shrinking
      // direction (angle over 90).
      float angle = Vector2.Angle(_resizeViewSidesShrinkingDirection[(int)side], delta);
      return angle > ((int)side < 4 ? 135 : 90);
    }
    /// <summary>
    /// Builds a sequence that waits 1 second, then recentres the frame over 0.3 seconds; if the
    /// frame is smaller than the area on both axes, frame size, image size and image offset are
    /// scaled at the same time.
    /// </summary>
    private void IncreaseViewSize()
    {
      Tween resizeViewPosTween = _resizeView.DOAnchorPos(Vector2.zero, 0.3f);
      _viewIncreaserSequence = DOTween.Sequence();
      _viewIncreaserSequence.AppendInterval(1f);
      _viewIncreaserSequence.Append(resizeViewPosTween);

      if (_resizeView.rect.width < _areaView.rect.width &&
          _resizeView.rect.height < _areaView.rect.height)
      {
        float horRelativeSize = _areaView.rect.width / _resizeView.rect.width;
        float verRelativeSize = _areaView.rect.height / _resizeView.rect.height;
        // The smaller ratio makes the frame just fill one area dimension; e.g. area 1000x800 and
        // frame 250x400 give ratios 4 and 2, so 2 and a 500x800 frame.
        float relativeSize = Mathf.Min(horRelativeSize, verRelativeSize);
        Vector2 resizeViewSizeDelta = _resizeView.sizeDelta * relativeSize;
        Vector2 imageSizeDelta = _imageView.sizeDelta * relativeSize;
        Tween resizeViewTween = _resizeView.DOSizeDelta(resizeViewSizeDelta, 0.3f);
        // Scaling the image offset by the same factor keeps the same part of the image under the
        // frame after both grow.
        Tween imagePosTween = _imageView.DOAnchorPos(_imageView.anchoredPosition * relativeSize, 0.3f);
        Tween imageTween = _imageView.DOSizeDelta(imageSizeDelta, 0.3f);

        _viewIncreaserSequence.Join(resizeViewTween);
        _viewIncreaserSequence.Join(imagePosTween);
        _viewIncreaserSequence.Join(imageTween);
      }

      // Removes the sequence after it completes; the field keeps the reference, which later Kill
      // calls receive.
      _viewIncreaserSequence.SetAutoKill();
      _viewIncreaserSequence.Play();
    }
    private void OnDragStart()
    {
      _viewIncreaserSequence?.Kill();
      // Shrinking the frame is what lets the later grow-back enlarge the image, so shrinking is
      // blocked once the image width reaches its zoom ceiling.
      _allowZoom = _imageView.rect.width < _mediaDefaultSize.x * _zoomMaxClamp;
    }
    private void OnDragEnd()
    {
      IsResized = true;
      IncreaseViewSize();
    }
    /// <summary>
    /// Pans the image, clamping each axis of the move so no image edge is pulled inside the frame.
    /// </summary>
    private void OnImageDrag(Vector2 pos, Vector2 lastPos)
    {
      IsResized = true;
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_areaView, pos, null, out Vector2 current);
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_areaView, lastPos, null, out Vector2 last);
      Vector2 delta = current - last;

      // Moving right is limited to the gap between the frame's left edge and the image's left
      // edge; e.g. a gap of 15 cuts a delta of 40 to 15.
      if (delta.x > 0)
      {
        float distance = _resizeView.Left() - _imageView.LeftRelativeParent();
        if (delta.x > distance)
          delta.x = distance;
      }
      else
      {
        // A zero or leftward move is limited by the gap on the right side instead.
        float distance = _imageView.RightRelativeParent() - _resizeView.Right();
        if (-delta.x > distance)
          delta.x = -distance;
      }

      if (delta.y > 0)
      {
        float distance = _resizeView.Bottom() - _imageView.BottomRelativeParent();
        if (delta.y > distance)
          delta.y = distance;
      }
      else
      {
        float distance = _imageView.TopRelativeParent() - _resizeView.Top();
        if (-delta.y > distance)
          delta.y = -distance;
      }

      _imageView.anchoredPosition += delta;
    }
    /// <summary>
    /// Converts the pointer move to area space, filters it through IsAllowedSizeOfResizeView,
    /// refreshes the clamps, then runs the handler for this side.
    /// </summary>
    private void OnViewDrag(RectSide side, Vector2 pos, Vector2 lastPos)
    {
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_areaView, pos, null, out Vector2 current);
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_areaView, lastPos, null, out Vector2 last);
      Vector2 delta = current - last;
      if (!IsAllowedSizeOfResizeView(side, delta))
      {
        return;
      }
      // Each edge is held inside both the area and the image edge shifted by the frame's anchored
      // offset, whichever is tighter.
      _leftClamp = Mathf.Max(_areaView.Left(), _imageView.LeftRelativeParent() + _resizeView.anchoredPosition.x);
      _rightClamp = Mathf.Min(_areaView.Right(), _imageView.RightRelativeParent() + _resizeView.anchoredPosition.x);
      _topClamp = Mathf.Min(_areaView.Top(), _imageView.TopRelativeParent() + _resizeView.anchoredPosition.y);
      _bottomClamp = Mathf.Max(_areaView.Bottom(), _imageView.BottomRelativeParent() + _resizeView.anchoredPosition.y);

      // Whatever the handler moved the frame by is subtracted from the image position, so the
      // image is not carried along with the moving frame edge.
      Vector2 initPos = _resizeView.anchoredPosition;
      _dragsHandlers[(int)side]?.Invoke(delta);
      Vector2 offset = _resizeView.anchoredPosition - initPos;
      _imageView.anchoredPosition -= offset;
    }
    /// <summary>
    /// Each handler adds the delta to the dragged corner or edge and clamps it between the drag
    /// limit and the opposite edge less the minimum size, so the frame never gets narrower than
    /// _minWidth or lower than _minHeight; e.g. right edge 200 and _minWidth 100 stop the left edge
    /// at 100.
    /// </summary>
    private void OnLeftTopPointerDrag(Vector2 delta)
    {
      Vector2 resultPos =
        new Vector2(_resizeView.LeftRelativeParent(), _resizeView.TopRelativeParent()) + delta;
      resultPos.x = Mathf.Clamp(resultPos.x, _leftClamp, _resizeView.RightRelativeParent() - _minWidth);
      resultPos.y = Mathf.Clamp(resultPos.y, _resizeView.BottomRelativeParent() + _minHeight, _topClamp);
      _resizeView.MoveLeftTopCorner(resultPos);
    }
    private void OnLeftBottomPointerDrag(Vector2 delta)
    {
      Vector2 resultPos =
        new Vector2(_resizeView.LeftRelativeParent(), _resizeView.BottomRelativeParent()) + delta;
      resultPos.x = Mathf.Clamp(resultPos.x, _leftClamp, _resizeView.RightRelativeParent() - _minWidth);
      resultPos.y = Mathf.Clamp(resultPos.y, _bottomClamp, _resizeView.TopRelativeParent() - _minHeight);
      _resizeView.MoveLeftBottomCorner(resultPos);
    }
    private void OnRightTopPointerDrag(Vector2 delta)
    {
      Vector2 resultPos =
        new Vector2(_resizeView.RightRelativeParent(), _resizeView.TopRelativeParent()) + delta;
      resultPos.x = Mathf.Clamp(resultPos.x, _resizeView.LeftRelativeParent() + _minWidth, _rightClamp);
      resultPos.y = Mathf.Clamp(resultPos.y, _resizeView.BottomRelativeParent() + _minHeight, _topClamp);
      _resizeView.MoveRightTopCorner(resultPos);
    }
    private void OnRightBottomPointerDrag(Vector2 delta)
    {
      Vector2 resultPos =
        new Vector2(_resizeView.RightRelativeParent(), _resizeView.BottomRelativeParent()) + delta;
      resultPos.x = Mathf.Clamp(resultPos.x, _resizeView.LeftRelativeParent() + _minWidth, _rightClamp);
      resultPos.y = Mathf.Clamp(resultPos.y, _bottomClamp, _resizeView.TopRelativeParent() - _minHeight);
      _resizeView.MoveRightBottomCorner(resultPos);
    }
    private void OnLeftPointerDrag(Vector2 delta)
    {
      Vector2 resultPos = new Vector2(_resizeView.LeftRelativeParent(), 0) + delta;
      resultPos.x = Mathf.Clamp(resultPos.x, _leftClamp, _resizeView.RightRelativeParent() - _minWidth);
      _resizeView.MoveLeftSide(resultPos.x);
    }
    private void OnRightPointerDrag(Vector2 delta)
    {
      Vector2 resultPos = new Vector2(_resizeView.RightRelativeParent(), 0) + delta;
      resultPos.x = Mathf.Clamp(resultPos.x, _resizeView.LeftRelativeParent() + _minWidth, _rightClamp);
      _resizeView.MoveRightSide(resultPos.x);
    }
    private void OnTopPointerDrag(Vector2 delta)
    {
      Vector2 resultPos = new Vector2(0, _resizeView.TopRelativeParent()) + delta;
      resultPos.y = Mathf.Clamp(resultPos.y, _resizeView.BottomRelativeParent() + _minHeight, _topClamp);
      _resizeView.MoveTopSide(resultPos.y);
    }
    private void OnBottomPointerDrag(Vector2 delta)
    {
      Vector2 resultPos = new Vector2(0, _resizeView.BottomRelativeParent()) + delta;
      resultPos.y = Mathf.Clamp(resultPos.y, _bottomClamp, _resizeView.TopRelativeParent() - _minHeight);
      _resizeView.MoveBottomSide(resultPos.y);
    }

    /// <summary>
    /// Sets the image pivot at the zoom centre, given relative to the image's anchored position, so
    /// the size change in Zoom happens around that point.
    /// </summary>
    private void StartZooming(Vector2 centePos)
    {
      _zoomCentrePos = centePos;
      var delta = _zoomCentrePos - _imageView.anchoredPosition;
      _imageView.SetPivotFromLocalPoint(delta);
      _isZoomActive = true;
    }
    /// <summary>
    /// Scales the image by 1 + delta * _zoomSensitivity, caps it at the zoom ceiling, enlarges it
    /// again if it no longer covers the frame, then keeps it inside the frame.
    /// </summary>
    private void Zoom(float delta)
    {
      if (!_isZoomActive)
      {
        return;
      }

      float zoomDelta = delta * _zoomSensitivity;
      Vector2 resultImageSize = (1 + zoomDelta) * _imageView.sizeDelta;

      // The cap resets both axes to the default size times the ceiling, keeping the default aspect
      // ratio.
      if (resultImageSize.x > _mediaDefaultSize.x * _zoomMaxClamp)
      {
        resultImageSize = _mediaDefaultSize * _zoomMaxClamp;
      }

      // Factor needed to cover the frame on both axes; e.g. frame 500x500 and result 400x300 give
      // 1.667, so about 667x500.
      float coverScale = Mathf.Max(
        _resizeView.sizeDelta.x / resultImageSize.x,
        _resizeView.sizeDelta.y / resultImageSize.y);

      if (coverScale > 1)
      {
        resultImageSize *= coverScale;
      }

      _imageView.sizeDelta = resultImageSize;

      _imageView.KeepInsideParent(_resizeView);
    }
    private void EndZooming()
    {
      if (!_isZoomActive)
      {
        return;
      }

      _isZoomActive = false;
      // Returns the pivot to the centre, matching what the grow-back and drag code use.
      _imageView.SetPivot(Vector2.one * 0.5f);
      IsResized = true;
    }

    private void InitializeInputActions()
    {
      // One Modifier composite: fires when touch1 is pressed while touch0 is held, that is, when a
      // second finger lands.
      _doubleTouch = new InputAction(type: InputActionType.Button);
      InputBinding OneModifier = new InputBinding()
      {
        path = "OneModifier",
        isComposite = true,
        isPartOfComposite = false,
        name = "One Modifier"

      };
      InputBinding touchModifier = new InputBinding()
      {
        path = "<Touchscreen>/touch0/press",
        isComposite = false,
        isPartOfComposite = true,
        name = "modifier"
      };
      InputBinding touchBinding = new InputBinding()
      {
        path = "<Touchscreen>/touch1/press",
        isComposite = false,
        isPartOfComposite = true,
        name = "binding"
      };
      _doubleTouch.AddBinding(OneModifier);
      _doubleTouch.AddBinding(touchModifier);
      _doubleTouch.AddBinding(touchBinding);

      _touchPos1 = new InputAction(binding: "<Touchscreen>/touch0/position", expectedControlType: "Vector2");
      _touchPos2 = new InputAction(binding: "<Touchscreen>/touch1/position", expectedControlType: "Vector2");
      _touchDelta1 = new InputAction(binding: "<Touchscreen>/touch0/delta", expectedControlType: "Vector2");
      _touchDelta2 = new InputAction(binding: "<Touchscreen>/touch1/delta", expectedControlType: "Vector2");
      // Position and delta of both touches are read by polling in the zoom code, not through
      // callbacks.
      _mouseScroll = new InputAction(binding: "<Mouse>/scroll/y", expectedControlType: "Axis");
    }
    private void EnableInputActions()
    {
      _doubleTouch.Enable();
      _touchPos1.Enable();
      _touchPos2.Enable();
      _touchDelta1.Enable();
      _touchDelta2.Enable();
      _mouseScroll.Enable();

      _doubleTouch.started += OnTouchZoomStart;
      _doubleTouch.canceled += OnTouchZoomCancel;
      _mouseScroll.started += MouseScrollZoomStart;
      _mouseScroll.performed += MouseScrollZoomPerform;
      _mouseScroll.canceled += MouseScrollZoomCancel;
    }
    private void DisableInputActions()
    {
      _doubleTouch.Disable();
      _touchPos1.Disable();
      _touchPos2.Disable();
      _touchDelta1.Disable();
      _touchDelta2.Disable();
      _mouseScroll.Disable();

      _doubleTouch.started -= OnTouchZoomStart;
      _doubleTouch.canceled -= OnTouchZoomCancel;
      _mouseScroll.started -= MouseScrollZoomStart;
      _mouseScroll.performed -= MouseScrollZoomPerform;
      _mouseScroll.canceled -= MouseScrollZoomCancel;
    }

    /// <summary>
    /// Starts a pinch only when both touches pass the ContainsPoint check with 60f; otherwise
    /// neither zoom state nor the coroutine starts.
    /// </summary>
    private void OnTouchZoomStart(InputAction.CallbackContext content)
    {
      Vector2 touchPos1 = _touchPos1.ReadValue<Vector2>();
      Vector2 touchPos2 = _touchPos2.ReadValue<Vector2>();
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_resizeView, touchPos1, null, out Vector2 localPos1);
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_resizeView, touchPos2, null, out Vector2 localPos2);

      if (!_resizeView.ContainsPoint(localPos1, 60f) ||
          !_resizeView.ContainsPoint(localPos2, 60f))
        return;
      // The midpoint of the two touches in frame space becomes the zoom centre.
      Vector2 zoomCenterPos = (localPos1 + localPos2) / 2;
      StartZooming(zoomCenterPos);
      _touchZoomCoroutine = StartCoroutine(OnTouchZoomPerformed());
    }
    /// <summary>
    /// Runs every frame until OnTouchZoomCancel stops it.
    /// </summary>
    private IEnumerator OnTouchZoomPerformed()
    {
      while (true)
      {
        Vector2 touchDelta1 = _touchDelta1.ReadValue<Vector2>();
        Vector2 touchDelta2 = _touchDelta2.ReadValue<Vector2>();
        // Ignores frames where both fingers move in similar directions (60 degrees or less apart),
        // so two-finger pans do not zoom.
        if (Vector2.Angle(touchDelta1, touchDelta2) > 60)
        {
          Vector2 touchPos1 = _touchPos1.ReadValue<Vector2>();
          Vector2 touchPos2 = _touchPos2.ReadValue<Vector2>();
          // Current distance minus last frame's distance, rebuilt by subtracting each delta;
          // fingers 100 apart that each move 10 outward give 120 - 100 = 20.
          float distanceDelta =
            Vector2.Distance(touchPos1, touchPos2) - Vector2.Distance(touchPos1 - touchDelta1, touchPos2 - touchDelta2);
          Zoom(distanceDelta);
        }
        yield return null;
      }
    }
    /// <summary>
    /// Stops the pinch loop if one was started, then ends the zoom.
    /// </summary>
    private void OnTouchZoomCancel(InputAction.CallbackContext content)
    {
      if (_touchZoomCoroutine != null)
        StopCoroutine(_touchZoomCoroutine);
      EndZooming();
    }
    private void MouseScrollZoomStart(InputAction.CallbackContext content)
    {
      Vector2 mousePos = Mouse.current.position.ReadValue();
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_resizeView, mousePos, null, out Vector2 localPos);
      // Scrolling outside the frame never calls StartZooming, so the following performed events
      // are ignored by Zoom.
      if (!_resizeView.ContainsPoint(localPos))
        return;
      StartZooming(localPos);
    }
    /// <summary>
    /// Each scroll step passes the raw scroll amount to Zoom, which scales it by _zoomSensitivity.
    /// </summary>
    private void MouseScrollZoomPerform(InputAction.CallbackContext content)
    {
      float scrollValue = content.ReadValue<float>();
      Zoom(scrollValue);
    }
    private void MouseScrollZoomCancel(InputAction.CallbackContext content)
    {
      EndZooming();
    }
  }
}
