/*
 * Runs an on-screen virtual joystick. On pointer down, the pivot and the stick both jump to the
 * touch point, appear at full alpha, and OnStart fires. A drag moves only the stick, held within
 * m_MaxDistance of the pivot, and updates _value. While the pointer is held, Update sends that
 * value through OnEnter every frame. On pointer up, OnEnd fires with zero and both parts fade out
 * or tween back to a resting point.
 */
using System;
using DG.Tweening;
using Zenject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image), typeof(RectTransform))]
public class StickController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [SerializeField] private RectTransform m_Canvas;
    [SerializeField] private float m_MaxDistance;
    [SerializeField] private RectTransform m_Stick;
    [SerializeField] private RectTransform m_Pivot;
    [SerializeField] private Image m_StickImage;
    [SerializeField] private Image m_PivotImage;
    
    [SerializeField] private MinMaxNormalized m_StickAlpha;
    [SerializeField] private MinMaxNormalized m_PivotAlpha;

    [SerializeField] private bool _hideOnPointerUp = true;

    /// <summary>
    /// This flag is true between pointer down and pointer up. It gates drag handling and the
    /// per-frame OnEnter.
    /// </summary>
    protected bool m_InProgress;
    /// <summary>
    /// Holds the stick offset from the pivot divided by m_MaxDistance. Because of clamping, its
    /// length stays between 0 and 1.
    /// </summary>
    protected Vector2 _value = Vector2.zero;

    private Vector2 _defaultPos;
    /// <summary>
    /// The tween currently in flight. It is created in Awake, so ForceHide has a sequence to kill
    /// before the first release.
    /// </summary>
    private Sequence m_HideSequence;

    public event Action<Vector2> OnStart;
    public event Action<Vector2> OnEnter;
    public event Action<Vector2> OnEnd;
    
    #region UNITY_METHODS

    protected virtual void Awake()
    {
        m_HideSequence = DOTween.Sequence();
        _defaultPos = (transform as RectTransform).rect.size / 2;
    }

    protected virtual void Start()
    {
        // Recomputed here and in OnEnable, so the resting point follows the rect size at those
        // moments.
        _defaultPos = (transform as RectTransform).rect.size / 2;
    }

    protected virtual void Update()
    {
        if (m_InProgress == false) return;
        // Fires every frame, not only on change, so listeners get a steady value even when the
        // finger is still.
        OnEnter?.Invoke(_value);
    }

    protected virtual void OnEnable()
    {
        // When releases hide the stick, enabling starts hidden. Otherwise both parts snap to the
        // resting point without a tween.
        if (_hideOnPointerUp)
        {
            ForceHide();
        }
        else
        {
            _defaultPos = (transform as RectTransform).rect.size / 2;
            m_Pivot.anchoredPosition = _defaultPos;
            m_Stick.anchoredPosition = _defaultPos;
        }

        m_InProgress = false;
    }

    #endregion // UNITY_METHODS

    #region PUBLIC_METHODS

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Kill(false) stops a running hide without its completion callback. Without this, the
        // callback could deactivate the parts after ShowStick turns them on.
        ForceHide();
        
        Vector2 pivotPosition = GetPositionInLocalSpace(eventData.position);
        SetStickPosition(pivotPosition);
        SetPivotPosition(pivotPosition);

        m_StickImage.color = new Color(m_StickImage.color.r, m_StickImage.color.g, m_StickImage.color.b, m_StickAlpha.max);
        m_PivotImage.color = new Color(m_PivotImage.color.r, m_PivotImage.color.g, m_PivotImage.color.b, m_PivotAlpha.max);
        ShowStick();

        // The stick and pivot were just placed at the same point, so the offset is zero and
        // OnStart always receives Vector2.zero.
        _value = NormalizedPosition(pivotPosition);
        
        OnStart?.Invoke(_value);

        m_InProgress = true;
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!m_InProgress) return;

        Vector2 position = GetPositionInLocalSpace(eventData.position);
        position = Clump(position);

        SetStickPosition(position);
        _value = NormalizedPosition(position);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // Hiding slides the stick back to the pivot while both fade to their min alpha over 1 s,
        // then deactivates them. The other branch tweens both to _defaultPos over 1 s.
        if (_hideOnPointerUp)
            HideStick();
        else
            MoveStickToDefaultPosition();

        Vector2 position = GetPositionInLocalSpace(eventData.position);
        // The value resets at once and does not wait for the tween.
        _value = Vector2.zero;

        OnEnd?.Invoke(Vector2.zero);

        m_InProgress = false;
    }

    #endregion // PUBLIC_METHODS

    #region TRIVIAL_METHODS

    private void HideStick()
    {
        m_HideSequence = DOTween.Sequence();
        m_HideSequence.Append(m_Stick.DOAnchorPos(m_Pivot.anchoredPosition, 1f));
        m_HideSequence.Join(m_StickImage.DOFade(m_StickAlpha.min, 1f));
        m_HideSequence.Join(m_PivotImage.DOFade(m_PivotAlpha.min, 1f));
        m_HideSequence.OnComplete(() =>
        {
            m_Stick.gameObject.SetActive(false);
            m_Pivot.gameObject.SetActive(false);
        });
        m_HideSequence.Play();
    }

    private void MoveStickToDefaultPosition()
    {
        m_HideSequence = DOTween.Sequence();
        m_HideSequence.Append(m_Stick.DOAnchorPos(_defaultPos, 1f));
        m_HideSequence.Join(m_Pivot.DOAnchorPos(_defaultPos, 1f));
            
        m_HideSequence.Play();
    }

    private void ForceHide()
    {
        m_HideSequence.Kill(false);
        m_Stick.gameObject.SetActive(false);
        m_Pivot.gameObject.SetActive(false);
    }

    private void ShowStick()
    {
        m_Stick.gameObject.SetActive(true);
        m_Pivot.gameObject.SetActive(true);
    }

    private void SetStickPosition(Vector2 position)
    {
        m_Stick.anchoredPosition = position;
    }

    private void SetPivotPosition(Vector2 position)
    {
        m_Pivot.anchoredPosition = position;
    }

    private Vector2 GetPositionInLocalSpace(Vector2 screenPosition)
    {
        // Subtracting this object's localPosition turns the canvas point into a position relative
        // to this control.
        return MyMath.ScreenPointToCanvasPoint(screenPosition, m_Canvas) - (Vector2)transform.localPosition;
    }

    private float GetDistance()
    {
        return Vector2.Distance(m_Stick.anchoredPosition, m_Pivot.anchoredPosition);
    }

    private float GetDistanceNormalizedValue()
    {
        return GetDistance()/m_MaxDistance;
    }

    /// <summary>
    /// Worked example: with the pivot at (0,0), m_MaxDistance at 100 and the point at (300,400),
    /// the distance is 500, so the point becomes (60,80). It keeps its direction and lies on the
    /// limit circle.
    /// </summary>
    private Vector2 Clump(Vector2 point)
    {
        if (Vector2.Distance(point, m_Pivot.anchoredPosition) <= m_MaxDistance) 
            return point;

        return m_Pivot.anchoredPosition + (point - m_Pivot.anchoredPosition).normalized * m_MaxDistance;
    }

    /// <summary>
    /// Equivalent to the offset divided by m_MaxDistance. An offset of (30,40) with a max of 100
    /// gives a distance of 0.5 and a result of (0.3,0.4). m_MaxDistance must be nonzero.
    /// </summary>
    private Vector2 NormalizedPosition(Vector2 position)
    {
        Vector2 offset = position - m_Pivot.anchoredPosition;
        float distance = offset.magnitude/m_MaxDistance;
        return offset.normalized * distance;
    }
    #endregion // TRIVIAL_METHODS
}

/// <summary>
/// Holds an alpha pair. max is applied when the joystick appears, and min is the fade target when
/// it hides.
/// </summary>
[Serializable]
public class MinMaxNormalized
{
    [Range(0f, 1f)]
    public float min;
    [Range(0f, 1f)]
    public float max;
}
