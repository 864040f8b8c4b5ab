/*
 * Raises a UI view above the Android on-screen keyboard by switching _view's anchors and
 * horizontal offsets to serialized targets, setting its y to the keyboard height and turning on
 * word wrapping. It uses the same keyboard-height measurement and retry loop as the description
 * variant. When the keyboard hides, the five rect values captured in Start are written back and
 * wrapping is turned off. _onKeyboardActiveChanged reports each switch.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 参考：https://forum.unity.com/threads/on-screen-keyboard-hides-inputfield-trying-to-figure-out-if-and-how-to-use-shiftvalue-chat-vr-room-class-in-okvr.1186561/
/// </summary>
public class KeyboardBasedInput : MonoBehaviour
{
    [SerializeField] private RectTransform __canvas;
    private RectTransform Canvas
    {
        get
        {
            if (__canvas != null) return __canvas;
            // With no canvas assigned, this searches the parents for a Canvas each time it is
            // read.
            return gameObject.GetComponentInParent<Canvas>().gameObject.GetComponent<RectTransform>();
        }
    }
    [SerializeField] private RectTransform _view;
    [SerializeField] private TMP_InputField _input;
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private Vector2 _targetAnchorMin;
    [SerializeField] private Vector2 _targetAnchorMax;
    [SerializeField] private Vector2 _targetOffsetMin;
    [SerializeField] private Vector2 _targetOffsetMax;
    [SerializeField] private UnityEvent<bool> _onKeyboardActiveChanged;

    private Coroutine _resetInputCoroutine;
    private Vector2 _defaultAnchoredPos;
    private Vector2 _defaultAnchorMin;
    private Vector2 _defaultAnchorMax;
    private Vector2 _defaultOffsetMin;
    private Vector2 _defaultOffsetMax;
    private bool _keyboardVisible;

    private void Start()
    {
        // Start captures the resting rect. SetDefaultCoroutine restores exactly these values, so
        // they must be taken before the keyboard ever opens.
        _defaultAnchoredPos = _view.anchoredPosition;
        _defaultAnchorMin = _view.anchorMin;
        _defaultAnchorMax = _view.anchorMax;
        _defaultOffsetMin = _view.offsetMin;
        _defaultOffsetMax = _view.offsetMax;
    }

    private void Update()
    {
        //キーボードが開いているときの処理
        if (_input.isFocused && TouchScreenKeyboard.visible)
        {
            var height = GetHeight(); //android固有の、現在見えているキーボードを除く画面で取得を試みる高さ。キーボードが見えているので、現在画面よりも小さいことが好ましい。

            //サイズが取得できているときかつ現在の高さに変更がおきているとき(正しいと考えられない値、もしくは現在の状態と同一の値が来たら無視)
            if (height != 0 && height != _view.anchoredPosition.y)
            {
                //計測した高さが_defaultAnchoredPos.yよりも大きかったら、キーボードを開いた状態の適正を決める処理をする
                if (height > _defaultAnchoredPos.y)
                {
                    // Logs the current and resting y before raising the view.
                    Debug.Log($"_view.anchoredPosition.y: {_view.anchoredPosition.y},   _defaultAnchoredPos.y: {_defaultAnchoredPos.y}");
                    SetKeyboardState(height); //キーボードを開いた状態に自身の状態をセットする

                    //計測した高さが_defaultAnchoredPos.yよりも小さいとき、自動でできないのでクリックを待つページの処理をする
                }
                else if (_resetInputCoroutine == null)
                {
                    _resetInputCoroutine = StartCoroutine(ResetInputField(height));
                }
            }
        }

        // Only the change from visible to hidden triggers the restore; a change to visible just
        // updates the flag.
        if (TouchScreenKeyboard.visible == _keyboardVisible) return;

        _keyboardVisible = TouchScreenKeyboard.visible;
        if (_keyboardVisible == false)
        {
            SetDefault();
        }
    }

    private void SetKeyboardState(float height)
    {
        StartCoroutine(SetKeyboardStateCoroutine(height));
    }

    private IEnumerator SetKeyboardStateCoroutine(float height)
    {
        yield return null;

        // Anchors are set first, then the position. Offsets come last and replace only x, so the y
        // edges keep what the new anchors and height produced.
        _view.anchorMin = _targetAnchorMin;
        _view.anchorMax = _targetAnchorMax;
        _view.anchoredPosition = new Vector2(0, height);
        _view.offsetMin =  new Vector2(_targetOffsetMin.x, _view.offsetMin.y);
        _view.offsetMax = new Vector2(_targetOffsetMax.x, _view.offsetMax.y);

        // Wrapping is on only while the view is raised.
        _text.enableWordWrapping = true;

        _input.ActivateInputField();

        _onKeyboardActiveChanged?.Invoke(true);
    }

    private void SetDefault()
    {
        StartCoroutine(SetDefaultCoroutine());
    }

    private IEnumerator SetDefaultCoroutine()
    {
        // The offsets are written after the anchors and position so they win, giving back the
        // exact stored rect.
        _view.anchorMin = _defaultAnchorMin;
        _view.anchorMax = _defaultAnchorMax;
        _view.anchoredPosition = _defaultAnchoredPos;
        _view.offsetMin = _defaultOffsetMin;
        _view.offsetMax = _defaultOffsetMax;
        _text.enableWordWrapping = false;

        _onKeyboardActiveChanged?.Invoke(false);

        yield break;
    }

    private float GetHeight()
    {
        //メイン画面を取得
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject view = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                view.Call("getWindowVisibleDisplayFrame", rect);
                // For example, a 2400 px screen with a 1600 px visible frame gives 800 px; on a
                // canvas 1920 units high that is 640.
                float keyboardHeight = Screen.height - rect.Call<int>("height");
                return Canvas.rect.height * keyboardHeight / Screen.height;
            }
        }
    }

    private IEnumerator ResetInputField(float height)
    {
        // About 0.2 s of unchanged height, focus and visibility is required before the keyboard is
        // reopened. Any change ends the loop and clears the handle.
        for (var i = 0; i < 10; i++)
        {
            if (_input.isFocused == false || TouchScreenKeyboard.visible == false || height != GetHeight())
            {
                _resetInputCoroutine = null;
                yield break;
            }
            yield return new WaitForSeconds(0.02f);
        }

        TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default;
        if (_input.contentType == TMP_InputField.ContentType.DecimalNumber)
        {
            keyboardType = TouchScreenKeyboardType.NumbersAndPunctuation;
        }
        else if (_input.contentType == TMP_InputField.ContentType.IntegerNumber)
        {
            keyboardType = TouchScreenKeyboardType.NumberPad;
        }
        // Reopens the keyboard with a type matched to the content, then waits a frame before
        // refocusing the field.
        TouchScreenKeyboard.Open(_input.text, keyboardType);
        yield return null;
        _input.ActivateInputField();

        _resetInputCoroutine = null;
    }
}
