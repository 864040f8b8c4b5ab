/*
 * Runs a report dialog that Open re-parents under a caller's RectTransform, clearing the text
 * field and resetting the toggles. Toggle labels come from options fetched by Init, which runs at
 * Start and again on Open until a fetch succeeds. The toggles act as a single choice tracked in
 * _selectedToggle, and typing free text clears that choice. Submit therefore sends either the
 * selected label or the typed text, with the stored id and report type. On success the view
 * closes, returns to its original parent and calls the opener's callback.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ReportView : MonoBehaviour
{
    /// <summary>
    /// Shape of one fetched option, of which only value ends up on a toggle.
    /// </summary>
    public class Option
    {
        public string value;
        public string label;
    }

    [SerializeField] private GameObject _view;
    [SerializeField] private Toggle[] _toggless;
    [SerializeField] private Button _submitBtn;
    [SerializeField] private Button _cancelBtn;
    [SerializeField] private ReportType _reportType;
    [SerializeField] private TMP_InputField _input;

    private Action _submitCallback;
    private RectTransform _defaultParent;
    private Toggle _selectedToggle;
    private int _id;
    private bool _initilaized;
    private void Awake()
    {
        _submitBtn.onClick.AddListener(Submit);
        _cancelBtn.onClick.AddListener(CloseView);
        _input.onValueChanged.AddListener(OnInputValueChanged);

        // The parent at Awake is remembered so CloseView can move the view back after Open
        // re-parents it.
        _defaultParent = transform.parent as RectTransform;
        foreach (var toggle in _toggless)
        {
            // Each lambda captures its own loop toggle, so the handler knows which toggle changed.
            toggle.onValueChanged.AddListener(value => OnToggleValueChanged(toggle, value));
        }
    }

    private void Start()
    {
        Init();
    }

    public void Open(Action submitCallback, RectTransform parent, int id)
    {
        _submitCallback = submitCallback;
        transform.SetParent(parent);
        _id = id;

        _view.SetActive(true);
        _input.text = string.Empty;
        // Toggles after the first are cleared before the first is switched on, so the first one
        // ends up as the selected reason.
        for (int i = 1; i < _toggless.Count(); i++)
        {
            _toggless[i].isOn = false;
        }
        _toggless[0].isOn = true;

        // Retries the option fetch when earlier attempts failed or returned no options.
        if(!_initilaized)
            Init();
    }

    private void Init()
    {
        // The loading indicator is shown and hidden only when the dialog is visible, so the silent
        // fetch at Start shows nothing.
        if (_view.activeSelf)
            PopUpManager.Instance.ShowLoading();
        RequestManager.GetReporOptions(_reportType,
        options =>
        {
            if (options == null)
            {
                if (_view.activeSelf)
                    PopUpManager.Instance.HideLoading(LoadingType.Simple);
                return;
            }
            // Only as many toggles as both lists allow are labelled and shown. For example, 3
            // options and 5 toggles label the first three and leave the other two as they were.
            var count = Mathf.Min(options.Count, _toggless.Count());
            for (var i = 0; i < count; i++)
            {
                // The option's value, not its label, becomes the toggle text, and Submit later
                // sends that text as the reason.
                _toggless[i].GetComponentInChildren<TextMeshProUGUI>().text = options[i].value;
                _toggless[i].gameObject.SetActive(true);
            }
            _initilaized = true;
            if (_view.activeSelf)
                PopUpManager.Instance.HideLoading(LoadingType.Simple);
        }, 
        (_, _) => 
        {
            if (_view.activeSelf)
            {
                PopUpManager.Instance.HideLoading(LoadingType.Simple);
                PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.SomethingWentWrong, null, 2f);
            }
        });
    }

    private void Submit()
    {
        // A selected toggle takes precedence over typed text.
        string reason = _selectedToggle != null ? _selectedToggle.GetComponentInChildren<TextMeshProUGUI>().text : _input.text;

        PopUpManager.Instance.ShowLoading();
        RequestManager.Report(_id, _reportType, reason,
        _ =>
        {
            PopUpManager.Instance.HideLoading(LoadingType.Simple);
            PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.Sent, null, 2f);
            CloseView();
            // The callback runs only after the view has closed and been re-parented.
            _submitCallback?.Invoke();
        }, 
        (_, message) =>
        {
            Debug.Log(message);
            PopUpManager.Instance.HideLoading(LoadingType.Simple);
            PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.SomethingWentWrong, null, 2f);
        });
    }

    private void CloseView()
    {
        _view.SetActive(false);
        _input.text = string.Empty;
        transform.SetParent(_defaultParent);
    }

    private void OnToggleValueChanged(Toggle toggle, bool value)
    {
        // Switching the old toggle off below re-enters this handler with false and nulls the
        // field, which the final line then overwrites with the new toggle.
        if(value == false)
        {
            _selectedToggle = null;
            return;
        }

        if(_selectedToggle != null)
        {
            _selectedToggle.isOn = false;
        }
        _selectedToggle = toggle;
    }

    private void OnInputValueChanged(string text)
    {
        // Typing non-empty text deselects the current toggle, while clearing the field leaves the
        // selection as it is.
        if(_selectedToggle != null && text != string.Empty)
        {
            _selectedToggle.isOn = false;
            _selectedToggle = null;
        }
    }
}
