/*
 * Shows a red alert banner when a health check reports a problem and renders nothing otherwise.
 * OnInitializedAsync runs the check once and stores the outcome in _healthResult, which
 * BuildRenderTree reads on each render. Until the check finishes, the field is null and the first
 * render is empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SSHCertificatesClientSide.Services;
using SSHManWeb.Shared.Models;

namespace QuariVio.Components
{
    public class HealthAlertComponent : ComponentBase
    {
        private APIResultModel _healthResult;
        [Inject] HTTPClientBackendService _httpService { get; set; }
        [Inject] NavigationManager _navigationManager { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await CheckBannerHealth();
        }

        private async Task CheckBannerHealth()
        {

            try
            {

                // When the base URI contains the marker text, the backend call is skipped and a
                // fixed failed result is set, so the banner always shows.
                if (_navigationManager.BaseUri.Contains("ctlogmon"))
                {
                    _healthResult = new APIResultModel(false, "This is a test site please visit <a href=\"https://portal.product.example\">https://portal.product.example</a> ");
                    return;
                }
                var response = await _httpService.CallGetApiAsync(_navigationManager.BaseUri + "api/Health/CheckBannerHealth");
                // Only a successful call sets _healthResult, parsed from its Message as JSON. A
                // failed call or any exception leaves it null, so no banner appears.
                if (response.Success is true)
                {
                    _healthResult = Newtonsoft.Json.JsonConvert.DeserializeObject<APIResultModel>(response.Message);
                }
            }
            catch {
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_healthResult != null && !_healthResult.Success)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "alert alert-danger");
                builder.AddAttribute(2, "style", "margin: 30px;margin-bottom: 0;");
                builder.AddAttribute(3, "role", "alert");
                // The cast to MarkupString makes HTML in the message, such as the anchor in the
                // fixed message, render as markup rather than text.
                builder.AddContent(4, (MarkupString)_healthResult.Message);
                builder.CloseElement();
            }
        }
    }
}
