/*
 * Keeps the edit state for a plan form: a plan object, text boxes for a new feature and a new
 * price, and handlers that move those strings into the plan's lists or remove them.
 * UpdatePlanAsync serializes the whole plan to JSON, posts it to one of two backend endpoints
 * chosen by IsAzure, and reports the outcome in a snackbar.
 */
using BlazorApplicationInsights.Interfaces;
using BlazorApplicationInsights.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using SSHCertificatesClientSide.Services;
using SSHManWeb.Shared.Models;
using System.Text.Json;
using static System.Net.Mime.MediaTypeNames;

namespace QuariVio.Components
{
    public partial class CreatePlanComponent: ComponentBase
    {
        [Inject]
        private NavigationManager _navigationManager { get; set; }
        [Inject]
        private IApplicationInsights TelemetryClient { get; set; }
        [Inject]
        private HTTPClientBackendService _httpService { get; set; }
        [Inject]
        private MudBlazor.ISnackbar Snackbar { get; set; }
        [Parameter]
        public bool IsAzure { get; set; } = false;

        private PlanModel PlanToEdit = new PlanModel();

        protected bool SendingToServer;

        protected string _newFeature = string.Empty;

        protected void AddFeature()
        {
            if (!string.IsNullOrWhiteSpace(_newFeature))
            {
                PlanToEdit.PlanFeatures.Add(_newFeature);
                // The box is cleared only after a successful add, so blank or whitespace input
                // leaves the typed text in place.
                _newFeature = string.Empty;
            }
        }

        protected void DeleteFeature(string feature)
        {
            PlanToEdit.PlanFeatures.Remove(feature);
        }

        protected string _newPricing = string.Empty;
        protected void AddPricing()
        {
            if (!string.IsNullOrWhiteSpace(_newPricing))
            {
                PlanToEdit.PlanPrices.Add(_newPricing);
                _newPricing = string.Empty;
            }
        }
        protected void DeletePricing(string pricing)
        {
            PlanToEdit.PlanPrices.Remove(pricing);
        }

        protected async Task UpdatePlanAsync()
        {

            try
            {
                APIResultModel results;
                // Both endpoints receive the same JSON body; only the route differs.
                if (IsAzure)
                {
                    results = await _httpService.PostToBackend(_navigationManager.BaseUri + "api/PlanAdmin/SetAzurePlan", JsonSerializer.Serialize(PlanToEdit));
                }
                else
                {
                    results = await _httpService.PostToBackend(_navigationManager.BaseUri + "api/PlanAdmin/SetStripePlan", JsonSerializer.Serialize(PlanToEdit));
                }
                // Success here reflects the outer call, while Message holds a second serialized
                // APIResultModel whose own Success picks the snackbar severity. If deserializing
                // yields null, the snackbar shows a null message with Error severity.
                if (results.Success)
                {
                    var APIResult = JsonSerializer.Deserialize<APIResultModel>(results.Message);
                    Snackbar.Add(APIResult?.Message, APIResult?.Success == true ? MudBlazor.Severity.Success : MudBlazor.Severity.Error);

                }
                else
                {
                    Snackbar.Add(results.Message, MudBlazor.Severity.Error);
                }
            }
            catch (Exception ex)
            {
                Snackbar.Add("Error contacting server.", MudBlazor.Severity.Error);
                // The telemetry model's Exception property takes an Error, so only the exception
                // message is carried over, not its stack trace.
                Error LogError = new Error() { Name = "Error Updating plan", Message = ex.Message };
                await TelemetryClient.TrackException(new ExceptionTelemetry() { Exception = LogError, SeverityLevel = SeverityLevel.Error });

            }
        }
    }
}
