/*
 * Watches the touch-screen keyboard each frame and reports its opening height in canvas units, and
 * its closing, to a subclass. On Android the height comes from the activity's visible window
 * frame. With a hardware keyboard present, the G and H keys simulate an open at 600 and a close.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Utility.UI
{
    public abstract class KeyboardHandler : MonoBehaviour
    {
        [SerializeField] private RectTransform _canvas;
        /// <summary>
        /// Last height reported; 0 means none reported since enabling or the last close.
        /// </summary>
        private float _keyboardHeight;
        /// <summary>
        /// Keyboard visibility seen on the previous frame.
        /// </summary>
        private bool _isVisible;

        protected abstract void OnKeyboardOpened(float heightInCanvasSpace);
        protected abstract void OnKeyboardClosed();

        private void OnEnable()
        {
            // Starting from the current state keeps an already open or closed keyboard from firing
            // a transition on the first frame.
            _isVisible = TouchScreenKeyboard.visible;
            _keyboardHeight = 0;
        }

        private void Update()
        {
            if (Keyboard.current != null && Keyboard.current.gKey.wasPressedThisFrame)
            {
                OnKeyboardOpened(600);
            }

            if (Keyboard.current != null && Keyboard.current.hKey.wasPressedThisFrame)
            {
                OnKeyboardClosed();
            }

            // Height is polled only once the keyboard was already visible on an earlier frame; on
            // the frame it appears only _isVisible changes below, so the first open call comes a
            // frame later.
            if (TouchScreenKeyboard.visible && _isVisible)
            {
                float height = GetHeight();
                // A zero height is skipped, and a repeat of the same height is not reported again.
                if (height != _keyboardHeight && height != 0)
                {
                    _keyboardHeight = GetHeight();
                    OnKeyboardOpened(_keyboardHeight);
                }
            }

            if (_isVisible == TouchScreenKeyboard.visible)
                return;

            _isVisible = TouchScreenKeyboard.visible;

            if (_isVisible == false)
            {
                OnKeyboardClosed();
                // Reset so the next opening reports its height even if it matches the last one.
                _keyboardHeight = 0;
            }
        }

        /// <summary>
        /// Uses Android JNI calls, so it works only in an Android player.
        /// </summary>
        private float GetHeight()
        {
            using (
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject view = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")
                    .Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
                using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
                {
                    view.Call("getWindowVisibleDisplayFrame", rect);
                    // Example: Screen.height 2000 and a visible frame 1200 tall give 800 pixels
                    // covered; on a canvas 1000 units tall that is 1000 * 800 / 2000 = 400.
                    float height = Screen.height - rect.Call<int>("height");
                    float canvasHeight = _canvas.rect.height;
                    return canvasHeight * height / Screen.height;
                }
            }
        }
    }
}
