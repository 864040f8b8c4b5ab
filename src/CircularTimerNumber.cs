/*
 * Fades a number label and its dot according to how far the object is rotated away from pointing
 * down, and exposes its text plus show and hide calls.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CircularTimerNumber : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI _text;
    [SerializeField] private Image _point;

    private void Update()
    {
        // The angle between the object's local down axis and world down is clamped to 0–70
        // degrees, so 35° gives alpha 0.5 and 70° or more gives 0.
        var angle = Mathf.Clamp(GetAngle(), 0f, 70f);
        var alpha = 1f - (angle / 70f);
        _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, alpha);
        _point.color = new Color(_point.color.r, _point.color.g, _point.color.b, alpha);
    }

    public void MakeStandard()
    {
        gameObject.SetActive(true);
    }

    public void MakeSelected()
    {
        gameObject.SetActive(false);
    }

    public string GetNumber()
    {
        return _text.text;
    }

    public void SetNumber(string number)
    {
        _text.text = number;
    }

    public float GetAngle()
    {
        return Vector2.Angle(-transform.up, Vector2.down);
    }
}
