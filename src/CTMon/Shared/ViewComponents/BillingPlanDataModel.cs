namespace CTMon.Shared.ViewComponents
{
    /// <summary>
    /// Billing data a parent hands to SelectStripePlanComponent; nothing there reads a member yet.
    /// </summary>
    public class BillingPlanDataModel
    {
    }
}
