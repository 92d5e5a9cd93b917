/*
 * Tests the monitored-domain details component against the in-memory backend: showing a domain,
 * saving owner edits after client checks, stopping monitoring through the confirmation dialog, and
 * handling bad replies. Each test reads what BackToDomains reported, what was posted, and what
 * snackbars and telemetry show.
 */
using System.Net;
using System.Text.Json;
using CTMon.Shared.Models;
using Microsoft.AspNetCore.Components.Web;
using QuariVio.Components;
using SSHManWeb.Shared.Models;

namespace QuariVio.Tests
{
    public class MonitoredDomainTests : ComponentTestBase
    {
        /// <summary>
        /// Records each value the component passes to BackToDomains: false after All Domains, true
        /// after a save or a stop.
        /// </summary>
        private readonly List<bool> _backReports = new List<bool>();

        private static MonitoredDomainDetailsModel Domain() => new MonitoredDomainDetailsModel
        {
            Domain = "shop.example.com",
            MonitorSubDomains = true,
            Owners = { new AADObjectModel { ObjectId = "u1", FriendlyName = "Ops Lead" } },
            Vulnerabilities = { new DBVulnerabilityModel { Name = "Weak signature", Description = "SHA-1 in use" } }
        };

        private IRenderedComponent<MonitoredDomainDetailsComponent> RenderDetails(MonitoredDomainDetailsModel domain)
        {
            Render<MudBlazor.MudPopoverProvider>();
            return Render<MonitoredDomainDetailsComponent>(ps => ps.Add(p => p.Domain, domain).Add(p => p.BackToDomains, _backReports.Add));
        }

        [Fact]
        public async Task Details_ShowTheDomainOwnersAndVulnerabilities()
        {
            var cut = RenderDetails(Domain());

            Assert.Equal("shop.example.com", cut.Find("#domain-name").GetAttribute("value"));
            Assert.True(cut.Find("input[type='checkbox']").HasAttribute("checked"));
            Assert.Equal("Ops Lead", cut.Find("tbody td").TextContent);
            Assert.Contains("Weak signature", cut.FindComponent<VulnerabilityComponent>().Markup);
            // Save Changes is absent until an edit is made.
            Assert.DoesNotContain(cut.FindAll("button"), b => b.TextContent.Contains("Save Changes"));

            await ClickButtonAsync(cut, "All Domains");
            Assert.Equal(new[] { false }, _backReports);
        }

        [Fact]
        public async Task Details_AnOwnerEditIsValidatedSavedAndGoesBackAskingForARefresh()
        {
            Backend.Answer("/api/Domains/EditMonitorDomain", JsonSerializer.Serialize(new APIResultModel(true, "saved")));
            var domain = Domain();
            var cut = RenderDetails(domain);

            // Removes the only owner, so the owner list is empty when saved.
            await cut.Find("tbody button").ClickAsync(new MouseEventArgs());
            await ClickButtonAsync(cut, "Save Changes");
            // The owner check fails before any request is sent, so only the snackbar message
            // appears and the handler records nothing.
            Assert.Equal(new[] { "Please add at least one owner" }, Snackbars);
            Assert.Empty(Backend.Requests);

            // The component holds this same object, so the next save sees the added owner.
            domain.Owners.Add(new AADObjectModel { ObjectId = "g1", FriendlyName = "DevOps" });
            await ClickButtonAsync(cut, "Save Changes");
            // The posted body carries just the new owner, and BackToDomains then gets true.
            Assert.Equal("g1", JsonSerializer.Deserialize<MonitoredDomainDetailsModel>(Backend.Requests.Single().Body).Owners.Single().ObjectId);
            Assert.Equal(new[] { true }, _backReports);
        }

        [Fact]
        public async Task Details_TrashAsksToConfirmThenStopsMonitoring()
        {
            Backend.Answer("/api/Domains/StopMonitorDomain", JsonSerializer.Serialize(new APIResultModel(true, "stopped")));
            var dialogs = Render<MudBlazor.MudDialogProvider>();
            var cut = RenderDetails(Domain());

            // The trash click waits on the dialog's result, so it is not awaited here.
            cut.Find("button.float-right").Click();
            // WaitForAssertion retries because the dialog renders asynchronously after the click.
            dialogs.WaitForAssertion(() => Assert.Contains("stop monitoring shop.example.com and its sub domains?", dialogs.Markup));
            await ClickButtonAsync(dialogs, "Cancel");
            Assert.Empty(Backend.Requests);

            cut.Find("button.float-right").Click();
            // Stop is clicked inside the retry, since the button exists only once the second
            // dialog has rendered.
            dialogs.WaitForAssertion(() => dialogs.FindAll("button").First(b => b.TextContent.Trim() == "Stop").Click());
            cut.WaitForAssertion(() => Assert.Equal(new[] { true }, _backReports));
            var sent = JsonSerializer.Deserialize<DomainMonitoringRequestModel>(Backend.Requests.Single().Body);
            // The stop request carries the domain, its sub-domain setting and its owner from the
            // shown model.
            Assert.Equal(("shop.example.com", true, "u1"), (sent.Domain, sent.MonitorSubDomains, sent.Owners.Single().ObjectId));
        }

        [Fact]
        public async Task Details_ServerErrorsAskToTryAgainAndBadRepliesGoToTelemetry()
        {
            // A 200 reply whose body is null deserializes to no result, which the component
            // reports to telemetry as "response is null".
            Backend.Answer("/api/Domains/EditMonitorDomain", "null");
            var cut = RenderDetails(Domain());
            await cut.Find("tbody button").ClickAsync(new MouseEventArgs());
            // Puts the sample owner back after the removal, so validation passes and the save is
            // sent.
            Domain().Owners.ForEach(cut.Instance.Domain.Owners.Add);

            await ClickButtonAsync(cut, "Save Changes");
            Assert.Equal("response is null", Telemetry.Single().Exception.Message);

            // A 502 now: one more request goes out but nothing new reaches telemetry, the user is
            // asked to try again, and BackToDomains is never called.
            Backend.Answer("/api/Domains/EditMonitorDomain", "", HttpStatusCode.BadGateway);
            await ClickButtonAsync(cut, "Save Changes");
            Assert.Equal(2, Backend.Requests.Count);
            Assert.Single(Telemetry);
            Assert.Equal(new[] { "Error contacting server, please try again" }, Snackbars);
            Assert.Empty(_backReports);
        }
    }
}
