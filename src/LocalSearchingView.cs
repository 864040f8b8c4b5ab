/*
 * Base for a pop-up list that filters its items by the input field text and reports the item the
 * user picks. Subclasses fill the item list and implement Clear. Typing calls Search, and a pick
 * raises the event and may hide the view. Disabling can clear the items and reset the filter, as
 * set in the inspector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

public abstract class LocalSearchingView : MonoBehaviour
{
    [SerializeField] protected TMP_InputField _input;
    [SerializeField] protected Button _closeButton;

    [SerializeField] protected bool _disableAfterChoosing = true;
    [SerializeField] protected bool _clearOnDisable = false;
    [SerializeField] protected bool _resetSearchingOnDisable = true;

    protected List<TextHandler> _items;

    protected abstract void Clear();

    public event Action<string> OnItemChoosed;

    protected virtual void Awake()
    {
        _input.onValueChanged.AddListener(Search);
        _closeButton.onClick.AddListener(CloseButtonClickHandler);
    }

    protected virtual void OnDisable()
    {
        if (_clearOnDisable)
        {
            Clear();
        }
        if(_resetSearchingOnDisable)
        {
            ResetSearch();
        }
    }

    protected virtual void Search(string text)
    {
        foreach (var item in _items)
        {
            // Case-insensitive substring match; an empty query matches every item, so all of them
            // show again.
            if (item.GetText().Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void ResetSearch() 
    {
        // Clearing the text raises the input's change event when it held text, which runs Search
        // again.
        _input.text = string.Empty;

        if (_items == null) return;

        foreach (var item in _items)
        {
            item.gameObject.SetActive(true);
        }
    }

    protected virtual void OnItemChoosingHandler(TextHandler textHandler)
    {
        OnItemChoosed?.Invoke(textHandler.GetText());

        if (_disableAfterChoosing) gameObject.SetActive(false);
    }

    protected virtual void CloseButtonClickHandler() 
    {
        gameObject.SetActive(false);
    }
}
