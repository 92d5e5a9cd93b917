using System.ComponentModel.DataAnnotations;

namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// The sign-up request: the billing form fills name and email, the chosen plan fills Price and
    /// the card script fills PaymentMethod.
    /// </summary>
    public class StripeBillingRequest
    {
        [Required]
        public string BillingName { get; set; }
        [Required]
        [EmailAddress]
        public string BillingEmail { get; set; }
        public string Price { get; set; }
        public string PaymentMethod { get; set; }
    }
}
