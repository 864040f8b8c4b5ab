// Stand-in for the members of Unity's .NET Standard 2.1 profile that net48 lacks and the project
// calls (as extension methods, found without a using directive).
using System;
using System.Collections.Generic;

public static class UnityNetProfileExtensions
{
    public static bool Contains(this string s, char value) => s.IndexOf(value) >= 0;
    public static bool Contains(this string s, string value, StringComparison comparisonType) => s.IndexOf(value, comparisonType) >= 0;
    public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        if (dictionary.ContainsKey(key)) return false;
        dictionary.Add(key, value);
        return true;
    }
}
