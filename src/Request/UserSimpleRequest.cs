/*
 * Sends a GET, POST or DELETE to _url and reports the outcome only through the callbacks. Each
 * verb method passes its send step to Request, which builds a client with or without the token,
 * reads the body as text and branches on the status code. Callers cannot await the async void
 * verbs.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Request
{
    /// <summary>
    /// A user request with an optional body: a string T gets the raw body, any other T the body
    /// deserialized with the settings given. A public request goes without the token.
    /// </summary>
    public class UserSimpleRequest<T> : UserRequest<T>, IGet, IPost
    {
        private readonly HttpContent _content;
        private readonly JsonSerializerSettings _settings;
        private readonly bool _isPublic;

        public UserSimpleRequest(string url, Action<T> onSuccess, Action<int, string> onError, HttpContent content = null,
            JsonSerializerSettings settings = null, bool isPublic = false) : base(url, onSuccess, onError)
        {
            _content = content;
            _settings = settings;
            _isPublic = isPublic;
        }

        public async void Get()
        {
            await Request(client => client.GetAsync(_url));
        }

        public async void Post()
        {
            await Request(client => client.PostAsync(_url, _content));
        }

        public async void Delete()
        {
            await Request(client => client.DeleteAsync(_url));
        }

        private async Task Request(Func<HttpClient, Task<HttpResponseMessage>> send)
        {
            try
            {
                // The using disposes the client when Request returns, as CreateUserClient leaves
                // disposal to its caller.
                using var client = CreateUserClient(!_isPublic);
                var response = await send(client);
                var result = await response.Content.ReadAsStringAsync();
                // The body is read before the status is checked, so on a failure such as 422 the
                // server's text still reaches the error callback.
                if (!response.IsSuccessStatusCode)
                {
                    _onError?.Invoke((int)response.StatusCode, result);
                    return;
                }
                var data = typeof(T) == typeof(string) ? (T)(object)result : JsonConvert.DeserializeObject<T>(result, _settings);
                _onSuccess?.Invoke(data);
            }
            catch (Exception ex)
            {
                // Any exception in the try is reported as code -666 with the exception's message,
                // whether it comes from the send, the read, a body that does not deserialize into
                // T or the success callback itself.
                _onError?.Invoke(-666, $"Exception: {ex.Message}");
            }
        }
    }
}
