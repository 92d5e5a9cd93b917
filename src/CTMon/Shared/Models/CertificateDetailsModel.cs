/*
 * Holds the details shown for one certificate: its names, validity dates, thumbprint, issuer,
 * signature algorithm and key size.
 */
namespace CTMon.Shared.Models
{
    public class CertificateDetailsModel
    {
        public string SubjectName { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new model has no null list of alternative names.
        /// </summary>
        public List<string> SubjectAltNames { get; set; } = new List<string>();
        public DateTime CreateDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string Thumbprint { get; set; }
        public string Issuer { get; set; }
        public string SignatureAlgorithm { get; set; }
        public int KeySize { get; set; }
    }
}
