using CTMon.Shared.Models;
using SSHManWeb.Shared.Models;

namespace CTMon.Shared.Services
{
    /// <summary>
    /// Client-side checks run before a monitoring request or an owner edit is sent. A failed check
    /// carries the message the snackbar shows.
    /// </summary>
    public static class CTValidationService
    {
        /// <summary>
        /// monitorSubDomains says whether sub-domain monitoring may be asked for, so a request with
        /// MonitorSubDomains set fails when it is false.
        /// </summary>
        public static APIResultModel ValidateMonitoringReq(DomainMonitoringRequestModel request, bool monitorSubDomains)
        {
            if (request.MonitorSubDomains && !monitorSubDomains)
            {
                return new APIResultModel(false, "Sub domain monitoring is not available for this domain");
            }
            return ValidateDomainAndOwners(request.Domain, request.Owners);
        }

        public static APIResultModel ValidateMonitoredDomainDetails(MonitoredDomainDetailsModel details)
        {
            return ValidateDomainAndOwners(details.Domain, details.Owners);
        }

        private static APIResultModel ValidateDomainAndOwners(string domain, List<AADObjectModel> owners)
        {
            if (string.IsNullOrWhiteSpace(domain))
            {
                return new APIResultModel(false, "Please enter a domain");
            }
            if (Uri.CheckHostName(domain) != UriHostNameType.Dns)
            {
                return new APIResultModel(false, "Please enter a valid domain name");
            }
            if (owners == null || owners.Count == 0)
            {
                return new APIResultModel(false, "Please add at least one owner");
            }
            return new APIResultModel(true, string.Empty);
        }
    }
}
