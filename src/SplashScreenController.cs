/*
 * Fades a splash screen out and then destroys it. Images and texts fade over the duration while
 * the background, started at the same time, takes three times as long: with a duration of 1, the
 * icons vanish at 1 second and the object at 3.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class SplashScreenController : MonoBehaviour
{
    [SerializeField] private float _duration = 1;
    [SerializeField] private Image _background;
    [SerializeField] private Image[] _images;
    [SerializeField] private TextMeshProUGUI[] _texts;

    private void Awake()
    {
        var sequence = DOTween.Sequence();

        sequence.Append(_background.DOFade(0, _duration * 3));

        foreach (var image in _images)
        {
            sequence.Join(image.DOFade(0, _duration));
        }

        foreach (var text in _texts)
        {
            sequence.Join(text.DOFade(0, _duration));
        }

        sequence.onComplete = () =>
        {
            Destroy(gameObject);
        };

        sequence.Play();
    }
}
