/*
 * Animates the uploader view shrinking onto the uploader button and restores it on demand. One
 * reusable DOTween sequence, built in Start, scales and moves the view together over half a
 * second. Minimize saves the current scale and position before replaying it, and Maximize puts
 * them back. Input disabling and page setting are switched off once minimized and back on when
 * maximized.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

public class AdUploaderViewMinimizer : MonoBehaviour
{
    [SerializeField] private Utility.UI.InputDisabler _inputDisabler;
    [SerializeField] private Utility.CurrentPageSeter _currentPageSeter;
    [Inject(Id = "UploaderButton")] private RectTransform _uploaderButton;
    private Sequence _minimizer;
    private Vector2 _originalAnchorPos;
    private Vector3 _originalScale;
    private void Start()
    {
        _minimizer = DOTween.Sequence();
        Vector3 multiplier = Vector3.one;
        // Each axis scales by button size over view size; for example, a 100-wide button and a
        // 1000-wide view give 0.1.
        multiplier.x = _uploaderButton.rect.width / (transform as RectTransform).rect.width;
        multiplier.y = _uploaderButton.rect.height / (transform as RectTransform).rect.height;
        _minimizer.Append(transform.DOScale(multiplier, 0.5f));
        _minimizer.Join((transform as RectTransform).DOAnchorPos(_uploaderButton.CentrePos(), 0.5f));
        // Kept alive so Restart can replay it; OnDestroy kills it explicitly.
        _minimizer.SetAutoKill(false);
        _minimizer.onComplete += OnMinimized;
    }

    private void OnDestroy()
    {
        _minimizer.Kill();
    }

    private void OnClicked()
    {
        if (transform.localScale.x == 1)
        {
            Minimize();
        }
    }

    public void Minimize()
    {
        _originalScale = transform.localScale;
        _originalAnchorPos = (transform as RectTransform).anchoredPosition;
        Debug.Log("minimize");
        _minimizer.Restart();
        MenuManager.Instance.TryShowMenuItems();
    }

    public void Maximize()
    {
        // The values are restored after Complete, so the saved scale and position replace the
        // tween's end state. This needs an earlier Minimize; without one the saved scale is a zero
        // vector.
        _minimizer.Complete();
        transform.localScale = _originalScale;
        (transform as RectTransform).anchoredPosition = _originalAnchorPos;
        _inputDisabler.enabled = true;
        _currentPageSeter.enabled = true;
    }

    private void OnMinimized()
    {
        _inputDisabler.enabled = false;
        _currentPageSeter.enabled = false;
    }
}
