using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Data.Response;
using Newtonsoft.Json;

namespace Request
{
    /// <summary>
    /// Checks the code the user received against the verification token of its request (sign-up
    /// or password recovery); the reply's Data.Token is a session token. onError gets 0 when the
    /// server cannot be reached, -666 when the reply does not parse.
    /// </summary>
    public class VerificationCodePostRequest : Request<AuthVerification>, IPost
    {
        protected string _verificationToken;
        protected string _code;

        public VerificationCodePostRequest(string verificationToken, string code, string url, Action<AuthVerification> onSuccess,
            Action<int, string> onError) : base(url, onSuccess, onError)
        {
            _verificationToken = verificationToken;
            _code = code;
        }

        public async void Post()
        {
            await Request();
        }

        private async Task Request()
        {
            HttpResponseMessage response;
            string result;
            try
            {
                using var client = new HttpClient();
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("token", _verificationToken),
                    new KeyValuePair<string, string>("code", _code),
                });
                response = await client.PostAsync(_url, formContent);
                result = await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException ex)
            {
                _onError?.Invoke(0, ex.Message);
                return;
            }

            if (!response.IsSuccessStatusCode)
            {
                _onError?.Invoke((int)response.StatusCode, result);
                return;
            }

            AuthVerification verification;
            try
            {
                verification = JsonConvert.DeserializeObject<AuthVerification>(result);
            }
            catch (Exception ex)
            {
                _onError?.Invoke(-666, ex.Message);
                return;
            }

            if (verification?.Success != true || string.IsNullOrEmpty(verification.Data?.Token))
            {
                _onError?.Invoke(-666, result);
                return;
            }

            _onSuccess?.Invoke(verification);
        }
    }
}
