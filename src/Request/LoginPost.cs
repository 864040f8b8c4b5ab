/*
 * Signs in by posting the username and password as form fields and deserializing the reply into a
 * Login. Failures reach onError in three ways: 0 when no response arrives, the HTTP status with
 * the body for a non-success reply, and -666 when the body cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Data.Response;
using Newtonsoft.Json;

namespace Request
{
    public class LoginPost : Request<Login>
    {

        protected string _username;
        protected string _password;

        public LoginPost(string username, string password, string url, Action<Login> onSuccess, Action<int, string>
            onError) : base(url, onSuccess,
            onError)
        {
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Despite the name this sends a POST.
        /// </summary>
        public async void Get()
        {
            await Request();
        }

        private async Task Request()
        {
            using var client = new HttpClient();
            var formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("email_or_phone", _username),
                new KeyValuePair<string, string>("password", _password),
            });
            // Declared outside the try so the response and body remain usable after the network
            // step, which returns early on failure.
            HttpResponseMessage response;
            string result;
            try
            {
                response = await client.PostAsync(_url, formContent);
                result = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                // No answer (no network, DNS failure): code 0, which the callers read as a
                // network error.
                _onError?.Invoke(0, ex.Message);
                return;
            }
            if (response.IsSuccessStatusCode)
            {
                Login login = null;
                try
                {
                    // A body holding the JSON literal null yields a null Login, which is passed to
                    // onSuccess unchanged.
                    login = JsonConvert.DeserializeObject<Login>(result);
                }
                catch (Exception ex)
                {
                    _onError?.Invoke(-666, ex.Message);
                    return;
                }

                // The success callback runs outside any try, so an exception it throws is not
                // turned into an error callback.
                _onSuccess?.Invoke(login);
            }
            else
            {
                _onError?.Invoke((int)response.StatusCode, result);
            }
        }
    }
}
