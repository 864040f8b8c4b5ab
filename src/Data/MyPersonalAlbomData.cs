/*
 * Adds a view count to a personal album and builds a copy whose media are new objects. Images
 * receive a fresh texture holding the same pixels and videos keep their rotation; id, path, title
 * and description are copied for every entry.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class MyPersonalAlbomData : PersonalAlbomData
    {
        public int views;

        public MyPersonalAlbomData()
        {

        }

        public MyPersonalAlbomData(int capacity) : base(capacity)
        {
        }

        public MyPersonalAlbomData Clone()
        {
            // Only id and views are copied at album level; the medias list is rebuilt below.
            var clone = new MyPersonalAlbomData { id = id, views = views };

            foreach (var media in medias.Cast<PersonalMediaData>())
            {
                PersonalMediaData copy = null;

                if (media is IImage)
                {
                    var image = new PersonalImageData();

                    var texture = (media as IImage).GetTexture();

                    if (texture == null) Debug.Log("null");

                    // Copying the pixels into a new texture keeps the source image unchanged when
                    // the copy is edited, and Apply pushes the pixels to the GPU.
                    Texture2D tex = new Texture2D(texture.width, texture.height);

                    tex.SetPixels32(texture.GetPixels32(), 0);
                    tex.Apply();

                    image.SetTexture(tex);
                    copy = image;
                }
                else
                {
                    var video = new PersonalVideoData();
                    video.SetRotation((media as IVideo).GetRotation());
                    copy = video;
                }
                copy.id = media.id;
                copy.path = media.path;
                copy.title = media.title;
                copy.description = media.description;

                clone.medias.Add(copy);
            }

            return clone;
        }
    }
}
