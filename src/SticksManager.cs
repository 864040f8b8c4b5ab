/*
 * Switches the joystick mode on and off from a button and animates the change. Turning it on grows
 * two point markers from their rest spots to the stick circles and raises a material radius. It
 * then swaps the markers for the three stick controllers and shrinks the stick pivots back.
 * Turning it off runs the reverse. OnOtherGUIVisibled and OnOtherGUIInvisibled hide and restore
 * this layer around other GUI. They pass onlyGUI so the animations raise no event, and raise the
 * event themselves when the sticks are off.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SticksManager : MonoBehaviour
{
    [SerializeField] private RectTransform _head;
    [SerializeField] private Button _sticksEnablerButton;
    [SerializeField] private StickController _leftStick;
    [SerializeField] private StickController _middleStick;
    [SerializeField] private StickController _rightStick;
    [SerializeField] private RectTransform _leftStickCircle;
    [SerializeField] private RectTransform _rightStickCircle;
    [SerializeField] private RectTransform _leftPoint;
    [SerializeField] private RectTransform _rightPoint;
    [SerializeField] private Material _pointMaterial;
    [SerializeField] private float _pointMaterailRadius = 0.75f;
    [SerializeField] private float _animationDuration = 0.5f;
    [SerializeField] private RectTransform _leftStickPivot;
    [SerializeField] private RectTransform _rightStickPivot;

    /// <summary>
    /// Enable and disable share this sequence, and each kills the previous one. A fast toggle
    /// therefore never leaves two tweens driving the same rects.
    /// </summary>
    private Sequence _sequence;
    private Vector2 _leftPointDefaultPos;
    private Vector2 _rightPointDefaultPos;
    private Vector2 _pointDefaultSize;
    /// <summary>
    /// All rest values are captured in Awake, before any animation runs. The point size is taken
    /// from the left point and used for both points.
    /// </summary>
    private Vector2 _stickPivotDefaultSize;
    private bool _isSticksActive;

    public static SticksManager Instance { get; private set; }
    public static event Action<bool> OnSticksActivityChanged;

    private void Awake()
    {
        // Set on every Awake, so the most recently awakened manager is the one Instance returns.
        Instance = this;

        _sticksEnablerButton.onClick.AddListener(ChangeSticksActiveSelf);
        
        _leftPointDefaultPos = _leftPoint.anchoredPosition;
        _rightPointDefaultPos = _rightPoint.anchoredPosition;
        _pointDefaultSize = _leftPoint.rect.size;
        _stickPivotDefaultSize = _leftStickPivot.rect.size;
    }

    private void Start()
    {
        _leftStick.gameObject.SetActive(false);
        _middleStick.gameObject.SetActive(false);
        _rightStick.gameObject.SetActive(false);

        _pointMaterial.SetFloat("_Radius", 0f);
        // Starting state: the sticks are hidden, the radius is zero and listeners are told the
        // mode is off.
        OnSticksActivityChanged?.Invoke(false);
    }

    public void OnOtherGUIVisibled()
    {
        if (_isSticksActive)
        {
            DisableSticks(true);
        }
        else
        {
            OnSticksActivityChanged.Invoke(true);
        }

        // The head shrinks to zero over half the duration. OnOtherGUIInvisibled restores it
        // instantly.
        _head.DOScale(Vector3.zero, _animationDuration / 2).Play();
    }

    public void OnOtherGUIInvisibled()
    {
        _head.localScale = Vector3.one;

        if (_isSticksActive)
        {
            EnableSticks(true);
        }
        else
        {
            OnSticksActivityChanged.Invoke(false);
        }
    }

    private void EnableSticks(bool onlyGUI = false)
    {
        // The circles' world positions go through the main camera to the screen, then into _head's
        // local rectangle. This gives the DOAnchorPos targets.
        Vector2 leftStickPos = RectTransformUtility.WorldToScreenPoint(Camera.main, _leftStickCircle.position);
        Vector2 rightStickPos = RectTransformUtility.WorldToScreenPoint(Camera.main, _rightStickCircle.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(this._head, leftStickPos, Camera.main,
            out Vector2 leftStickAnchPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this._head, rightStickPos, Camera.main,
            out Vector2 rightStickAnchPos);

        // Both markers start from the left marker's current size, so their size tweens begin
        // equal.
        _rightPoint.sizeDelta = _leftPoint.sizeDelta = _leftPoint.rect.size;

        _sequence?.Kill();
        _sequence = DOTween.Sequence();
        _sequence.Append(_pointMaterial.DOFloat(_pointMaterailRadius, "_Radius", _animationDuration));
        _sequence.Join(_sticksEnablerButton.transform.DOScale(Vector3.one, _animationDuration));
        _sequence.Join(_leftPoint.DOSizeDelta(_leftStickCircle.rect.size, _animationDuration));
        _sequence.Join(_rightPoint.DOSizeDelta(_rightStickCircle.rect.size, _animationDuration));
        _sequence.Join(_leftPoint.DOAnchorPos(leftStickAnchPos, _animationDuration));
        // This callback fires when the parallel first phase ends. It swaps the markers for the
        // real sticks and sets the pivots to the circle size.
        _sequence.Join(_rightPoint.DOAnchorPos(rightStickAnchPos, _animationDuration).OnComplete(() =>
        {
            _leftStickPivot.sizeDelta = _leftStickCircle.rect.size;
            _rightStickPivot.sizeDelta = _rightStickCircle.rect.size;
            
            _leftStick.gameObject.SetActive(true);
            _middleStick.gameObject.SetActive(true);
            _rightStick.gameObject.SetActive(true);
            
            _leftPoint.gameObject.SetActive(false);
            _rightPoint.gameObject.SetActive(false);
        }));
        // The appended second phase shrinks the pivots back to their rest size over half the
        // duration. With a duration of 0.5, the whole sequence takes 0.75 s.
        _sequence.Append(_leftStickPivot.DOSizeDelta(_stickPivotDefaultSize, _animationDuration / 2));
        _sequence.Join(_rightStickPivot.DOSizeDelta(_stickPivotDefaultSize, _animationDuration / 2));

        _sequence.OnComplete(() =>
        {
            // The event fires only after both phases end, and only for a user toggle.
            if (!onlyGUI) OnSticksActivityChanged?.Invoke(true);
        }).Play();
    }

    private void DisableSticks(bool onlyGUI = false)
    {
        // The enabler button rests at 0.7 scale when the sticks are off and goes to 1 when they
        // are on.
        Vector3 defaultScale = new Vector3(0.7f, 0.7f, 0.7f);

        _leftStick.gameObject.SetActive(false);
        _middleStick.gameObject.SetActive(false);
        _rightStick.gameObject.SetActive(false);

        _leftPoint.gameObject.SetActive(true);
        _rightPoint.gameObject.SetActive(true);

        // The markers snap to the circles' world positions, so the reverse animation starts where
        // the sticks were.
        _leftPoint.position = _leftStickCircle.position;
        _rightPoint.position = _rightStickCircle.position;

        _sequence?.Kill();
        _sequence = DOTween.Sequence();
        _sequence.Append(_leftPoint.DOAnchorPos(_leftPointDefaultPos, _animationDuration));
        _sequence.Join(_sticksEnablerButton.transform.DOScale(defaultScale, _animationDuration));
        _sequence.Join(_rightPoint.DOAnchorPos(_rightPointDefaultPos, _animationDuration));
        _sequence.Join(_leftPoint.DOSizeDelta(_pointDefaultSize, _animationDuration));
        _sequence.Join(_rightPoint.DOSizeDelta(_pointDefaultSize, _animationDuration));
        // Join returns the sequence, so this OnComplete applies to the whole disable animation.
        _sequence.Join(_pointMaterial.DOFloat(0, "_Radius", _animationDuration)).OnComplete(() =>
        {
            if (!onlyGUI) OnSticksActivityChanged?.Invoke(false);
        }).Play();
    }

    private void ChangeSticksActiveSelf()
    {
        // When the check fails, nothing changes and the state stays as it was.
        if (!MenuManager.Instance.CheckAuthenticationOnButtonClick("You must be logged in to use joysticks"))
            return;

        if (_isSticksActive)
            DisableSticks();
        else
            EnableSticks();

        // The flag flips as soon as the animation starts. A second click mid-animation kills the
        // sequence and runs the other direction.
        _isSticksActive = !_isSticksActive;
    }
}
