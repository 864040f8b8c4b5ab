/*
 * Adds two optional effects to a media panel. When something enters its trigger, an inner body
 * slides a quarter unit along its forward axis toward the camera's side. When the panel is
 * rotated, a drop object scales up. Tweens are built once in Awake and replayed. While the body is
 * out, a per-frame check repeats the slide so it follows the camera to whichever side it is on.
 * The body does not move while the drop is shown, and showing the drop pulls the body back.
 * Disabling the panel or losing sight of it snaps both back without animation.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

public class WorldMediaEffects : MonoBehaviour
{
    [Header("Body effect")]
    [SerializeField] private bool _moveBody;
    [SerializeField] private Transform _body;
    [SerializeField] private Vector3 _bodyTargetPos;
    [SerializeField] private float _bodyMoveDuration;
    [Header("Drop effect")]
    [SerializeField] private bool _showDropEffect;
    [SerializeField] private Transform _drop;
    [SerializeField] private Vector3 _dropTargetScale;
    [SerializeField] private float _dropIncreaseDuration;
    private Tween _moveBodyOn;
    private Tween _moveBodyOff;
    private Tween _dropAnimOn;
    private Tween _dropAnimOff;
    private bool _bodyMoved;

    private void Awake()
    {
        if (_moveBody)
        {
            _moveBodyOff = DOTween.Sequence();
            _moveBodyOff = _body.DOLocalMove(Vector3.zero,_bodyMoveDuration).SetAutoKill(false);
            // The subscription ends with this component through AddTo and acts only while
            // _bodyMoved is true.
            Observable.EveryUpdate().Where(_=>_bodyMoved).Subscribe(_ => { CheckAndRemoveBody(); }).AddTo(this);
        }
        if (_showDropEffect)
        {
            _dropAnimOn = _drop.DOScale(_dropTargetScale, _dropIncreaseDuration).SetAutoKill(false);
            _dropAnimOff = _drop.DOScale(Vector3.zero, _dropIncreaseDuration).OnComplete( ()=> { _drop.gameObject.SetActive(false); }).SetAutoKill(false);
        }            
    }

    private void OnDisable()
    {
        DeactivateMoveBodyEffect(true);
        DectivateDropEffect(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        ActivateMoveBodyEffect();
    }
    private void OnBecameInvisible()
    {
        DeactivateMoveBodyEffect(true);
        DectivateDropEffect(true);
    }

    public void OnRotated()
    {
        DeactivateMoveBodyEffect(false);
        ActivateDropEffect();
    }

    private void CheckAndRemoveBody()
    {
        // Nothing restarts while the slide tween is running; once it has ended, a new tween is
        // built toward the side the camera is on now.
        if (_moveBodyOn.IsActive()) { return; }
        Vector3 centerToSelfNormal = Vector3.Project(Camera.main.transform.position - _body.parent.position, _body.forward);
        Vector3 targetBodyPos = Vector3.forward * 0.25f;
        // An angle above 90 degrees means the camera is behind the body's forward face, so the
        // target flips to z = -0.25.
        if (Vector3.Angle(_body.forward, centerToSelfNormal) > 90)
        {
            targetBodyPos = targetBodyPos *( -1);
        }
        _moveBodyOn = _body.DOLocalMove(targetBodyPos, _bodyMoveDuration);
        _moveBodyOn.Play();
    }

    private void ActivateMoveBodyEffect()
    {
        // Only a body resting at local z 0 starts the slide, so repeated triggers do not restart
        // it partway.
        if (!_moveBody || _body.localPosition.z!=0) { return; }
        if (_drop.gameObject.activeSelf) { return; }
        Vector3 centerToSelf = Camera.main.transform.position - _body.transform.position;
        Vector3 centerToSelfNormal = Vector3.Project(centerToSelf, _body.forward);
        Vector3 targetBodyPos = Vector3.forward * 0.25f;
        if (Vector3.Angle(_body.forward, centerToSelfNormal) > 90)
        {
            targetBodyPos = targetBodyPos * (-1);
        }
        _moveBodyOn = _body.DOLocalMove(targetBodyPos, _bodyMoveDuration);
        _moveBodyOn.Play();
        _bodyMoved = true;
    }

    private void DeactivateMoveBodyEffect(bool force)
    {
        if (!_moveBody) { return; }
        _moveBodyOn.Kill();
        if (force)
        {
            // Force snaps the body home at once, which is used when the panel is disabled or
            // unseen; otherwise it animates back.
            _body.localPosition = Vector3.zero;
            _body.localRotation = Quaternion.identity;
        }
        else
        {
            _moveBodyOff.Restart();
        }
        _bodyMoved = false;
    }

    private void ActivateDropEffect()
    {
        // No drop is shown while RuntimeData reports a media swap animation in progress.
        if (!_showDropEffect || RuntimeData.IsMediasSwapingAnimationActive) { return; }
        if (_drop.gameObject.activeSelf) { return; }
        _drop.gameObject.SetActive(true);
        _dropAnimOn.Restart();
        if (_moveBody && _body.localPosition != Vector3.zero) { DeactivateMoveBodyEffect(false); }
    }

    private void DectivateDropEffect(bool force)
    {
        if(!_showDropEffect){ return; }
        if (force)
        {
            // Scale is zeroed so the next activation grows the drop from nothing.
            _drop.localScale = Vector3.zero;
            _drop.gameObject.SetActive(false);
            return;
        }
        _dropAnimOff.Restart();
    }
}
