/*
 * Asks the server whether a login name is available by posting it as the email_or_phone form field
 * and reading a boolean from the plain-text reply.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Request
{
    public class LoginAvailabilityCheckingGetRequest : Request<bool>
    {

        protected string _username;

        public LoginAvailabilityCheckingGetRequest(string username, string url, Action<bool> onSuccess, Action<int, string>
            onError) : base(url, onSuccess,
            onError)
        {
            _username = username;
        }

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
            });
            var response = await client.PostAsync(_url, formContent);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    // Convert.ToBoolean accepts only true or false text, ignoring case and
                    // surrounding whitespace; a reply such as 1 or a JSON object throws
                    // FormatException and is reported as -666.
                    _onSuccess?.Invoke(Convert.ToBoolean(result));
                }
                catch (Exception ex)
                {
                    _onError?.Invoke(-666, ex.Message);
                }
                
            }
            else
            {
                // A non-success status passes the raw body as the message.
                _onError?.Invoke((int)response.StatusCode, result);
            }
        }
    }
}
