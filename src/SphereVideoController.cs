/*
 * Fades a white material by the main camera's distance, but only while an object tagged as the
 * camera trigger is inside the given collider. Trigger enter and exit flip a flag, and a per-frame
 * stream runs SetAlpha only while the flag is set. Each subscription is tied to this component
 * through AddTo.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Video;

public class SphereVideoController : MonoBehaviour
{
    [SerializeField] private Renderer           _renderer;
    [SerializeField] private Collider           _alphaModifyTrigger;
    [SerializeField] private AnimationCurve     _curve;
    [SerializeField] private MinMax             _alphaDistance;

    /// <summary>
    /// Set on camera-trigger enter, cleared on exit; while cleared the alpha is left at its last
    /// value.
    /// </summary>
    private bool _isAlphaModifyingActive;

    private void Awake()
    {
        _alphaModifyTrigger.OnTriggerEnterAsObservable()
            .Subscribe(OnMyTriggerEnter)
            .AddTo(this);

        _alphaModifyTrigger.OnTriggerExitAsObservable()
            .Subscribe(OnMyTriggerExit)
            .AddTo(this);

        Observable.EveryUpdate()
            .Where( _ => _isAlphaModifyingActive)
            .Subscribe(_ =>
            {
                SetAlpha();
            }).AddTo(this);
    }

    private void OnMyTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag(Scriptables.Tags.Instance.CameraTrigger))
        {
            _isAlphaModifyingActive = true;
        }
    }

    private void OnMyTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag(Scriptables.Tags.Instance.CameraTrigger))
        {
            _isAlphaModifyingActive = false;
        }
    }

    private void SetAlpha()
    {
        var cameraPosition = Camera.main.transform.position;
        var distance = Vector3.Distance(cameraPosition, transform.position);

        var length = _alphaDistance.max - _alphaDistance.min;

        // The distance is normalized over the range and clamped before the curve is read, e.g. min
        // 2, max 6 and distance 4 give 0.5, and any distance past 6 gives 1.
        distance = (distance - _alphaDistance.min) / length;
        distance = Mathf.Clamp01(distance);

        var finalAlpha = _curve.Evaluate(distance);

        // The colour's RGB is fixed at white, so only the alpha changes.
        _renderer.material.SetColor("_BaseColor", new Color(1f, 1f, 1f, finalAlpha));
    }
}
