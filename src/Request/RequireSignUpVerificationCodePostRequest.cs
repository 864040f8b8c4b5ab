/*
 * Asks the server to send a sign-up verification code by posting the username and password as form
 * fields, and parses the reply into an AuthVerification. It reports errors the same way as the
 * login request: 0 when no response arrives, the HTTP status with the body for an unsuccessful
 * reply, and -666 when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Data.Response;
using Newtonsoft.Json;

namespace Request
{
    public class RequireSignUpVerificationCodePostRequest : Request<AuthVerification>
    {

        protected string _username;
        protected string _password;

        public RequireSignUpVerificationCodePostRequest(string username, string password, string url, Action<AuthVerification> onSuccess,
            Action<int, string> onError) : base(url, onSuccess, onError)
        {
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Named Get but issues a POST.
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
            // Declared before the try so both stay in scope once the network step has succeeded.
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
                AuthVerification verification = null;
                try
                {
                    // The JSON literal null yields a null AuthVerification, which still goes to
                    // onSuccess.
                    verification = JsonConvert.DeserializeObject<AuthVerification>(result);
                }
                catch (Exception ex)
                {
                    _onError?.Invoke(-666, ex.Message);
                    return;
                }

                // This call is outside any try, so an exception from the success callback
                // propagates out of the async void Get instead of reaching onError.
                _onSuccess?.Invoke(verification);
            }
            else
            {
                _onError?.Invoke((int)response.StatusCode, result);
            }
        }
    }
}
