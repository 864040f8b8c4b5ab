/*
 * Lets a clicked object leave its parent and become the camera's follow target until the injected
 * exit button is pressed, then optionally return it to the pose recorded in Awake. A click shows
 * the exit button and runs Activate, which reparents the object, switches the required IActivable
 * on and raises ICamFollowable.OnFollowNeedInvoke. The exit button hides itself and runs
 * Deactivate, which reverses those steps. _isModeActive stays true until OnFinallyDeactivateReady
 * runs, either at once or after the return tween, while _isObjectActive separately guards the
 * IActivable calls so each runs once per change.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

using Object = UnityEngine.Object;
[RequireComponent(typeof(IActivable))]
public class CamFollowClickable : MonoBehaviour, IClickable
{
    /// <summary>
    /// None never restores the pose, OnExit tweens back after exit, and OnInvisible snaps back when
    /// the object goes out of view outside follow mode.
    /// </summary>
    [SerializeField] private MoveToDefaultTime _moveToDefaultTime;
    [SerializeField] private MoveToDefaultType _moveToDefaultType;
    [Header("Need [IActivable] component")]
    [SerializeField] private bool _unparentWhenActive = true;
    [Inject(Id = "CamFollowExit")]
    private readonly Button _exitButton;
    protected IActivable _iActivable;
    protected Transform _parent;
    private Vector3 _worldDefaultPos;
    private Vector3 _localDefaultPos;
    private Quaternion _worldDefaultRot;
    private Quaternion _localDefaultRot;
    private Sequence _returnToDefaultSequence;
    protected bool _isModeActive;
    protected bool _isObjectActive;

    protected virtual void Awake()
    {
        _iActivable = GetComponent<IActivable>();
        _parent = transform.parent;
        _worldDefaultPos = transform.position;
        _worldDefaultRot = transform.rotation;
        _localDefaultPos = transform.localPosition;
        _localDefaultRot = transform.localRotation;
        // Activate moves the object under _parent.parent, so unparenting is switched off when
        // there is no parent to read that from.
        if (_unparentWhenActive && _parent == null)
        {
            _unparentWhenActive = false;
        }
    }
    private void OnEnable()
    {
        // Each enabled instance adds its own listener to the injected button; instances not in
        // follow mode leave through the guard in Deactivate.
        _exitButton.onClick.AddListener(OnExitButtonClicked);
    }
    private void OnDisable()
    {
        _exitButton.onClick.RemoveListener(OnExitButtonClicked);
    }
    /// <summary>
    /// Unity calls this when the object's renderer is no longer seen by any camera; the pose is
    /// restored instantly, and only while follow mode is off.
    /// </summary>
    public void OnBecameInvisible()
    {
        if (_moveToDefaultTime == MoveToDefaultTime.OnInvisible && !_isModeActive)
        {
            if (_moveToDefaultType == MoveToDefaultType.Local && _parent != null)
            {
                transform.SetLocalPositionAndRotation(_localDefaultPos, _localDefaultRot);
            }
            else
            {
                transform.SetPositionAndRotation(_worldDefaultPos, _worldDefaultRot);
            }
        }
    }
    public void OnObjectClicked()
    {
        _exitButton.gameObject.SetActive(true);
        Activate();
    }
    protected void OnExitButtonClicked()
    {
        _exitButton.gameObject.SetActive(false);
        Deactivate();
    }
    protected virtual void Activate()
    {
        if (_isModeActive)
        {
            return;
        }
        // The grandparent becomes the new parent, or the scene root when _parent sits at the top
        // of the hierarchy.
        if (_unparentWhenActive)
        {
            transform.SetParent(_parent.parent);
        }
        ActivateObject();
        ICamFollowable.OnFollowNeedInvoke(transform);
        _isModeActive = true;
    }
    protected virtual void Deactivate()
    {
        if (!_isModeActive)
        {
            return;
        }
        DeactivateObject();
        if (_unparentWhenActive)
        {
            transform.SetParent(_parent);
        }
        // _isModeActive stays true during the five-second return, so Activate ignores clicks in
        // that time, while a second exit kills the running tween and starts a new one.
        if (_moveToDefaultTime == MoveToDefaultTime.OnExit)
        {
            _returnToDefaultSequence?.Kill();
            _returnToDefaultSequence = DOTween.Sequence();
            // The sequence advances on the fixed update step, and Join makes the rotation run
            // alongside the move over the same five seconds.
            _returnToDefaultSequence.SetUpdate(UpdateType.Fixed);
            Tween moveTween, rotateTween;
            if (_moveToDefaultType == MoveToDefaultType.Local && _parent != null)
            {
                moveTween = transform.DOLocalMove(_localDefaultPos, 5);
                rotateTween = transform.DOLocalRotateQuaternion(_localDefaultRot, 5);

            }
            else
            {
                moveTween = transform.DOMove(_worldDefaultPos, 5);
                rotateTween = transform.DORotateQuaternion(_worldDefaultRot, 5);
            }
            _returnToDefaultSequence.Append(moveTween);
            _returnToDefaultSequence.Join(rotateTween);
            _returnToDefaultSequence.onComplete += () =>
            {
                OnFinallyDeactivateReady();
            };
            _returnToDefaultSequence.Play();
        }
        else
        {
            OnFinallyDeactivateReady();
        }
    }
    protected void ActivateObject()
    {
        if (_isObjectActive)
        {
            return;
        }
        _iActivable.Activate();
        _isObjectActive = true;
    }
    protected void DeactivateObject()
    {
        if (!_isObjectActive)
        {
            return;
        }
        _iActivable.Deactivate();
        _isObjectActive = false;

    }
    /// <summary>
    /// Ends camera following and clears follow mode; subclasses can override this to act once the
    /// object is back.
    /// </summary>
    protected virtual void OnFinallyDeactivateReady()
    {
        ICamFollowable.OnUnfollowNeedInvoke();
        _isModeActive = false;
    }
    protected enum MoveToDefaultTime
    {
        None,
        OnExit,
        OnInvisible,
    }
    protected enum MoveToDefaultType
    {
        Local,
        World,
    }
}
