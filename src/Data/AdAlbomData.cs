/*
 * Extends album data with a link, a duration and an ad flag, and reads it from JSON. The converter
 * loads the object first, then picks the concrete type by its keys. It deserializes with its own
 * serializer that skips nulls and unknown members and uses MediaDataConverter for nested media.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Data
{

    [System.Serializable]
    public class AdAlbomData : AlbomData
    {
        public string link;
        public int duration;
        public bool isAd;
        public AdAlbomData() : base()
        {

        }

        public AdAlbomData(int capacity) : base(capacity)
        {

        }

    }

    public class AdAlbomDataConverter : JsonConverter<AdAlbomData>
    {
        public override AdAlbomData ReadJson(JsonReader reader, Type objectType, AdAlbomData existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            
            JObject jsonObject = JObject.Load(reader);
            // A separate serializer is used because this converter is not added to it, so ToObject
            // cannot call back into this ReadJson even if the caller's serializer has it
            // registered.
            JsonSerializer jsonSerializer = new JsonSerializer();
            jsonSerializer.NullValueHandling = NullValueHandling.Ignore;
            jsonSerializer.MissingMemberHandling = MissingMemberHandling.Ignore;

            jsonSerializer.Converters.Add(new MediaDataConverter());

            AdAlbomData albomData;

            // A "views" key marks the richer MyAdAlbomData shape; any other object becomes a plain
            // AdAlbomData.
            if (jsonObject.ContainsKey("views"))
                albomData = jsonObject.ToObject<MyAdAlbomData>(jsonSerializer);
            else
                albomData = jsonObject.ToObject<AdAlbomData>(jsonSerializer);

            return albomData;
        }

        public override void WriteJson(JsonWriter writer, AdAlbomData value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
