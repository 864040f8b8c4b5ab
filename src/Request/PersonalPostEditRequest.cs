/*
 * Sends all changes to an existing personal album in one multipart POST: the album id, ids of
 * removed media, edits keyed by media id, and new media as parallel arrays. On success the
 * server's media list goes to onSuccess, and ids and paths from its leading entries are also
 * written into the caller's new-media objects. Each step is logged with Debug.Log, including the
 * raw response body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Request
{
    public class PersonalPostEditRequest : UserRequest<List<MediaData>>, IPost
    {

        private readonly int _albomId;
        private readonly List<int> _deletedMedias;
        private readonly List<MediaData> _editedMedias;
        private readonly List<MediaData> _newMedias;

        public PersonalPostEditRequest(int albomId, 
            List<int> deletedMedias,
            List<MediaData> editedMedias,
            List<MediaData> newMedias,
            string url, 
            Action<List<MediaData>> onSuccess, 
            Action<int, string> onError) : base(url, onSuccess, onError)
        {
            _albomId = albomId;
            _deletedMedias = deletedMedias;
            _editedMedias = editedMedias;
            _newMedias = newMedias; 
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
                content.Add(new StringContent(_albomId.ToString()), "albomId");
                Debug.Log("id:  " + _albomId.ToString());
                foreach (var id in _deletedMedias)
                {
                    Debug.Log("Deleted:  " + id.ToString());
                    content.Add(new StringContent(id.ToString()), "deletedMedias[]");        
                }
                // Edits are sent by key rather than by position, e.g. a media with id 42 and a new
                // title produces the field editedTitles[42]. Cast throws if an element is not a
                // PersonalMediaData, which ends in the catch as -666.
                foreach (var item in _editedMedias.Cast<PersonalMediaData>())
                {
                    Debug.Log("Edited:  " + item.id.ToString());
                    var path = item.path;
                    if (item is IImage image)
                    {
                        // A null texture sends no file part for that media, and an edited video
                        // never sends a file here, so only its text fields go up.
                        if (image.GetTexture() != null)
                        {
                            var imageContent = new ByteArrayContent(image.GetTexture().EncodeToJPG());
                            content.Add(imageContent, $"editedFiles[{item.id}]", $"{Path.GetFileNameWithoutExtension(path)}.jpg");
                        }
                    }

                    // A null title or description is treated as unchanged and its key is left out,
                    // while an empty string is still sent.
                    if (item.title != null)
                    {
                        content.Add(new StringContent(item.title), $"editedTitles[{item.id}]");
                    }

                    if (item.description != null)
                    {
                        content.Add(new StringContent(item.description), $"editedDescriptions[{item.id}]");
                    }                    
                    
                }
                // Video streams are kept open until PostAsync has read them and are closed after
                // the send.
                var streams = new List<FileStream>(_newMedias.Count);
                foreach (var item in _newMedias.Cast<PersonalMediaData>())
                {
                    Debug.Log("New:  " + item.id.ToString());
                    var path = item.path;
                    if (item is IImage)
                    {
                        var imageContent = new ByteArrayContent(((IImage)item).GetTexture().EncodeToJPG());
                        content.Add(imageContent, "newFiles[]", $"{Path.GetFileNameWithoutExtension(path)}.jpg");
                        // Images report rotation 0, and each new media adds one entry to every
                        // new* array so the server can pair them by index.
                        content.Add(new StringContent("0"), "newRotations[]");
                    }
                    else
                    {
                        FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        streams.Add(fileStream);
                        StreamContent streamContent = new StreamContent(fileStream);
                        content.Add(streamContent, "newFiles[]",  Path.GetFileName(path));
                        content.Add(new StringContent(((IVideo)item).GetRotation().ToString()), "newRotations[]");
                    }

                    content.Add(new StringContent(item.title), "newTitles[]");
                    content.Add(new StringContent(item.description), "newDescriptions[]");
                }
                var response = await client.PostAsync(_url, content);
                foreach (var stream in streams)
                {
                    stream.Dispose();
                }
                var result = await response.Content.ReadAsStringAsync();
                Debug.Log("Edit:" + result);
                if (response.IsSuccessStatusCode)
                {
                    var settings = new Newtonsoft.Json.JsonSerializerSettings();
                    settings.Converters.Add(new MediaDataConverter());
                    var medias = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MediaData>>(result, settings);
                    // The i-th new media is paired with the i-th returned entry, so the response
                    // must list at least as many entries as were added, in upload order. A shorter
                    // list throws and is reported as -666 even though the server answered with
                    // success.
                    for (var i = 0; i < _newMedias.Count; i++)
                    {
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
                _onError?.Invoke(-666, $"Exception: {ex.Message}");
            }
        }
    }
}
