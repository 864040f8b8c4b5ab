/*
 * Relays Unity's renderer visibility callbacks to two inspector events. Unity sends these only
 * with a Renderer on the same object, and any camera counts, including the scene view.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>画面に出る時と画面から出る時にイベントを呼ぶ</summary>
public class VisibleHandler : MonoBehaviour
{
    [SerializeField] private UnityEvent _onBecameVisible;
    [SerializeField] private UnityEvent _onBecameInvisible;

    private void OnBecameVisible()
    {
        _onBecameVisible?.Invoke();
    }

    private void OnBecameInvisible()
    {
        _onBecameInvisible?.Invoke();
    }
}
