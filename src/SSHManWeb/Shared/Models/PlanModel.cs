namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// A subscription plan. The editors add to the feature and price lists, so both start empty.
    /// </summary>
    public class PlanModel
    {
        public string PlanID { get; set; }
        public string PlanName { get; set; }
        public string PlanDescription { get; set; }
        public int SupportLevel { get; set; }
        public List<string> PlanFeatures { get; set; } = new List<string>();
        public List<string> PlanPrices { get; set; } = new List<string>();
    }
}
