namespace CTMon.Shared.Models
{
    /// <summary>
    /// A stored certificate with its names and issuer chain.
    /// </summary>
    public class DBDomainChainModel
    {
        public string SubjectName { get; set; }
        public DateTime NotBefore { get; set; }
        public DateTime NotAfter { get; set; }
        public List<string> SANs { get; set; } = new List<string>();
        public List<DBCAModel> CAs { get; set; } = new List<DBCAModel>();
        public string Thumbprint { get; set; }
        public string Cert { get; set; }
    }

    /// <summary>
    /// One issuer in a certificate's chain.
    /// </summary>
    public class DBCAModel
    {
        public string Name { get; set; }
    }
}
