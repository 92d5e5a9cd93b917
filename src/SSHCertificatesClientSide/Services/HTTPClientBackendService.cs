using System.Text;
using SSHManWeb.Shared.Models;

namespace SSHCertificatesClientSide.Services
{
    /// <summary>
    /// Calls the backend over the host's HttpClient. Success says whether the call succeeded, and
    /// Message holds the response body, or the reason when it did not.
    /// </summary>
    public class HTTPClientBackendService
    {
        private readonly HttpClient _httpClient;

        public HTTPClientBackendService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public Task<APIResultModel> CallGetApiAsync(string url)
        {
            return SendAsync(() => _httpClient.GetAsync(url));
        }

        public Task<APIResultModel> PostToBackend(string url, string json)
        {
            return SendAsync(() => _httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")));
        }

        private static async Task<APIResultModel> SendAsync(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using var response = await send();
                if (!response.IsSuccessStatusCode)
                {
                    return new APIResultModel(false, $"{(int)response.StatusCode} {response.ReasonPhrase}");
                }
                return new APIResultModel(true, await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                return new APIResultModel(false, ex.Message);
            }
        }
    }
}
