/*
 * Tests CTCertResultComponent, which shows a domain search result. The result has vulnerability
 * and CAA warnings, a monitoring row per domain, and certificate chains shown ten to a page with a
 * way to fetch more. Monitoring actions and paging go out through the DomainMonitoringRequested,
 * StopMonitoringRequested and GetMoreCerts callbacks. The tests capture these or use them to grow
 * the same CertsResponseModel. Other tests cover chain order across renders, the signed-out and
 * phone views, a certificate with no thumbprint, and CertificateDetailsComponent.
 */
using System.Text.Json;
using CTMon.Shared.Models;
using Microsoft.AspNetCore.Components;
using QuariVio.Components;
using SSHManWeb.Shared.Models;

namespace QuariVio.Tests
{
    public class SearchResultsTests : ComponentTestBase
    {
        /// <summary>
        /// Each test certificate lists its CAs intermediate first. The view is expected to show
        /// them root first.
        /// </summary>
        private static DBDomainChainModel Cert(int i) => new DBDomainChainModel
        {
            SubjectName = $"CN=host{i}.example.com",
            SANs = { $"host{i}.example.com" },
            CAs = { new DBCAModel { Name = "Intermediate" }, new DBCAModel { Name = "Root" } },
            Thumbprint = $"AB{i}"
        };

        /// <summary>
        /// Only shop.example.com is marked Success true, meaning monitored, so two domains get
        /// Monitor Domain and one gets Stop Monitoring.
        /// </summary>
        private static CertsResponseModel Search(int certificates, int certsIndex = 2) => new CertsResponseModel
        {
            Certificates = Enumerable.Range(0, certificates).Select(Cert).ToList(),
            Domains = { new APIResultModel(false, "example.com"), new APIResultModel(true, "shop.example.com"), new APIResultModel(false, "mail.example.com") },
            CertsIndex = certsIndex,
            Vulnerable = true,
            CAAIssues = { "example.com" }
        };

        private IRenderedComponent<CTCertResultComponent> RenderResults(CertsResponseModel info, bool authenticated = true,
            Action<DomainMonitoringRequestModel> requested = null, Action<DomainMonitoringRequestModel> stopped = null, Action<CertsResponseModel> more = null)
        {
            Render<MudBlazor.MudPopoverProvider>();
            return Render<CTCertResultComponent>(ps => ps
                .Add(p => p.DomainInfo, info)
                .Add(p => p.Authenticated, authenticated)
                .Add(p => p.Registered, true)
                .Add(p => p.IncludedSubDomains, true)
                .Add(p => p.DomainMonitoringRequested, requested ?? (_ => { }))
                .Add(p => p.StopMonitoringRequested, stopped ?? (_ => { }))
                .Add(p => p.GetMoreCerts, more ?? (_ => { })));
        }

        /// <summary>
        /// Collects chain names from the card-body divs that carry an inline margin-left style.
        /// </summary>
        private static List<string> Names(IRenderedComponent<CTCertResultComponent> cut) =>
            cut.FindAll(".card-body div[style^='margin-left']").Select(d => d.TextContent.Trim()).ToList();

        [Fact]
        public void SearchResults_ShowWarningsDomainsAndTenCertificatesAPage()
        {
            // 25 certificates make three pages of ten, so ten subject headings appear and Get More
            // Certificates is offered.
            var cut = RenderResults(Search(25));

            Assert.Contains("This domain is vulnerable", cut.Markup);
            Assert.Contains("<a href=\"CAA\">fix now</a>", cut.Markup);
            // One table row per domain.
            Assert.Equal(3, cut.FindAll("tbody tr").Count);
            Assert.Equal(2, cut.FindAll("img[alt='not monitored']").Count);
            Assert.Equal(2, cut.FindAll("button").Count(b => b.TextContent.Trim() == "Monitor Domain"));
            Assert.Single(cut.FindAll("button"), b => b.TextContent.Trim() == "Stop Monitoring");
            Assert.Equal(10, cut.FindAll("h4").Count(h => h.TextContent.StartsWith("CN=host")));
            Assert.Single(cut.FindAll("button"), b => b.TextContent.Trim() == "Get More Certificates");
        }

