/*
 * Uploads a single media file as a multipart POST with a file part and a rotation field, and
 * deserializes the reply into the caller-chosen type T. Images are sent as JPEG bytes encoded from
 * their texture, and videos are streamed from disk with their own rotation. Any exception,
 * including a media that is neither IImage nor IVideo, is reported as -666.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Request
{
    public class MediaPostRequest<T> : UserRequest<T>, IPost
    {

        private readonly MediaData _mediaData;

        public MediaPostRequest(MediaData mediaData, string url, Action<T> onSuccess, Action<int, string> onError) : base(url, onSuccess, onError)
        {
            _mediaData = mediaData;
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
                FileStream fileStream = null;
                var path = _mediaData.path;
                if (_mediaData is IImage)
                {
                    var imageContent = new ByteArrayContent(((IImage)_mediaData).GetTexture().EncodeToJPG());
                    // The part keeps the source file name and extension, while the album uploads
                    // rename image parts to .jpg.
                    content.Add(imageContent, "file",  Path.GetFileName(path));
                    content.Add(new StringContent("0"), "rotation");
                }
                else
                {
                    fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    StreamContent streamContent = new StreamContent(fileStream);
                    content.Add(streamContent, "file",  Path.GetFileName(path));
                    content.Add(new StringContent(((IVideo)_mediaData).GetRotation().ToString()), "rotation");
                }
                var response = await client.PostAsync(_url, content);
                // The stream is null for images; for videos it must stay open until PostAsync has
                // read it.
                fileStream?.Dispose();
                var result = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    // No MediaDataConverter is registered here, so T is deserialized with default
                    // settings.
                    var data = JsonConvert.DeserializeObject<T>(result);
                    _onSuccess?.Invoke(data);
                }
                else
                {
                    _onError?.Invoke((int)response.StatusCode, result);
                }
            }
            catch (Exception ex)
            {
                _onError?.Invoke(-666, $"Exception: {ex.Message}");
            }
        }
    }
}
