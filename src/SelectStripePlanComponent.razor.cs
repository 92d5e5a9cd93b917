using CTMon.Shared.Models;
using CTMon.Shared.ViewComponents;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace QuariVio.Components
{
    /// <summary>
    /// Code-behind for plan selection; it only exposes the billing model that the parent passes in.
    /// </summary>
    public class SelectStripePlanComponent : ComponentBase
    {
        /// <summary>
        /// Set by the parent component on each render; nothing here checks it for null.
        /// </summary>
        [Parameter]
        public BillingPlanDataModel BillingModel
        { 
            get;
            set; 
        }
    }
}
