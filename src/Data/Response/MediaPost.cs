/*
 * Adds the media content to the typed payload; AdvertisementMediaPost fills it with base64 text.
 */
using System;
using UnityEngine;

namespace Data.Response
{
    [Serializable]
    public class MediaPost : Media
    {
        public string bytes;
    }

}
