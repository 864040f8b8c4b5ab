/*
 * Uploads a new ad album as one multipart POST built from the caller's MyAdAlbomData, then writes
 * the server-assigned values back into that same object. Post starts the async Request, and the
 * outcome arrives only through the success or error callbacks. Each media adds one entry to every
 * parallel array field, so the server can pair file, rotation, price, title and description by
 * index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Data;
using UnityEngine;

namespace Request
{
    public class AdvertisementPostReques : UserRequest<MyAdAlbomData>, IPost
    {

        /// <summary>
        /// Owned by the caller; on success it is updated in place and the same instance goes to
        /// onSuccess.
        /// </summary>
        private readonly MyAdAlbomData _myAdAlbomData;

        public AdvertisementPostReques(string url, 
            Action<MyAdAlbomData> onSuccess, 
            Action<int, string> onError,
            MyAdAlbomData adAlbomData) : base(url, onSuccess, onError)
        {
            _myAdAlbomData = adAlbomData;
        }

        public async void Post()
        {
            await Request();
        }

        private async Task Request()
        {
            try
            {
                using var client = CreateUserClient();
                using var content = new MultipartFormDataContent();
                content.Add(new StringContent(_myAdAlbomData.link), "link");
                content.Add(new StringContent(_myAdAlbomData.duration.ToString()), "duration");
                // Video streams must stay open until PostAsync has read them, so they are
                // collected here and closed only after the send.
                var streams = new List<FileStream>(_myAdAlbomData.Count);
                // Cast throws for any media that is not an AdMediaData, and the IVideo cast throws
                // for one that is neither image nor video; both end up in the catch as -666.
                foreach (var item in _myAdAlbomData.Medias.Cast<AdMediaData>())
                {
                    var path = item.path;
                    if (item is IImage)
                    {
                        // The bytes are a fresh JPEG from the texture, so the part name takes a
                        // .jpg extension, e.g. photo.png is sent as photo.jpg, with rotation 0.
                        var imageContent = new ByteArrayContent(((IImage)item).GetTexture().EncodeToJPG());
                        content.Add(imageContent, "files[]", $"{Path.GetFileNameWithoutExtension(path)}.jpg");
                        content.Add(new StringContent("0"), "rotations[]");
                    }
                    else
                    {
                        FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        streams.Add(fileStream);
                        StreamContent streamContent = new StreamContent(fileStream);
                        content.Add(streamContent, "files[]",  Path.GetFileName(path));
                        content.Add(new StringContent(((IVideo)item).GetRotation().ToString()), "rotations[]");
                    }

                    content.Add(new StringContent(item.price.ToString()), "prices[]");
                    content.Add(new StringContent(item.title), "titles[]");
                    content.Add(new StringContent(item.description), "descriptions[]");
                }
                var response = await client.PostAsync(_url, content);
                foreach (var stream in streams)
                {
                    stream.Dispose();
                }
                var result = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    var settings = new Newtonsoft.Json.JsonSerializerSettings();
                    settings.Converters.Add(new MediaDataConverter());
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<MyAdAlbomData>(result, settings);
                    // Returned media are paired with local ones by position, so the i-th returned
                    // entry must match the i-th uploaded one.
                    _myAdAlbomData.id = data.id;
                    _myAdAlbomData.views = data.views;
                    _myAdAlbomData.duration = data.duration;
                    _myAdAlbomData.expendDate = data.expendDate;
                    _myAdAlbomData.status = data.status;
                    for (var i = 0; i < data.Count; i++)
                    {
                        _myAdAlbomData.medias[i].id = data.medias[i].id;
                        _myAdAlbomData.medias[i].path = data.medias[i].path;
                    }
                    _onSuccess?.Invoke(_myAdAlbomData);
                }
                else
                {
                    _onError?.Invoke((int)response.StatusCode, result);
                }
            }
            catch (Exception ex)
            {
                // -666 marks a locally caught failure such as file, encoding, network or parse
                // errors, not an HTTP status.
                _onError?.Invoke(-666, $"Exception: {ex.Message}");
            }
        }
    }
}
