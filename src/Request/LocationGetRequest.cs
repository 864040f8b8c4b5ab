/*
 * Resolves the device's location with two chained GETs: first the public IP as plain text, then a
 * JSON lookup for that IP, parsed into LocationData. Each stage reports its own HTTP status and
 * body on failure, and a parse error comes back as -666.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Data.Response;
using Newtonsoft.Json;

namespace Request
{
    public class LocationGetRequest : Request<Data.LocationData>
    {
        public LocationGetRequest(string url, Action<Data.LocationData> onSuccess, Action<int, string> onError) : base(
            url, onSuccess, onError)
        {
        }

        public async void Get()
        {
            await Request();
        }

        private async Task Request()
        {
            using var ipClient = new HttpClient();
            var ipResponse = await ipClient.GetAsync(Hosts.Map("https://api.ipify.org"));
            var result = await ipResponse.Content.ReadAsStringAsync();
            if (!ipResponse.IsSuccessStatusCode)
            {
                _onError?.Invoke((int)ipResponse.StatusCode, result);
                return;
            }

            var myIp = result;
            using var locationClient = new HttpClient();
            var locationResponse = await locationClient.GetAsync(Hosts.Map($"https://ipinfo.io/{myIp}/json"));
            result = await locationResponse.Content.ReadAsStringAsync();
            if (locationResponse.IsSuccessStatusCode)
            {
                Data.LocationData response = null;
                try
                {
                    // If CreateFromJSON throws, the request ends with -666 and onSuccess is not
                    // called.
                    response = LocationData.CreateFromJSON(result);
                }
                catch (Exception ex)
                {
                    _onError?.Invoke(-666, ex.Message);
                    return;
                }

                _onSuccess?.Invoke(response);
            }
            else
            {
                _onError?.Invoke((int)locationResponse.StatusCode, result);
            }
        }
    }
}
