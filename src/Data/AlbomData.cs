/*
 * Holds an album as an id and an ordered list of media, with read shortcuts, plus a JSON converter
 * that picks the album subclass from the keys present. An object with a link key becomes
 * AdAlbomData, or MyAdAlbomData when it also has a views key; anything else stays a plain
 * AlbomData. Media entries go through MediaDataConverter, so each keeps its concrete type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AlbomData : IResetable
    {
        public int id;

        public List<MediaData> medias;

        public AlbomData()
        {
            medias = new List<MediaData>();
        }

        public AlbomData(int capacity)
        {
            medias = new List<MediaData>(capacity);
        }

        /// <summary>
        /// Both ends throw ArgumentOutOfRangeException on an empty album; check Count first.
        /// </summary>
        [JsonIgnore] public MediaData LastMediaData => medias[^1];
        [JsonIgnore] public MediaData FirstMediaData => medias[0];
        [JsonIgnore] public int Count => medias.Count;
        [JsonIgnore] public List<MediaData> Medias => medias;
        /// <summary>
        /// True only for two or more entries; a single-item album is not multimedia.
        /// </summary>
        [JsonIgnore] public bool IsMultimedia => (medias.Count > 1);
        [JsonIgnore] public bool HasVideo => medias.OfType<IVideo>().Any();

        public void Add(MediaData media)
        {
            medias.Add(media);
        }

        public void Remove(MediaData media)
        {
            medias.Remove(media);
        }
        
        public void Reset()
        {
            medias.Clear();
        }

        public MediaData GetMediaData(int index)
        {
            return medias[index];
        }
    }

    public class AlbomDataConverter : JsonConverter<AlbomData>
    {
        public override AlbomData ReadJson(JsonReader reader, Type objectType, AlbomData existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            AlbomData albom;

            JObject jobject = JObject.Load(reader);

            // A fresh serializer is used so this converter is not called again on the same object,
            // which would recurse without end; MediaDataConverter reads the typed media.
            JsonSerializer localSerializer = new JsonSerializer();
            localSerializer.Converters.Add(new MediaDataConverter());
            // For example, an object with link and views keys becomes MyAdAlbomData, while views
            // without link still yields a plain AlbomData.
            if (jobject.ContainsKey("link"))
            {
                if (jobject.ContainsKey("views"))
                {
                    albom = jobject.ToObject<MyAdAlbomData>(localSerializer);
                }
                else
                {
                    albom = jobject.ToObject<AdAlbomData>(localSerializer);
                }
            }
            else
            {
                albom = jobject.ToObject<AlbomData>(localSerializer);
            }

            return albom;
        }

        public override void WriteJson(JsonWriter writer, AlbomData value, JsonSerializer serializer)
        {
            // Writing an album through this converter always throws, so it can be registered only
            // where albums are read.
            throw new NotSupportedException();
        }
    }
}
