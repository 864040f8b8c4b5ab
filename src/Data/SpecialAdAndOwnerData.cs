/*
 * Adds a float duration to an ad, its owner and texts.
 */
using System;

namespace Data
{
    [Serializable]
    public class SpecialAdAndOwnerData : AdAndOwnerData
    {
        public float duration;
    }
}
