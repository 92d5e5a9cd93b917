using SSHManWeb.Shared.Models;

namespace CTMon.Shared.Models
{
    /// <summary>
    /// One certificate search: the certificates found so far, the domains searched (Message is the
    /// domain name, Success says whether it is monitored) and how far through Domains the
    /// certificates go.
    /// </summary>
    public class CertsResponseModel
    {
        public List<DBDomainChainModel> Certificates { get; set; }
        public List<APIResultModel> Domains { get; set; } = new List<APIResultModel>();
        public int CertsIndex { get; set; }
        public bool Vulnerable { get; set; }
        public List<string> CAAIssues { get; set; } = new List<string>();
        public bool SubDomainsMonitored { get; set; }
    }
}
