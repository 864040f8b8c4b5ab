/*
 * Stores a place as a city, region, country and iso field.
 */
using System;

namespace Data
{
    [Serializable]
    public class LocationData
    {
        public string city;
        public string region;
        public string country;
        public string iso;
    }
}
