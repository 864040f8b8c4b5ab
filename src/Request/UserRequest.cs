using System;
using System.Net.Http;

namespace Request
{
    /// <summary>
    /// Base for requests on behalf of the signed-in user: its client carries the bearer token of
    /// RuntimeData.MyProfileData.AuthData, and none for a guest.
    /// </summary>
    public class UserRequest<T> : Request<T>
    {
        public UserRequest(string url, Action<T> onSuccess, Action<int, string> onError) : base(url, onSuccess, onError)
        {
        }

        /// <summary>
        /// The caller disposes the client.
        /// </summary>
        protected HttpClient CreateUserClient(bool withToken = true)
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            var token = RuntimeData.MyProfileData.AuthData?.Token;
            if (withToken && !string.IsNullOrEmpty(token))
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            return client;
        }
    }
}
