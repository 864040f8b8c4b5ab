/*
 * Adds a title and a description, with getters and setters, to a media item's id and path, serving
 * the IPersonalMedia interface. Unlike ad media, it carries no price.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class PersonalMediaData : MediaData, IPersonalMedia
    {
        public string title;
        public string description;

        /// <summary>
        /// Leaves title and description null, which is also what JSON without those keys produces.
        /// </summary>
        public PersonalMediaData() : base()
        {

        }

        public PersonalMediaData(string path, string title, string description) : base(path)
        {
            this.title = title;
            this.description = description;
        }

        public string GetDescription()
        {
            return description;
        }

        public string GetTitle()
        {
            return title;
        }

        public void SetDescription(string description)
        {
            this.description = description;
        }

        public void SetTitle(string title)
        {
            this.title = title;
        }
    }

}