        [Fact]
        public void SearchResults_ChainOrderStaysTheSameWhenTheParentRendersAgain()
        {
            var info = Search(1);
            var cut = RenderResults(info);
            var first = Names(cut);

            // A second render must not reverse the chain again.
            cut.Render();

            Assert.Equal(new[] { "Root", "Intermediate" }, first);
            Assert.Equal(first, Names(cut));
            // The model still lists the intermediate first, so the view reorders without changing
            // the list it was given.
            Assert.Equal("Intermediate", info.Certificates[0].CAs[0].Name);
        }

        [Fact]
        public async Task SearchResults_MonitorDomainFormIsValidatedThenRaised()
        {
            DomainMonitoringRequestModel raised = null;
            var cut = RenderResults(Search(1), requested: r => raised = r);
            // Domains are sorted by name, descending.
            await ClickButtonAsync(cut, "Monitor Domain");
            // The first Monitor Domain button belongs to mail.example.com and fills the form's
            // domain field.
            Assert.Equal("mail.example.com", cut.Find("#domainName").GetAttribute("value"));

            // The second click submits the form. With no owners it is refused with a snackbar and
            // no callback.
            await ClickButtonAsync(cut, "Monitor Domain");
            Assert.Null(raised);
            Assert.Equal(new[] { "Please add at least one owner" }, Snackbars);

            // The owner is added straight into the picker's list, which the form reads when
            // submitting.
            cut.FindComponent<OwnersComponent>().Instance.Owners.Add(new AADObjectModel { ObjectId = "1", FriendlyName = "Ops" });
            // Ticking the checkbox sets MonitorSubDomains on the raised request.
            await cut.Find("input[type='checkbox']").ChangeAsync(new ChangeEventArgs { Value = true });
            await ClickButtonAsync(cut, "Monitor Domain");
            Assert.Equal(("mail.example.com", true, 1), (raised.Domain, raised.MonitorSubDomains, raised.Owners.Count));
        }

        [Fact]
        public async Task SearchResults_StopAndMonitorAllRaiseForTheFirstDomain()
        {
            var stops = new List<DomainMonitoringRequestModel>();
            var info = Search(1);
            var cut = RenderResults(info, stopped: stops.Add);
            // A plain stop for the one monitored domain sends MonitorSubDomains false.
            await ClickButtonAsync(cut, "Stop Monitoring");
            Assert.Equal(("shop.example.com", false), (stops[0].Domain, stops[0].MonitorSubDomains));

            // Monitor All Domains fills the form with the first domain, example.com.
            await ClickButtonAsync(cut, "Monitor All Domains");
            Assert.Equal("example.com", cut.Find("#domainName").GetAttribute("value"));

            info.SubDomainsMonitored = true;
            // A fresh render picks up SubDomainsMonitored, which offers a stop for subdomains of
            // the first domain with the flag true.
            cut = RenderResults(info, stopped: stops.Add);
            await ClickButtonAsync(cut, "Stop Monitoring Sub Domains");
            Assert.Equal(("example.com", true), (stops[1].Domain, stops[1].MonitorSubDomains));
        }

