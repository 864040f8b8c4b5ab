/*
 * Adds a public Code string to a TextImageHandler item.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;
using TMPro;

namespace UI
{
    public class CountryItem : TextImageHandler
    {
        public string Code;
    }
}
