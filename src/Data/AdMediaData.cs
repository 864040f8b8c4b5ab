/*
 * Adds an ad's title, description and price to a media item's id and path, with plain getters and
 * setters that serve the IAdMedia interface. Price is a double that starts at -1, both from the
 * parameterless constructor and from JSON that lacks a price key, because Newtonsoft builds the
 * object through that constructor first.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Data
{
    [Serializable]
    public class AdMediaData : MediaData, IAdMedia
    {
        public string title;
        public string description;
        /// <summary>
        /// Subclass constructors that take a float price widen it into this double.
        /// </summary>
        public double price = -1;

        public AdMediaData() : base()
        {
        }

        public AdMediaData(string path, string title, string description, double price) : base(path)
        {
            this.title = title;
            this.description = description;
            this.price = price;
        }

        public string GetDescription()
        {
            return description;
        }

        public string GetTitle()
        {
            return title;
        }

        public double GetPrice()
        {
            return price;
        }

        public void SetDescription(string description)
        {
            this.description = description;
        }

        public void SetTitle(string title)
        {
            this.title = title;
        }

        public void SetPrice(double price)
        {
            this.price = price;
        }
    }

}
