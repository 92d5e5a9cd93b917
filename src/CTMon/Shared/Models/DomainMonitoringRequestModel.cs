using SSHManWeb.Shared.Models;

namespace CTMon.Shared.Models
{
    /// <summary>
    /// A request to start or stop monitoring a domain. Owners is never null, since the owner
    /// editors add to it.
    /// </summary>
    public class DomainMonitoringRequestModel
    {
        public DomainMonitoringRequestModel(string Domain, bool MonitorSubDomains = false, List<AADObjectModel> Owners = null)
        {
            this.Domain = Domain;
            this.MonitorSubDomains = MonitorSubDomains;
            this.Owners = Owners ?? new List<AADObjectModel>();
        }

        public string Domain { get; set; }
        public bool MonitorSubDomains { get; set; }
        public List<AADObjectModel> Owners { get; set; }
    }
}
