/*
 * Fills a searchable list with one instantiated item per country from a country collection. Each
 * item shows the country's name and flag and keeps its code, and a pick is reported as both name
 * and code. The inherited view does the filtering, hiding and one-argument event, while this class
 * builds and destroys the items under a content transform.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Utility.UI;
using UI;
using Scriptables;
using Object = UnityEngine.Object;

public class CountriesSearchingView : LocalSearchingView
{
    [SerializeField] private Countries _countries;
    [SerializeField] private CountryItem _itemPrefab;
    [SerializeField] private Transform _content;

    /// <summary>
    /// Raised with the chosen country's displayed name and its code; the base class's one-argument
    /// event still fires afterwards.
    /// </summary>
    public event Action<string, string> OnItemChoosed;

    protected override void Awake()
    {
        base.Awake();

        InitializeCountriesList();
    }

    public void InitializeCountriesList()
    {
        _items = new List<TextHandler>(_countries.Count);

        foreach (var country in _countries)
        {
            var countryItem = Object.Instantiate(_itemPrefab.gameObject, _content).GetComponent<CountryItem>();

            countryItem.SetText(country.Name);
            countryItem.Code = country.Code;
            countryItem.SetSprite(country.Flag);
            countryItem.OnSelected += OnItemChoosingHandler;
            
            _items.Add(countryItem);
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

    protected override void OnItemChoosingHandler(TextHandler textHandler)
    {
        var countryItem = textHandler as CountryItem;

        OnItemChoosed?.Invoke(countryItem.GetText(), countryItem.Code);

        base.OnItemChoosingHandler(textHandler);
    }
   
}
