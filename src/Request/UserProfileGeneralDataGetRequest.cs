/*
 * Fetches a user's profile, including albums, through an authenticated GET that names the user in
 * an id header, and deserializes the JSON into ProfileData. An HTTP failure passes the status and
 * body, and any exception, including a parse error, becomes -666.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Data;
using Newtonsoft.Json;

namespace Request
{
    public class UserProfileGeneralDataGetRequest : UserDataRequest<ProfileData<AdAlbomData, PersonalAlbomData>>, IGet
    {
        public UserProfileGeneralDataGetRequest(string userId, string url, Action<ProfileData<AdAlbomData, PersonalAlbomData>> onSuccess, Action<int, string> onError) : base(userId, url, onSuccess, onError)
        {
        }

        public async void Get()
        {
            await Request();
        }

        private async Task Request()
        {
            try
            {
                using var client = CreateUserClient();
                // If the header collection rejects the id value, Add throws and the failure is
                // reported as -666.
                client.DefaultRequestHeaders.Add("id", _userId);
                var response = await client.GetAsync(_url);
                var result = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    // No MediaDataConverter is registered here, unlike the album uploads, so media
                    // inside the albums use default deserialization.
                    var data = JsonConvert.DeserializeObject<ProfileData<AdAlbomData, PersonalAlbomData>>(result);
                    _onSuccess?.Invoke(data);
                }
                else
                {
                    _onError?.Invoke((int) response.StatusCode, result);
                }
            }
            catch (Exception ex)
            {
                _onError?.Invoke(-666, $"Exception: {ex.Message}");
            }
        }
    }
}
