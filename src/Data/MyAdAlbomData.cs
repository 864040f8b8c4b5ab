using System;
using Newtonsoft.Json;

namespace Data
{
    /// <summary>
    /// Ad album as its owner sees it, with view count, status and expiry.
    /// </summary>
    [Serializable]
    public class MyAdAlbomData : AdAlbomData
    {
        public int views;
        public AdStatus status;
        public DateTime expendDate;

        /// <summary>
        /// The stored value is converted to local time each time it is read.
        /// </summary>
        public DateTime ExpendDate => expendDate.ToLocalTime();

        public MyAdAlbomData()
        {

        }

        public MyAdAlbomData(int capacity) : base(capacity)
        {
        }
    }
}
