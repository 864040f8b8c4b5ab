using System;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StringExtensions
{
    /// <summary>
    /// Only strings that look like URLs get a scheme; plain text and text that already has http or
    /// https are returned unchanged.
    /// </summary>
    public static string ChangeFormatWhenStringIsUrl(this string text)
    {
        if (text.IsUrl() && !text.StartsWith("http://") && !text.StartsWith("https://"))
        {
            text = "http://" + text;
        }

        return text;
    }

    public static bool IsUrl(this string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        // The scheme is optional, and the domain must end in a dot and 2 to 6 letters or dots.
        var regex = new Regex(@"^(https?:\/\/)?([\da-z\.-]+)\.([a-z\.]{2,6})([\/\w \.-]*)\/?$", RegexOptions.IgnoreCase);
        return regex.IsMatch(text);
    }
}
