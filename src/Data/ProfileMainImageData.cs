/*
 * Profile main media shown as an image. It holds a texture that is left out of JSON and so is null
 * after deserialization until SetTexture is called.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Data
{
    [Serializable]
    public class ProfileMainImageData : ProfileMainMediaData, IImage
    {
        [JsonIgnore]
        public Texture2D texture;
        public ProfileMainImageData() : base()
        {

        }

        public ProfileMainImageData(string path, Texture2D texture) : base(path)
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
