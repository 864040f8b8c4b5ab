/*
 * Plain media item pairing a path with a texture. The texture is excluded from JSON, so a
 * deserialized ImageData has a null texture until SetTexture is called.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Data
{
    [Serializable]
    public class ImageData : MediaData, IImage
    {
        [JsonIgnore]
        public Texture2D texture;
        public ImageData() : base()
        {

        }

        public ImageData(string path, Texture2D texture) : base(path)
        {
            this.texture = texture;
        }

        public Texture2D GetTexture()
        {
            return texture;
        }

        public void SetTexture(Texture2D texture)
        {
            this.texture = texture;
        }
    }
 
}
