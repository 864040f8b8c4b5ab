using Newtonsoft.Json;

namespace Data
{
    public static class MediaDataExtensions
    {
        /// <summary>
        /// A copy of the same media class through a JSON round trip; textures are not carried and
        /// load again from the path.
        /// </summary>
        public static MediaData DeepCopy(this MediaData mediaData)
        {
            var converter = new MediaDataConverter();
            return JsonConvert.DeserializeObject<MediaData>(JsonConvert.SerializeObject(mediaData, converter), converter);
        }
    }
}
