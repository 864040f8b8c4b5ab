/*
 * Turns one ad media item into a post that carries its title, description and price, with the
 * media content as base64 text.
 */
using System;
using System.IO;
using UnityEngine;

namespace Data.Response
{
    [Serializable]
    public class AdvertisementMediaPost : MediaPost
    {
        public string title;
        public string description;
        public double price;

        public AdvertisementMediaPost(AdMediaData mediadata)
        {
            // Anything that is not an IImage is tagged AdVideo, and its file is read from
            // mediadata.path rather than GetPath, so no placeholder clip applies.
            type = mediadata is IImage ? MediaType.AdImage : MediaType.AdVideo;
            title = mediadata.title;
            description = mediadata.description;
            price = mediadata.price;

            if (type == MediaType.AdImage)
            {
                byte[] bytesArray = (mediadata as IImage).GetTexture().EncodeToPNG();
                bytes = Convert.ToBase64String(bytesArray); // converting to string base64
            }
            else // video
            {
                bytes = Convert.ToBase64String(System.IO.File.ReadAllBytes(mediadata.path));
            }
        }
    }
}
