/*
 * Keeps a description's bottom margin in step with how far its text overflows the parent,
 * recomputing it every frame from the bottom margin stored in Awake.
 */
using TMPro;
using UnityEngine;

public class DescriptionElipseController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _description;

    private float _offset;
    private bool _waitOneFrame;

    private void Awake()
    {
        _offset = _description.margin.w;
    }

    private void Update()
    {
        if (_waitOneFrame)
        {
            _waitOneFrame = false;
            return;
        }

        // Example: text height 500, parent height 300, anchored y 0 and stored offset 20 give a
        // bottom margin of 220.
        float actualOffset = _description.rectTransform.rect.height - (_description.transform.parent as RectTransform).rect.height - _description.rectTransform.anchoredPosition.y + _offset;
        _description.margin = new Vector4(_description.margin.x, _description.margin.y, _description.margin.z, actualOffset);
    }

    /// <summary>
    /// Restores the stored bottom margin and makes the next Update skip, so for one frame the
    /// margin stays at that value.
    /// </summary>
    public void Reset()
    {
        _description.margin = new Vector4(_description.margin.x, _description.margin.y, _description.margin.z, _offset);

        _waitOneFrame = true;
    }
}
