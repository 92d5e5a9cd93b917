/*
 * Loads plan choices from the server, records the chosen plan's ID on the shared billing request,
 * and drives a card payment through browser JavaScript. On the first render with billing shown it
 * calls Initiate. ProcessPaymentAsync then passes a .NET reference to createPaymentMethodServer,
 * which calls Subscribe back with the payment method ID. Subscribe stores that ID on _subRequest
 * and raises PaymentProcessed with true, so the parent must supply _subRequest before a plan is
 * selected or payment starts.
 */
using CTMon.Shared.Models;
using CTMon.Shared.ViewComponents;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using QuariVio.Components;
using SSHCertificatesClientSide.Services;
using SSHManWeb.Shared.Models;
using System.Linq.Expressions;
using System.Text.Json;

namespace QuariVio.Components
{
    /// <summary>
    /// Code-behind for plan selection: the plans, the billing request and the card payment.
    /// </summary>
    [Authorize]
    public partial class SelectStripePlanComponent : ComponentBase, IDisposable
    {
        [Parameter]
        public BillingPlanDataModel BillingModel
        { 
            get;
            set; 
        }

        protected List<PlanModel> _availablePlans;
        protected string _error;
        [Inject]
        private NavigationManager _navigationManager { get; set; }
        [Inject]
        private HTTPClientBackendService _httpService { get; set; }
        protected PlanModel _selectedPlan = new PlanModel();
        [Inject]
        private IJSRuntime _js { get; set; }
        [Parameter]
        public StripeBillingRequest _subRequest { get; set; }
        [Parameter]
        public bool _showPrices { get; set; }
        [Parameter]
        public EventCallback<bool> PaymentProcessed { get; set; }
        [Parameter]
        public bool _showBilling { get; set; }
        protected bool _firstTime = true;
        /// <summary>
        /// Kept on the instance so JavaScript can still call Subscribe after the interop call
        /// returns; Dispose releases it.
        /// </summary>
        private DotNetObjectReference<SelectStripePlanComponent> _objRef;

        protected override async Task OnInitializedAsync()
        {
            _firstTime = true;
            if (_showPrices == true)
                await GetAvailablePlansAsync();
        }

        public void Dispose()
        {
            _objRef?.Dispose();
        }

        protected async Task GetAvailablePlansAsync()
        {
            _error = string.Empty;
            // The URL is built by appending the API path to BaseUri, which ends in a slash.
            var result = await _httpService.CallGetApiAsync(_navigationManager.BaseUri + "api/SignUp/GetStripePlans");
            if (result.Success == true)
            {
                _availablePlans = JsonSerializer.Deserialize<List<PlanModel>>(result.Message);
                // A successful call that returns a null or empty list is reported as an error,
                // like a failed call but with a different message.
                if (_availablePlans == null || !_availablePlans.Any())
                {
                    _error = "Error getting available plans please try again.";
                }
            }
            else
            {
                _error = "Error contacting server please try again.";
            }
        }

        public async Task ProcessPaymentAsync()
        {
            _objRef = DotNetObjectReference.Create(this);
            await _js.InvokeVoidAsync("createPaymentMethodServer", _objRef, _subRequest.BillingEmail, _subRequest.BillingName);
        }

        protected void SelectPlan(PlanModel plan)
        {
            _selectedPlan = plan;
            _subRequest.Price = plan.PlanID;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // _firstTime limits Initiate to one call per instance. If _showBilling starts false,
            // the call happens on the first later render where it is true.
            if (_firstTime == true && _showBilling == true)
            {
                _firstTime = false;
                await _js.InvokeVoidAsync("Initiate");
            }
        }

        [JSInvokable]
        public Task Subscribe(string paymentID)
        {
            _subRequest.PaymentMethod = paymentID;

            return PaymentProcessed.InvokeAsync(true);
        }
    }
}
