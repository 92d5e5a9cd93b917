/*
 * Tests the monitoring request and monitored-domain validation rules, JSON round-tripping of
 * DomainMonitoringRequestModel, and CSV building from result lists. It also tests failure handling
 * in the HTTP backend service and the health banner. The validators are static and return an
 * APIResultModel. Backend tests register canned answers and show that a failed status or a thrown
 * call becomes Success false instead of escaping to the caller.
 */
using System.Net;
using System.Text.Json;
using CTMon.Shared.Models;
using CTMon.Shared.Services;
using QuariVio.Components;
using QuariVio.Services;
using SSHCertificatesClientSide.Services;
using SSHManWeb.Shared.Models;

namespace QuariVio.Tests
{
    public class RuleTests : ComponentTestBase
    {
        private static readonly List<AADObjectModel> OneOwner = new List<AADObjectModel> { new AADObjectModel { ObjectId = "u1" } };

        /// <summary>
        /// The rows cover a valid request, a blank domain, a domain with a space, a missing owner,
        /// and subdomain monitoring where it is not allowed.
        /// </summary>
        [Theory]
        [InlineData("example.com", false, true, true, "")]
        [InlineData(" ", false, true, true, "Please enter a domain")]
        [InlineData("exa mple.com", false, true, true, "Please enter a valid domain name")]
        [InlineData("example.com", false, true, false, "Please add at least one owner")]
        [InlineData("example.com", true, false, true, "Sub domain monitoring is not available for this domain")]
        public void ValidateMonitoringReq_Rules(string domain, bool subDomains, bool subDomainsAllowed, bool withOwner, string message)
        {
            // When withOwner is false, null is passed for owners, which fails the owner rule.
            var request = new DomainMonitoringRequestModel(domain, subDomains, withOwner ? OneOwner : null);

            var result = CTValidationService.ValidateMonitoringReq(request, subDomainsAllowed);

            // An empty expected message stands for success. The tuple checks that Success is true
            // exactly when the returned Message is empty.
            Assert.Equal((message == "", message), (result.Success, result.Message));
        }

        [Fact]
        public void ValidateMonitoredDomainDetails_NeedsAValidDomainAndAnOwner()
        {
            Assert.True(CTValidationService.ValidateMonitoredDomainDetails(new MonitoredDomainDetailsModel { Domain = "a.example.com", Owners = OneOwner }).Success);
            Assert.False(CTValidationService.ValidateMonitoredDomainDetails(new MonitoredDomainDetailsModel { Domain = "a.example.com" }).Success);
            // "_" and "!" make the domain invalid even when an owner is present.
            Assert.False(CTValidationService.ValidateMonitoredDomainDetails(new MonitoredDomainDetailsModel { Domain = "a_b!", Owners = OneOwner }).Success);
        }

        [Fact]
        public void DomainMonitoringRequest_RoundTripsThroughJson()
        {
            // The constructor takes domain, subdomain flag and owners, in that order. The round
            // trip proves all three survive deserialization.
            var json = JsonSerializer.Serialize(new DomainMonitoringRequestModel("example.com", true, OneOwner));

            var back = JsonSerializer.Deserialize<DomainMonitoringRequestModel>(json);

            Assert.Equal(("example.com", true, "u1"), (back.Domain, back.MonitorSubDomains, back.Owners.Single().ObjectId));
        }

        [Fact]
        public void GetCSVString_HeaderThenOneLinePerRecordWithCommasAndLineBreaksRemoved()
        {
            // Commas and CR/LF inside a message are removed, so "a,b\r\nc" becomes "abc". Success
            // is written as "True" or "False".
            var csv = FileUtil.GetCSVString(new List<APIResultModel> { new APIResultModel(true, "a,b\r\nc"), new APIResultModel(false, "d") });

            Assert.Equal("Success,Message" + Environment.NewLine + "True,abc" + Environment.NewLine + "False,d" + Environment.NewLine, csv);
            // An empty list gives an empty string, with no header line.
            Assert.Equal(string.Empty, FileUtil.GetCSVString(new List<APIResultModel>()));
        }

        [Fact]
        public async Task Backend_AFailedStatusOrAnExceptionGivesSuccessFalse()
        {
            Backend.Answer("/api/down", "oops", HttpStatusCode.ServiceUnavailable);
            // A null answer makes the call throw, and the service reports the exception's message
            // instead of rethrowing.
            Backend.Answer("/api/unreachable", null);
            var service = Services.GetService(typeof(HTTPClientBackendService)) as HTTPClientBackendService;

            var failed = await service.CallGetApiAsync("http://localhost/api/down");
            var thrown = await service.PostToBackend("http://localhost/api/unreachable", "{}");

            // For a non-success status the message is the code followed by the reason phrase.
            Assert.Equal((false, "503 Service Unavailable"), (failed.Success, failed.Message));
            Assert.False(thrown.Success);
            Assert.Equal("Connection refused", thrown.Message);
            // A Graph search that gets no answer returns an empty collection, not an error.
            Assert.Empty(await (Services.GetService(typeof(IGraphHTTPClientService)) as IGraphHTTPClientService).SearchUsersAndGroups("x"));
        }

        [Fact]
        public void HealthBanner_AFailedInnerResultShowsTheMessageAsHtml()
        {
            // The message is rendered as raw HTML, so <b> becomes a real element inside the danger
            // alert.
            Backend.Answer("/api/Health/CheckBannerHealth", JsonSerializer.Serialize(new APIResultModel(false, "Down for <b>maintenance</b>")));

            var cut = Render<HealthAlertComponent>();

            cut.WaitForAssertion(() => Assert.Equal("maintenance", cut.Find(".alert-danger b").TextContent));
        }

        [Fact]
        public void HealthBanner_ASuccessOrAFailedCallShowsNothing()
        {
            Backend.Answer("/api/Health/CheckBannerHealth", JsonSerializer.Serialize(new APIResultModel(true, "Healthy")));
            // A successful health check renders no markup at all.
            Assert.Empty(Render<HealthAlertComponent>().Markup);

            // With no answer the call fails, and the banner still renders nothing.
            Backend.Answers.Clear();
            Assert.Empty(Render<HealthAlertComponent>().Markup);
        }
    }
}
