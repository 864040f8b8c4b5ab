/*
 * Shows a message that fades in, stays for a set time, fades out and then destroys its own
 * GameObject. The two public Initialize overloads only place the pop-up, either at a reference
 * transform's world position or at an anchored position. They then hand off to the private
 * overload, which builds and plays the DOTween sequence.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DisappearingPopUp : MonoBehaviour
{
    [SerializeField] private Image _background;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private float _durationShow;
    [SerializeField] private float _durationHide;

    public void Initialize(string message, Transform positionReferenceObject = null, float duration = 3f)
    {
        // With no reference transform the pop-up keeps its current position.
        if(positionReferenceObject != null)
        {
            transform.position = positionReferenceObject.position;
        }

        Initialize(message, duration);
    }

    public void Initialize(string message, Vector2 anchoredPosition, float duration = 3f)
    {
        (transform as RectTransform).anchoredPosition = anchoredPosition;
        Initialize(message, duration);
    }

    private void Initialize(string message, float duration = 3f)
    {
        _description.text = message;

        // The alphas set in the prefab are saved as fade-in targets before both graphics are made
        // fully transparent.
        var alphaBackground  = _background.color.a;
        var alphaDescription = _description.color.a;
        _background.color    = new Color(_background.color.r, _background.color.g, _background.color.b, 0f);
        _description.color   = new Color(_description.color.r, _description.color.g, _description.color.b, 0f);

        var sequence = DOTween.Sequence();
        sequence.Append(_background.DOFade(alphaBackground, _durationShow).SetEase(Ease.OutQuad));
        // Join runs the text fade alongside the background fade rather than after it. Total
        // lifetime is _durationShow + duration + _durationHide, so 0.3 + 3 + 0.5 gives 3.8
        // seconds.
        sequence.Join(_description.DOFade(alphaDescription, _durationShow).SetEase(Ease.OutQuad));

        sequence.AppendInterval(duration);

        sequence.Append(_background.DOFade(0f, _durationHide).SetEase(Ease.InQuad));
        sequence.Join(_description.DOFade(0f, _durationHide).SetEase(Ease.InQuad));

        // Because the object is destroyed on completion, each instance shows its message once.
        sequence.OnComplete(() => { Destroy(gameObject); });

        sequence.Play();
    }
}
