/*
 * Defines the base media item, an id and a path, and a converter that writes and reads any media
 * subclass through a type tag. WriteJson serializes the object with a converter-free serializer
 * and then adds a type property naming its concrete class. ReadJson reads that tag back and
 * deserializes into the matching subclass. Both sides use fresh serializers, so the converters and
 * settings of the caller's serializer do not reach media fields.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Data
{
    [Serializable]
    public class MediaData : IMedia
    {
        public int id;
        public string path;

        /// <summary>
        /// Virtual so that video subclasses can substitute a placeholder clip when path is null.
        /// </summary>
        public virtual string GetPath()
        {
            return path;
        }

        public void SetPath(string path)
        {
            this.path = path;
        }

        public MediaData()
        {
        }

        public MediaData(string path)
        {
            this.path = path;
        }
    }

    public class MediaDataConverter : JsonConverter<MediaData>
    {
        public override void WriteJson(JsonWriter writer, MediaData value, JsonSerializer serializer)
        {
            string type;

            // Exact classes are tested. AdMediaData, PersonalMediaData and ProfileMainMediaData
            // instances fall through to the MediaData tag, so reading them back yields a plain
            // MediaData without title or description.
            if (value is AdImageData)
                type = MediaType.AdImage.ToString();
            else if (value is AdVideoData)
                type = MediaType.AdVideo.ToString();
            else if (value is PersonalImageData)
                type = MediaType.PersonalImage.ToString();
            else if (value is PersonalVideoData)
                type = MediaType.PersonalVideo.ToString();
            else if (value is ProfileMainImageData)
                type = MediaType.ProfileMainImage.ToString();
            else if (value is ProfileMainVideoData)
                type = MediaType.ProfileMainVideo.ToString();
            else if (value is ImageData)
                type = MediaType.Image.ToString();
            else if (value is VideoData)
                type = MediaType.Video.ToString();
            else
                type = MediaType.MediaData.ToString();

            // A serializer without this converter keeps JToken.FromObject from calling WriteJson
            // again. Null fields, such as an unset path, are left out of the output.
            JsonSerializer localSerializer = new JsonSerializer()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            JObject jobject = (JObject)JToken.FromObject(value, localSerializer);

            // For example, an AdVideoData is written with its non-null id, path, title,
            // description, price and rotation, plus type set to AdVideo.
            jobject.Add("type", type);
            jobject.WriteTo(writer);
        }

        public override MediaData ReadJson(JsonReader reader, Type objectType, MediaData existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jobject = JObject.Load(reader);

            JsonSerializer localSerializer = new JsonSerializer();
            // A missing type key is read as MediaData. When the tag does not parse, TryParse
            // leaves the enum's default value in type, and the switch uses that value.
            Enum.TryParse(jobject.GetValue("type")?.Value<string>() ?? nameof(MediaData), out MediaType type);

            MediaData media;
            switch (type)
            {
                case MediaType.AdImage:
                    media = jobject.ToObject<AdImageData>(localSerializer);
                    break;
                case MediaType.AdVideo:
                    media = jobject.ToObject<AdVideoData>(localSerializer);
                    break;
                case MediaType.PersonalImage:
                    media = jobject.ToObject<PersonalImageData>(localSerializer);
                    break;
                case MediaType.PersonalVideo:
                    media = jobject.ToObject<PersonalVideoData>(localSerializer);
                    break;
                case MediaType.ProfileMainImage:
                    media = jobject.ToObject<ProfileMainImageData>(localSerializer);
                    break;
                case MediaType.ProfileMainVideo:
                    media = jobject.ToObject<ProfileMainVideoData>(localSerializer);
                    break;
                case MediaType.Image:
                    media = jobject.ToObject<ImageData>(localSerializer);
                    break;
                case MediaType.Video:
                    media = jobject.ToObject<VideoData>(localSerializer);
                    break;
                default:
                    media = jobject.ToObject<MediaData>(localSerializer);
                    break;
            }

            return media;
        }
    }
}
