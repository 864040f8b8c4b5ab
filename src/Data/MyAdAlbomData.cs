/*
 * Extends an ad album with a view count, a status and a date, and makes an editable deep copy of
 * its media. ExpendDate returns the stored date converted to local time; that conversion treats a
 * value whose Kind is Unspecified as UTC.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Data
{
    [Serializable]
    public class MyAdAlbomData : AdAlbomData
    {
        public int views;
        public AdStatus status;
        public DateTime expendDate;

        public DateTime ExpendDate => expendDate.ToLocalTime();

        public MyAdAlbomData()
        {

        }

        public MyAdAlbomData(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// A copy to edit, as MyPersonalAlbomData.Clone makes one: images get their own pixel copy
        /// of the texture, videos keep their rotation.
        /// </summary>
        public MyAdAlbomData Clone()
        {
            var clone = new MyAdAlbomData { id = id, link = link, duration = duration, isAd = isAd, views = views, status = status, expendDate = expendDate };
            // Cast throws InvalidCastException if any entry is not AdMediaData, and every
            // non-image entry is treated as an IVideo.
            foreach (var media in medias.Cast<AdMediaData>())
            {
                AdMediaData copy;
                if (media is IImage image)
                {
                    // A new texture of equal size receives the pixels and Apply uploads them, so
                    // edits to the clone's image leave the source texture untouched.
                    var texture = new UnityEngine.Texture2D(image.GetTexture().width, image.GetTexture().height);
                    texture.SetPixels32(image.GetTexture().GetPixels32(), 0);
                    texture.Apply();
                    copy = new AdImageData(media.path, texture);
                }
                else
                    copy = new AdVideoData(media.path, (media as IVideo).GetRotation());
                copy.id = media.id;
                copy.title = media.title;
                copy.description = media.description;
                copy.price = media.price;
                clone.medias.Add(copy);
            }
            return clone;
        }
    }
}
