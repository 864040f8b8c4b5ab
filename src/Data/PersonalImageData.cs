/*
 * Personal media item that pairs a path, title and description with a texture kept only in memory.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Data
{
    [Serializable]
    public class PersonalImageData : PersonalMediaData, IImage
    {
        /// <summary>
        /// Excluded from JSON, so after deserialization the texture is null until SetTexture
        /// assigns one.
        /// </summary>
        [JsonIgnore]
        public Texture2D texture;
        public PersonalImageData() : base()
        {

        }

        public PersonalImageData(string path, string title, string description, Texture2D texture) : base(path , title, description)
        {
            this.texture = texture;
        }

        /// <summary>
        /// Title and description start as empty strings rather than null.
        /// </summary>
        public PersonalImageData(string path, Texture2D texture) : base(path, "", "")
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
