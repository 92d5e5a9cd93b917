using CTMon.Shared.Models;
using SSHManWeb.Shared.Models;

namespace QuariVio.Example
{
    /// <summary>
    /// The contents of wwwroot/sample-data.json. MoreCertificates holds, by domain, what
    /// GetMoreCerts adds when the search moves past that domain.
    /// </summary>
    public class SampleData
    {
        public CertsResponseModel Search { get; set; }
        public Dictionary<string, List<DBDomainChainModel>> MoreCertificates { get; set; }
        public CertificateDetailsModel Certificate { get; set; }
        public MonitoredDomainDetailsModel MonitoredDomain { get; set; }
        public List<AADObjectModel> Owners { get; set; }
    }
}
