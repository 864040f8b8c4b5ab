/*
 * Parses a location reply with Unity's JsonUtility and maps it into Data.LocationData.
 */
using System;
using UnityEngine;

namespace Data.Response
{
    [Serializable]
    public class LocationData
    {
        public string city;
        public string region;
        public string country;

        public static Data.LocationData CreateFromJSON(string jsonString)
        {

            var data = JsonUtility.FromJson<LocationData>(jsonString);

            // The parsed country goes into iso, and the result's country field stays null.
            return new Data.LocationData() { city = data.city, region = data.region, iso = data.country } ;
        }

    }
}
