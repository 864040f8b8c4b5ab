/*
 * Holds an inspector-edited list of countries, each with a name, a code and a flag sprite. It
 * looks up a country's name or flag by code, and the object can be enumerated directly as its
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scriptables
{
    [CreateAssetMenu(fileName = "Countries", menuName = "ScriptableObjects/Countries")]
    public class Countries : ScriptableObject, IEnumerable<CountryData>
    {
        [SerializeField] private List<CountryData> _countriesData;

        public List<CountryData> CountriesDatas { get => _countriesData; }

        public int Count => _countriesData.Count;

        public string GetCountryName(string iso)
        {
            // Linear search for the first entry whose Code equals iso exactly; returns null when
            // nothing matches or the list is empty.
            return _countriesData.FirstOrDefault(c => c.Code == iso)?.Name;
        }

        public Sprite GetCountryFlag(string iso)
        {
            // Same lookup as GetCountryName, so it also returns null for an unknown code.
            return _countriesData.FirstOrDefault(c => c.Code == iso)?.Flag;
        }

        public IEnumerator<CountryData> GetEnumerator()
        {
            return _countriesData.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [System.Serializable]
    public class CountryData
    {
        [SerializeField] private string _name;
        [SerializeField] private string _code;
        [SerializeField] private Sprite _flag;

        /// <summary>
        /// Sets only name and code; the flag stays null unless serialization assigns it.
        /// </summary>
        public CountryData(string name, string code)
        {
            _name = name;
            _code = code;
        }

        public string Name { get => _name; }
        public string Code { get => _code; }
        public Sprite Flag { get => _flag; }
    }
}
