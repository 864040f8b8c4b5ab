/*
 * Tweens the particle trails' width range from its current values to _trialsTargetWidth over
 * _duration when emission starts.
 */
using DG.Tweening;
using UnityEngine;
public class CamToInsideVFXController : CamVFX
{
    [SerializeField] private float _duration;
    [SerializeField] private Vector2 _trialsTargetWidth;
    public override void StartEmit()
    {
        var sequence = DOTween.Sequence();
        var trialModule = _particle.trails;
        var widthMcurve = trialModule.widthOverTrail;

        // Both setters share the captured curve copy, edit one end of it and write it back through
        // the trails module, because the curve is a struct and edits reach the particle system
        // only on assignment.
        var widthMinTween = DOTween.To(() => widthMcurve.constantMin, width =>
                                    {
                                        widthMcurve.constantMin = width;
                                        trialModule.widthOverTrail = widthMcurve;
                                    }, _trialsTargetWidth.x, _duration)
                                    .SetEase(Ease.OutQuad);

        var widthMaxTween = DOTween.To(() => widthMcurve.constantMax, width =>
                                    {
                                        widthMcurve.constantMax = width;
                                        trialModule.widthOverTrail = widthMcurve;
                                    }, _trialsTargetWidth.y, _duration)
                                    .SetEase(Ease.OutQuad);

        // Join runs the max tween alongside the min tween, so both ends reach x and y together
        // with OutQuad easing.
        sequence.Append(widthMinTween);
        sequence.Join(widthMaxTween);
        sequence.Play();

        trialModule.widthOverTrail = widthMcurve;
    }
}
