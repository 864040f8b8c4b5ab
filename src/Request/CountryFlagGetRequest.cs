/*
 * Downloads an image through a Unity coroutine and hands it over as a Texture2D, or reports the
 * response code and error text.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Request
{
    public class CountryFlagGetRequest : Request<Texture2D>
    {
        public CountryFlagGetRequest(string url, Action<Texture2D> onSuccess, Action<int, string> onError) : base(url,
            onSuccess, onError)
        {
        }

        public void Get(MonoBehaviour monoBehaviour)
        {
            // The coroutine runs on the given MonoBehaviour, so it stops when that component is
            // destroyed, and then neither callback fires.
            monoBehaviour.StartCoroutine(Request());
        }

        private IEnumerator Request()
        {
            using var request = UnityWebRequestTexture.GetTexture(_url);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
                _onSuccess?.Invoke(DownloadHandlerTexture.GetContent(request));

            else
                _onError?.Invoke((int)request.responseCode, request.error);
        }
    }
}
