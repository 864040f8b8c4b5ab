/*
 * Creates a personal album by uploading all of its media in one multipart POST. It then copies the
 * server-assigned album id, view count and per-media ids and paths back into the caller's
 * MyPersonalAlbomData. Each media adds one entry to files[], rotations[], titles[] and
 * descriptions[], so the server can pair them by index. The updated instance itself is what
 * onSuccess receives.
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
    public class PersonalPostRequest : UserRequest<MyPersonalAlbomData>, IPost
    {

        private readonly MyPersonalAlbomData _myPersonalAlbomData;

        public PersonalPostRequest(
            string url, 
            Action<MyPersonalAlbomData> onSuccess, 
            Action<int, string> onError,
            MyPersonalAlbomData myPersonalAlbomData) : base(url, onSuccess, onError)
        {
            _myPersonalAlbomData = myPersonalAlbomData;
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
                // Video streams are collected here because StreamContent reads them during
                // PostAsync; they are closed only after the send.
                var streams = new List<FileStream>(_myPersonalAlbomData.Count);
                // Cast throws for any media that is not a PersonalMediaData, and the IVideo cast
                // throws for one that is neither image nor video; both become -666.
                foreach (var item in _myPersonalAlbomData.Medias.Cast<PersonalMediaData>())
                {
                    var path = item.path;
                    if (item is IImage)
                    {
                        var imageContent = new ByteArrayContent(((IImage)item).GetTexture().EncodeToJPG());
                        // The bytes are a fresh JPEG from the texture, so the file name takes a
                        // .jpg extension, e.g. photo.png is sent as photo.jpg, with rotation 0.
                        content.Add(imageContent, "files[]", $"{Path.GetFileNameWithoutExtension(path)}.jpg");
                        content.Add(new StringContent("0"), "rotations[]");
                    }
                    else
                    {
                        var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        streams.Add(fileStream);
                        var streamContent = new StreamContent(fileStream);
                        content.Add(streamContent, "files[]",  Path.GetFileName(path));
                        content.Add(new StringContent(((IVideo)item).GetRotation().ToString()), "rotations[]");
                    }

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
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<MyPersonalAlbomData>(result, settings);
                    _myPersonalAlbomData.id = data.id;
                    _myPersonalAlbomData.views = data.views;
                    // Returned media are paired with local ones by position. Only id and path are
                    // overwritten, and other local fields stay as they were.
                    for (var i = 0; i < data.Count; i++)
                    {
                        _myPersonalAlbomData.medias[i].id = data.medias[i].id;
                        _myPersonalAlbomData.medias[i].path = data.medias[i].path;
                    }
                    _onSuccess?.Invoke(_myPersonalAlbomData);
                }
                else
                {
                    _onError?.Invoke((int)response.StatusCode, result);
                }
            }
            catch (Exception ex)
            {
                // Also covers file, encoding and network errors.
                _onError?.Invoke(-666, $"Exception: {ex.Message}");
            }
        }
    }
}
