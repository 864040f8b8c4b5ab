/*
 * Ad media item that carries an in-memory texture alongside the serialized path, title,
 * description and price. Newtonsoft JSON skips the texture.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Data
{
    [Serializable]
    public class AdImageData : AdMediaData, IImage
    {
        /// <summary>
        /// Not written to JSON, so a deserialized instance starts with a null texture that has to
        /// be assigned separately.
        /// </summary>
        [JsonIgnore]
        public Texture2D texture;

        public AdImageData() : base()
        {

        }

        public AdImageData(string path, string title, string description, float price, Texture2D texture) : base(path, title, description, price)
        {
            this.texture = texture;
        }

        public AdImageData(string path, Texture2D texture) : base(path, "", "", -1)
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
