/*
 * Base for a profile's main media; it adds only the IProfileMainMedia interface to MediaData.
 */
using System;

namespace Data
{
    [Serializable]
    public class ProfileMainMediaData : MediaData, IProfileMainMedia
    {
        public ProfileMainMediaData() : base()
        {

        }

        public ProfileMainMediaData(string path) : base(path)
        {
        }
    }

}
