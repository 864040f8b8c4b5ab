/*
 * Extends the follow behaviour to enter and leave game mode, switch extra components and objects
 * on and off with it, and announce the original parent on activation; with _autoExit it also exits
 * once the object drops far enough.
 */
using System;
using UniRx;
using UnityEngine;

public class MediaTransportActivator : CamFollowClickable
{
    public static event Action<Transform> OnActivated;
    [SerializeField] private float _yDeltaToDeactivate;
    [SerializeField] private MonoBehaviour[] _additionalComponents;
    [SerializeField] private GameObject[] _additionalGameObjects;
    [SerializeField] private bool _autoExit;
    private float _deactivateY;

    protected override void Awake()
    {
        base.Awake();
        if (_autoExit)
        {
            // The check runs every frame while the object is active and is disposed together with
            // this component.
            Observable
                    .EveryUpdate()
                    .Where(_ => _isObjectActive)
                    .Subscribe(_ => CheckDistance())
                    .AddTo(this);
        }
    }
    protected override void Activate()
    {
        // The base method returns early too, but without this guard the game-mode steps would run
        // again.
        if (_isModeActive)
        {
            return;
        }
        base.Activate();
        IGameMode.Enter();
        foreach (var mono in _additionalComponents)
        {
            mono.enabled = true;
        }
        foreach (var go in _additionalGameObjects)
        {
            go.SetActive(true);
        }
        OnActivated?.Invoke(_parent);
        _deactivateY = transform.position.y - _yDeltaToDeactivate;
    }
    protected override void Deactivate()
    {
        if (!_isModeActive)
        {
            return;
        }
        base.Deactivate();
        IGameMode.Exit();
        foreach (var mono in _additionalComponents)
        {
            mono.enabled = false;
        }
        foreach (var go in _additionalGameObjects)
        {
            go.SetActive(false);
        }
    }
    protected void CheckDistance()
    {
        // E.g. activated at y 10 with _yDeltaToDeactivate 3, falling below 7 deactivates the
        // object and then takes the exit-button path.
        if (transform.position.y < _deactivateY)
        {
            DeactivateObject();
            OnExitButtonClicked();
        }
    }
}
