/*
 * Bundles an ad album, its owner's short profile and a text array.
 */
using System;

namespace Data
{
    [Serializable]
    public class AdAndOwnerData
    {
        public AdAlbomData adAlbomData;
        public ProfileShortData profileShortData;
        public string[] texts;
    }
}
