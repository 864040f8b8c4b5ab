/*
 * Adds contact details, saved ads, blocked users, a location and auth data to the profile type
 * built on the My album classes. Clone copies the scalar fields and the references to the album
 * lists, main media and saved ads, so the copy shares those with the source. The copy gets an
 * empty blockedUsers, a null Location and a fresh AuthData from the constructor.
 */
using System;
using System.Collections.Generic;

namespace Data
{
    [Serializable]
    public class MyProfileData : ProfileData<MyAdAlbomData, MyPersonalAlbomData>
    {
        public int views;
        public string phoneNumber;
        public string email;
        public Dictionary<int, AdAndOwnerData> savedAds = new();
        public Dictionary<int, ProfileShortData> blockedUsers = new();

        public LocationData Location;
        public AuthData AuthData;

        public MyProfileData() : base()
        {
            AuthData = new AuthData();
        }


        public MyProfileData Clone()
        {
            if (this == null) return null;

            var data = new MyProfileData
            {
                id = id,
                name = name,
                bio = bio,
                karma = karma,
                mainMedia = mainMedia,
                personalAlboms = personalAlboms,
                advertisements = advertisements,
            };

            data.views = views;
            data.phoneNumber = phoneNumber;
            data.email = email;
            data.savedAds = savedAds;

            return data;
        }
    }
}
