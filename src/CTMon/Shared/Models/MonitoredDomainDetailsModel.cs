/*
 * A monitored domain as the details view edits and posts it, with owners and vulnerabilities
 * starting as empty lists.
 */
using SSHManWeb.Shared.Models;

namespace CTMon.Shared.Models
{
    public class MonitoredDomainDetailsModel
    {
        public string Domain { get; set; }
        public bool MonitorSubDomains { get; set; }
        public List<AADObjectModel> Owners { get; set; } = new List<AADObjectModel>();
        public List<DBVulnerabilityModel> Vulnerabilities { get; set; } = new List<DBVulnerabilityModel>();
    }
}
