/*
 * Searches the directory for owners. It builds a GET URL from the app's base address, a route and
 * the escaped search term, sends it through HTTPClientBackendService and parses the response body
 * as a list of directory objects.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using SSHManWeb.Shared.Models;

namespace SSHCertificatesClientSide.Services
{
    public interface IGraphHTTPClientService
    {
        Task<List<AADObjectModel>> SearchUsersAndGroups(string search);
        Task<List<AADObjectModel>> SearchAllObjects(string search);
    }

    /// <summary>
    /// Directory search through the backend's Graph routes. A failed call gives an empty list.
    /// </summary>
    public class GraphHTTPClientService : IGraphHTTPClientService
    {
        private readonly HTTPClientBackendService _httpService;
        private readonly NavigationManager _navigationManager;

        public GraphHTTPClientService(HTTPClientBackendService httpService, NavigationManager navigationManager)
        {
            _httpService = httpService;
            _navigationManager = navigationManager;
        }

        public Task<List<AADObjectModel>> SearchUsersAndGroups(string search)
        {
            return SearchAsync("api/Graph/SearchUsersAndGroups?search=", search);
        }

        public Task<List<AADObjectModel>> SearchAllObjects(string search)
        {
            return SearchAsync("api/Graph/SearchAllObjects?search=", search);
        }

        private async Task<List<AADObjectModel>> SearchAsync(string route, string search)
        {
            // The term is escaped, so "Ops Lead" goes out as ...?search=Ops%20Lead.
            var result = await _httpService.CallGetApiAsync(_navigationManager.BaseUri + route + Uri.EscapeDataString(search));
            if (!result.Success)
            {
                return new List<AADObjectModel>();
            }
            // Deserializes with default options, so property names must match case. A body of null
            // gives an empty list, while malformed JSON throws a JsonException to the caller.
            return JsonSerializer.Deserialize<List<AADObjectModel>>(result.Message) ?? new List<AADObjectModel>();
        }
    }
}
