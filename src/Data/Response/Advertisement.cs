/*
 * Builds an upload payload from an ad album, carrying its link and duration and one encoded post
 * per media item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Data.Response
{
    [Serializable]
    public class Advertisement
    {
        public string link;
        public int duration;
        public List<AdvertisementMediaPost> medias;

        public Advertisement()
        {
            medias = new List<AdvertisementMediaPost>();
        }

        public Advertisement(int mediasCount)
        {
            medias = new List<AdvertisementMediaPost>(mediasCount);
        }

        /// <summary>
        /// The list is preallocated to the album's size before it is filled.
        /// </summary>
        public Advertisement(AdAlbomData albomData) : this(albomData.Count)
        {
            link = albomData.link;
            duration = albomData.duration;

            foreach (var mediaData in albomData.Medias)
            {
                // Each entry is expected to be AdMediaData; any other type becomes null here.
                AdvertisementMediaPost mediaPost = new AdvertisementMediaPost(mediaData as AdMediaData);
                medias.Add(mediaPost);
            }
        }
    }
}
