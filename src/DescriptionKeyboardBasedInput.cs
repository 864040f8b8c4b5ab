/*
 * Raises a description input panel above the Android on-screen keyboard. While the field is
 * focused and the keyboard is visible, each Update measures the keyboard height in canvas units. A
 * height above the resting y moves _view up to it, anchors _inputRectTf to the bottom, raises the
 * clamper maximum and hides _overflow. A smaller height starts ResetInputField, which reopens the
 * keyboard once the height stays unchanged. When the keyboard hides, SetDefault restores the
 * resting layout. _onKeyboardActiveChanged reports each switch.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Utility.UI;

/// <summary>
/// 参考：https://forum.unity.com/threads/on-screen-keyboard-hides-inputfield-trying-to-figure-out-if-and-how-to-use-shiftvalue-chat-vr-room-class-in-okvr.1186561/
/// 
/// KeyboardBasedInput.csとの違い
/// キーボードが表示されたときに_inputRectTfのアンカーを画面下に下げる
/// </summary>
public class DescriptionKeyboardBasedInput : MonoBehaviour
{
    [SerializeField] private RectTransform __canvas;
    private RectTransform Canvas
    {
        get
        {
            if (__canvas != null) return __canvas;
            // When no canvas is assigned, this looks up the nearest parent Canvas on every access.
            return gameObject.GetComponentInParent<Canvas>().gameObject.GetComponent<RectTransform>();
        }
    }
    [SerializeField] private RectTransform _view;
    [SerializeField] private RectTransform _inputRectTf;
    [SerializeField] private TMP_InputField _input;
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private GameObject _overflow;
    [SerializeField] private SizeClamper _sizeClamper;
    [SerializeField] private float _keyboardOffSizeClamperMax;
    [SerializeField] private float _keyboardOnSizeClamperMax;
    [SerializeField] private UnityEvent<bool> _onKeyboardActiveChanged;

    private Coroutine _resetInputCoroutine;
    private Vector2 _defaultAnchoredPos;
    private bool _keyboardVisible;

    private void Start()
    {
        // The resting y is both the threshold in Update and the value SetDefault writes back.
        _defaultAnchoredPos = _view.anchoredPosition;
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
                    SetKeyboardState(height); //キーボードを開いた状態に自身の状態をセットする

                    //計測した高さが_defaultAnchoredPos.yよりも小さいとき、自動でできないのでクリックを待つページの処理をする
                }
                else if (_resetInputCoroutine == null)
                {
                    _resetInputCoroutine = StartCoroutine(ResetInputField(height));
                }
            }
        }

        // This runs whether or not the field is focused. Only a change from visible to hidden
        // restores the layout; raising the panel happens only through the measured-height path
        // above.
        if (TouchScreenKeyboard.visible == _keyboardVisible) return;

        _keyboardVisible = TouchScreenKeyboard.visible;
        if (_keyboardVisible == false)
        {
            SetDefault();
        }
    }

    private void SetKeyboardState(float height)
    {
        // The layout change is applied one frame later by the coroutine.
        StartCoroutine(SetKeyboardStateCoroutine(height));
    }

    private IEnumerator SetKeyboardStateCoroutine(float height)
    {
        yield return null;

        var newPos = new Vector2(0, height);
        _view.anchoredPosition = newPos;

        _input.ActivateInputField();

        _sizeClamper._size.max = _keyboardOnSizeClamperMax;

        // Pivot and anchors at y = 0 pin the input rect to the bottom of its parent.
        // SetDefaultCoroutine puts them back at 1, the top.
        _inputRectTf.pivot = new Vector2(_inputRectTf.pivot.x, 0);
        _inputRectTf.anchorMin = new Vector2(_inputRectTf.anchorMin.x, 0);
        _inputRectTf.anchorMax = new Vector2(_inputRectTf.anchorMax.x, 0);
        _inputRectTf.anchoredPosition = new Vector2(_inputRectTf.anchoredPosition.x, 0);

        _overflow.SetActive(false);

        _onKeyboardActiveChanged?.Invoke(true);
    }

    private void SetDefault()
    {
        StartCoroutine(SetDefaultCoroutine());
    }

    private IEnumerator SetDefaultCoroutine()
    {
        // Applied at once with no frame wait; the yield break only makes this a coroutine.
        _view.anchoredPosition = _defaultAnchoredPos;

        _sizeClamper._size.max = _keyboardOffSizeClamperMax;

        _inputRectTf.pivot = new Vector2(_inputRectTf.pivot.x, 1);
        _inputRectTf.anchorMin = new Vector2(_inputRectTf.anchorMin.x, 1);
        _inputRectTf.anchorMax = new Vector2(_inputRectTf.anchorMax.x, 1);
        _inputRectTf.anchoredPosition = new Vector2(_inputRectTf.anchoredPosition.x, 0);

        _overflow.SetActive(true);

        _onKeyboardActiveChanged?.Invoke(false);

        yield break;
    }

    private float GetHeight()
    {
        //メイン画面を取得
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            // Gets the Unity player's Android view through currentActivity.mUnityPlayer.
            AndroidJavaObject view = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                view.Call("getWindowVisibleDisplayFrame", rect);
                // Pixels not in the visible frame. With a 2400 px screen and a 1500 px visible
                // frame, this is 900; on a canvas 1920 units high it becomes 1920 * 900 / 2400 =
                // 720.
                float keyboardHeight = Screen.height - rect.Call<int>("height");
                return Canvas.rect.height * keyboardHeight / Screen.height;
            }
        }
    }

    private IEnumerator ResetInputField(float height)
    {
        // Polls up to 10 times at 0.02 s. Losing focus, hiding the keyboard or a change in height
        // cancels the poll and clears the handle.
        for (var i = 0; i < 10; i++)
        {
            if (_input.isFocused == false || TouchScreenKeyboard.visible == false || height != GetHeight())
            {
                _resetInputCoroutine = null;
                yield break;
            }
            yield return new WaitForSeconds(0.02f);
        }

        // The keyboard type follows the content type: decimal gives numbers and punctuation,
        // integer gives the number pad, and anything else gives the default.
        TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default;
        if (_input.contentType == TMP_InputField.ContentType.DecimalNumber)
        {
            keyboardType = TouchScreenKeyboardType.NumbersAndPunctuation;
        }
        else if (_input.contentType == TMP_InputField.ContentType.IntegerNumber)
        {
            keyboardType = TouchScreenKeyboardType.NumberPad;
        }
        // Reopens the keyboard with the current text, then waits a frame before activating the
        // field again.
        TouchScreenKeyboard.Open(_input.text, keyboardType);
        yield return null;
        _input.ActivateInputField();

        // Clearing the handle lets Update start another check.
        _resetInputCoroutine = null;
    }

    /// <summary>
    /// Click hook for _overflow that refocuses the field.
    /// </summary>
    public void OnClickOverflowObject()
    {
        _input.ActivateInputField();
    }
}
