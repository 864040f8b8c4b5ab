using UI;
using Universe.States;

using UnityEngine;
using UniRx;
using UniRx.Triggers;

using Zenject;
using System;

using Scriptables;

/// <summary>
/// Drives a planet through a state machine. Start sets the initial state and Update ticks whichever
/// state is current. Subclasses choose a different state by overriding Start. A trigger collider
/// reports the camera entering and leaving through InsideLook and OutsideLook, which are empty
/// hooks here.
/// </summary>
public class PlanetController : MonoBehaviour
{
    [SerializeField] PlanetData _planetData;
    [SerializeField] GameObject _planet;
    [SerializeField] Collider _trigger;
    readonly protected StateMachine _stateMachine = new StateMachine();
    public GameObject Planet => _planet;

    /// <summary>
    /// Throws an InvalidCastException if the assigned data is not of type T.
    /// </summary>
    public T GetPlanetData<T>() where T : PlanetData => (T)_planetData;

    protected virtual void Initialize(State state)
    {
        _stateMachine.Initialize(state);
    }

    private void Awake()
    {
        // Only colliders tagged as the camera pass the filter; AddTo ties both subscriptions to
        // this object, so they are disposed when it is destroyed.
        _trigger.OnTriggerEnterAsObservable().Where(collider => collider.gameObject.CompareTag(Tags.Instance.Camera)).Subscribe(InsideLook)
             .AddTo(this);
        _trigger.OnTriggerExitAsObservable().Where(collider => collider.gameObject.CompareTag(Tags.Instance.Camera)).Subscribe(OutsideLook)
             .AddTo(this);
    }

    protected virtual void Start()
    {
        Initialize(new PlanetRotation(this));
    }
    protected virtual void Update()
    {
        // Nothing runs until Initialize has set a state, which happens in Start.
        _stateMachine.CurrentState?.Update();
    }

    public virtual void OnClick()
    {
        
    }
    protected virtual void InsideLook(Collider collider)
    {
    }
    protected virtual void OutsideLook(Collider collider)
    {
    }
}
