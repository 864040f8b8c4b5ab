/*
 * Sends an advertisement's changes as one multipart POST. When the server accepts them, it copies
 * the returned ids and paths into the new media, then hands the parsed list to the success
 * callback. Request builds the form, sends it, closes the video files it opened, and reads the
 * reply with MediaDataConverter so each item comes back as its own media class. A rejected request
 * reaches the error callback with its status and body; a caught exception reaches it with -666.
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
    /// <summary>
    /// Edits an advertisement in one request, as PersonalPostEditRequest does an album: its link,
    /// deleted media ids, per-id changes to existing media, and new media in index-aligned arrays.
    /// </summary>
    public class AdvertisementEditRequest : UserRequest<List<MediaData>>, IPost
    {
        private readonly int _adId;
        private readonly string _link;
        private readonly List<int> _deletedMedias;
        private readonly List<MediaData> _editedMedias;
        private readonly List<MediaData> _newMedias;

        /// <summary>
        /// The lists are kept as given, not copied, so the caller's new media objects receive the
        /// server's ids and paths on success.
        /// </summary>
        public AdvertisementEditRequest(int adId, string link, List<int> deletedMedias, List<MediaData> editedMedias, List<MediaData> newMedias,
            string url, Action<List<MediaData>> onSuccess, Action<int, string> onError) : base(url, onSuccess, onError)
        {
            _adId = adId;
            _link = link;
            _deletedMedias = deletedMedias;
            _editedMedias = editedMedias;
            _newMedias = newMedias;
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it and learns the outcome only
        /// through the callbacks.
        /// </summary>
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
                content.Add(new StringContent(_adId.ToString()), "adId");
                content.Add(new StringContent(_link ?? ""), "link");
                // Each deleted id goes as its own part under the same array key.
                foreach (var id in _deletedMedias)
                    content.Add(new StringContent(id.ToString()), "deletedMedias[]");
                // Edited media carry all their texts and price, and a texture only when the image changed.
                foreach (var item in _editedMedias.Cast<AdMediaData>())
                {
                    // Keys carry the media id, so the server matches each file, title, description
                    // and price to one existing media; an image without a texture sends no file.
                    if (item is IImage image && image.GetTexture() != null)
                        content.Add(new ByteArrayContent(image.GetTexture().EncodeToJPG()), $"editedFiles[{item.id}]", $"{Path.GetFileNameWithoutExtension(item.path)}.jpg");
                    content.Add(new StringContent(item.title ?? ""), $"editedTitles[{item.id}]");
                    content.Add(new StringContent(item.description ?? ""), $"editedDescriptions[{item.id}]");
                    content.Add(new StringContent(item.price.ToString()), $"editedPrices[{item.id}]");
                }
                // Video files are streamed from disk rather than read into memory; their streams
                // are kept here so they can be closed once the POST has finished.
                var streams = new List<FileStream>(_newMedias.Count);
                foreach (var item in _newMedias.Cast<AdMediaData>())
                {
                    // New media go in index-aligned arrays: each one adds exactly one file,
                    // rotation, price, title and description, so the nth entries of every array
                    // describe the same media.
                    if (item is IImage image)
                    {
                        content.Add(new ByteArrayContent(image.GetTexture().EncodeToJPG()), "newFiles[]", $"{Path.GetFileNameWithoutExtension(item.path)}.jpg");
                        // Images are sent re-encoded as JPEG with rotation 0; videos keep their
                        // own file name and send their own rotation.
                        content.Add(new StringContent("0"), "newRotations[]");
                    }
                    else
                    {
                        var fileStream = new FileStream(item.path, FileMode.Open, FileAccess.Read);
                        streams.Add(fileStream);
                        content.Add(new StreamContent(fileStream), "newFiles[]", Path.GetFileName(item.path));
                        content.Add(new StringContent(((IVideo)item).GetRotation().ToString()), "newRotations[]");
                    }
                    content.Add(new StringContent(item.price.ToString()), "newPrices[]");
                    content.Add(new StringContent(item.title), "newTitles[]");
                    content.Add(new StringContent(item.description), "newDescriptions[]");
                }
                var response = await client.PostAsync(_url, content);
                foreach (var stream in streams)
                    stream.Dispose();
                var result = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    var settings = new Newtonsoft.Json.JsonSerializerSettings();
                    settings.Converters.Add(new MediaDataConverter());
                    var medias = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MediaData>>(result, settings);
                    // The reply lists the new media first, in upload order.
                    for (var i = 0; i < _newMedias.Count; i++)
                    {
                        // With two new media, medias[0] and medias[1] supply their ids and paths;
                        // a shorter reply throws and ends in the -666 error.
                        _newMedias[i].id = medias[i].id;
                        _newMedias[i].path = medias[i].path;
                    }
                    _onSuccess?.Invoke(medias);
                }
                else
                {
                    _onError?.Invoke((int)response.StatusCode, result);
                }
            }
            catch (Exception ex)
            {
                // -666 marks an exception rather than an HTTP status, such as a network failure, a
                // file that cannot be opened or an item that is not AdMediaData.
                _onError?.Invoke(-666, $"Exception: {ex.Message}");
            }
        }
    }
}
