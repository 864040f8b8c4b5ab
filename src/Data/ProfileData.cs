/*
 * Describes a profile that is generic over its ad and personal album types, plus a reduced summary
 * type. Clone builds a new object with equal fields that holds the same album lists and main media
 * instances. GetShortData copies id, name, karma and the main media reference into a
 * ProfileShortData.
 */
using System;
using System.Collections.Generic;

namespace Data
{
    [Serializable]
    public class ProfileData<T1, T2> where T1 : AdAlbomData where T2 : PersonalAlbomData
    {
        public int id;
        public string name;
        public string bio;
        public float karma;

        public ProfileMainMediaData mainMedia;
        public List<T2> personalAlboms = new();
        public List<T1> advertisements = new();


        /// <summary>
        /// Returns the base type even when called through a subclass, because the method is not
        /// virtual and a subclass can only hide it.
        /// </summary>
        public ProfileData<T1, T2> Clone()
        {
            if (this == null) return null;

            ProfileData<T1, T2> cloneData = new ProfileData<T1, T2>
            {
                id = id,
                name = name,
                bio = bio,
                karma = karma,
                mainMedia = mainMedia,
                personalAlboms = personalAlboms,
                advertisements = advertisements,
            };

            return cloneData;
        }

        public ProfileShortData GetShortData()
        {
            return new ProfileShortData()
            {
                id = id,
                name = name,
                karma = karma,
                mainMedia = mainMedia
            };
        }
    }

    [Serializable]
    public class ProfileShortData
    {
        public int id;
        public string name;
        public float karma;
        public ProfileMainMediaData mainMedia;
    }
}