        [Fact]
        public async Task SearchResults_GetMoreCertsNearTheLastPageThenDownload()
        {
            var info = Search(15);
            // The callback appends ten certificates to the same model, and the component redraws
            // from that model.
            var cut = RenderResults(info, more: i => { i.Certificates.AddRange(Enumerable.Range(15, 10).Select(Cert)); i.CertsIndex = 3; });

            // With 15 certificates there are two pages. The button calls GetMoreCerts, raising the
            // total from 15 to 25.
            await ClickButtonAsync(cut, "Get More Certificates");
            Assert.Equal(25, info.Certificates.Count);

            await ClickButtonAsync(cut, "Download Certificates");
            var saved = JSInterop.VerifyInvoke("saveAsFile");
            Assert.Equal("DomainCertificates.csv", saved.Arguments[0]);
            // The file content is passed base64-encoded. Once decoded it starts with the CSV
            // header.
            Assert.StartsWith("SubjectName,NotBefore", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)saved.Arguments[1])));
        }

        [Fact]
        public async Task SearchResults_AFetchNearTheLastPageKeepsThePickedPage()
        {
            var info = Search(25);
            var cut = RenderResults(info, more: i => { i.Certificates.AddRange(Enumerable.Range(25, 10).Select(Cert)); i.CertsIndex = 3; });

            // Picking page 2 of three, with 25 certificates, is near the last page, so
            // GetMoreCerts runs and grows the list to 35.
            await ClickButtonAsync(cut, "2");
            cut.Render();

            Assert.Equal(35, info.Certificates.Count);
            // After the fetch the chosen page is kept: page 2 still starts with host10.
            Assert.Equal("CN=host10.example.com", cut.FindAll("h4").First(h => h.TextContent.StartsWith("CN=host")).TextContent.Trim());
        }

        [Fact]
        public void SearchResults_BlankThumbprintShowsTheCertTextAsAnError()
        {
            var info = Search(1);
            // A record with no thumbprint is shown as an error. Its Cert text becomes the heading
            // and no table is drawn.
            info.Certificates[0] = new DBDomainChainModel { Cert = "No certificate found" };
            var cut = RenderResults(info);

            Assert.Equal("No certificate found", cut.Find("h4").TextContent);
            Assert.Empty(cut.FindAll("table"));
        }

        [Fact]
        public void SearchResults_SignedOutHidesCertificatesAndDisablesMonitoring()
        {
            var cut = RenderResults(Search(5), authenticated: false);

            // Signed-out users get a notice with a learn-more link instead of certificates.
            Assert.Contains("only available to authenticated users", cut.Markup);
            Assert.Contains("learn more</a>", cut.Markup);
            Assert.DoesNotContain(cut.FindAll("h4"), h => h.TextContent.StartsWith("CN=host"));
            // The monitoring buttons are still rendered, but disabled.
            Assert.Equal(3, cut.FindAll("button.btn[disabled]").Count);
        }

        [Fact]
        public void SearchResults_OnAPhoneTheDomainTableIsReplaced()
        {
            // An isDevice result of true selects the phone layout, which drops the domain table.
            JSInterop.Setup<bool>("isDevice").SetResult(true);
            var cut = RenderResults(Search(1));

            Assert.Contains("mobile device is not supported", cut.Markup);
            Assert.Empty(cut.FindAll("table"));
        }

        [Fact]
        public void CertificateDetails_ShowRowsKeySizeOnlyWhenPositiveAndTheWarning()
        {
            var cert = new CertificateDetailsModel { SubjectName = "CN=a.com", SubjectAltNames = { "a.com", "b.com" }, Thumbprint = "AB", KeySize = 2048 };
            var cut = Render<CertificateDetailsComponent>(ps => ps.Add(p => p.Cert, cert));
            // Subject alternative names are joined with commas and no spaces.
            Assert.Contains("a.com,b.com", cut.Markup);
            Assert.Contains("2048", cut.Markup);

            // A KeySize of zero hides the Key Size row entirely.
            cert.KeySize = 0;
            cut.Render();
            Assert.DoesNotContain("Key Size", cut.Markup);

            // A whitespace-only thumbprint counts as having no valid certificate.
            cert.Thumbprint = " ";
            cut.Render();
            Assert.Equal("This endpoint did not have a valid SSL Certificate", cut.Find("h4").TextContent);
        }
    }
}
