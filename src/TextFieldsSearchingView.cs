/*
 * Fills the searchable list from a list of strings, one instantiated item per entry, with
 * duplicates kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.UI;
using Object = UnityEngine.Object;

public class TextFieldsSearchingView : LocalSearchingView
{
    [SerializeField] private TextHandler _itemPrefab;
    [SerializeField] private Transform _content;

    public void InitializeItemsList(List<string> textList)
    {
        // Old items and their objects are removed first, so the list can be rebuilt any number of
        // times; Destroy takes effect at the end of the frame.
        Clear();

        _items = new List<TextHandler>(textList.Count);

        foreach (var text in textList)
        {
            var item = Object.Instantiate(_itemPrefab.gameObject, _content).GetComponent<TextHandler>();
            item.SetText(text);
            item.OnSelected += OnItemChoosingHandler;
            _items.Add(item);
        }
    }

    protected override void Clear()
    {
        _items?.Clear();

        for (int i = _content.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(_content.GetChild(i).gameObject);
        }
    }
}
