/*
 * Marks an album as personal; it adds nothing to AlbomData beyond its type.
 */
using System;

namespace Data
{
    [Serializable]
    public class PersonalAlbomData : AlbomData
    {
        public PersonalAlbomData()
        {
        }

        public PersonalAlbomData(int capacity) : base(capacity)
        {
        }
    }
}
