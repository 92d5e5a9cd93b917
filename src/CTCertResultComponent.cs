/*
 * Renders the result of a certificate lookup held in DomainInfo as a hand-built Blazor render
 * tree. The result has three parts: warning notices, a table of the domains found with a
 * monitoring button per row, and a ten-per-page certificate list. User actions change no data
 * here. They are passed up through the EventCallback parameters to start monitoring, stop
 * monitoring or fetch more certificates, and the component only sees the outcome through new
 * parameters or through changes to the DomainInfo object it handed over. Private fields keep view
 * state between renders: paging, a pending monitoring request that replaces the whole view with a
 * form while set, and flags that swap buttons for disabled spinners while a handler awaits.
 * SetNumberOfCertPages has to run whenever DomainInfo may have changed, because RenderCertificates
 * reads _pageSelected and _numberOfPages instead of computing them.
 */
using CTMon.Shared.Models;
using CTMon.Shared.Services;
using QuariVio.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SSHManWeb.Shared.Models;
using System.Linq;
using System.Text;

namespace QuariVio.Components
{
    /// <summary>
    /// Sequence numbers given to the builder are fixed per call site so Blazor's diff can match
    /// frames between renders. Helpers that take a base sequence add fixed offsets to it, so
    /// callers space their bases apart: the CAA component at 4 and 66 takes three numbers each, and
    /// disabled buttons at 144, 154 and 164 take ten each.
    /// </summary>
    public class CTCertResultComponent : ComponentBase
    {
        /// <summary>
        /// Raw markup added with AddMarkupContent, so it is inserted without HTML encoding. It is
        /// shown in both the lone-message view and the full view whenever DomainInfo.Vulnerable is
        /// set.
        /// </summary>
        private const string VulnerableMessage = "<h4 style=\"color:firebrick;margin-bottom:15px\">\n                This domain is vulnerable please contact <a href=\"mailto:security@vendor.example\">security@vendor.example</a> for more information\n            </h4>";
        /// <summary>
        /// Spinning icon placed in front of the label of each disabled in-progress button in this
        /// component.
        /// </summary>
        private const string SpinnerButtonStart = "<span class='fa-left fas fa-sync-alt spinning'></span>";
        /// <summary>
        /// Inline style shared by the two bulk sub domain buttons in the domains card header.
        /// </summary>
        private const string ButtonStyle = "padding: .1rem .75rem;\n                                            border-radius: 8px  !important;\n                                            margin-right: 15px;\n                                            margin-top: 9px";
        /// <summary>
        /// Markup for the greyed-out Monitor Domain button that RenderDisabledMonitorButton wraps
        /// in a tooltip.
        /// </summary>
        private const string DisabledMonitorButton = "<button disabled class=\"btn btn-primary\" type=\"button\">\n                                                        Monitor Domain\n                                                    </button>";

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }
        /// <summary>
        /// Receives _domainRequest only after CTValidationService has accepted it in
        /// SendCreateReqToServer.
        /// </summary>
        [Parameter]
        public EventCallback<DomainMonitoringRequestModel> DomainMonitoringRequested { get; set; }
        /// <summary>
        /// Receives either a request for one domain from a row's Stop Monitoring button, or a
        /// request for the first listed domain with MonitorSubDomains set from the bulk stop
        /// button.
        /// </summary>
        [Parameter]
        public EventCallback<DomainMonitoringRequestModel> StopMonitoringRequested { get; set; }
        /// <summary>
        /// Invoked only while Domains.Count exceeds CertsIndex, either from the Get More
        /// Certificates button or when paging near the last page.
        /// </summary>
        [Parameter]
        public EventCallback<CertsResponseModel> GetMoreCerts { get; set; }
        /// <summary>
        /// A null value, or a null Certificates list, renders nothing at all.
        /// </summary>
        [Parameter]
        public CertsResponseModel DomainInfo { get; set; }
        [Parameter]
        public bool Authenticated { get; set; }
        /// <summary>
        /// Together with Authenticated, this gates every enabled monitoring button; otherwise rows
        /// get a disabled button with an explanatory tooltip.
        /// </summary>
        [Parameter]
        public bool Registered { get; set; }
        /// <summary>
        /// Chooses the domains card title and is one of the conditions for showing the bulk monitor
        /// or stop button.
        /// </summary>
        [Parameter]
        public bool IncludedSubDomains { get; set; }
        /// <summary>
        /// Compared with each row's domain in RenderMonitorCell; a match shows a disabled
        /// Requesting button in that row.
        /// </summary>
        private string _currentDomain;
        /// <summary>
        /// While non-null, BuildRenderTree shows only the monitoring request form built from it. It
        /// is reset to null each time parameters are set, so new parameters from the parent close
        /// the form.
        /// </summary>
        private DomainMonitoringRequestModel _domainRequest;
        /// <summary>
        /// True while SendCreateReqToServer awaits the parent; the form's submit button becomes a
        /// disabled spinner meanwhile.
        /// </summary>
        private bool _requesting;
        private int _numberOfPages;
        /// <summary>
        /// One-based, matching the Selected value of MudPagination.
        /// </summary>
        private int _pageSelected;
        /// <summary>
        /// Only compared by reference with DomainInfo to tell a new result from the same one passed
        /// again; never read for data.
        /// </summary>
        private CertsResponseModel _pagedDomainInfo;
        /// <summary>
        /// Result of the JavaScript isDevice call. It stays false until that call returns, so the
        /// first render can show the domain table.
        /// </summary>
        private bool _isMobile;
        /// <summary>
        /// True while GetMoreCertsAsync awaits the parent; RenderCertificates then shows a disabled
        /// spinner instead of the Get More button.
        /// </summary>
        private bool _gettingCerts;
        [Inject]
        ISnackbar Snackbar { get; set; }
        /// <summary>
        /// Paging is set here as well as in OnParametersSet. ComponentBase renders once while this
        /// method awaits the JavaScript call and runs OnParametersSet only after the call returns.
        /// Without it, that first render would have _pageSelected at 0, and RenderCertificates
        /// would start its loop at index -10.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _domainRequest = null;
            SetNumberOfCertPages();
            var isMobile = await _jsRuntime.InvokeAsync<bool>("isDevice");
            _isMobile = isMobile;
        }
        /// <summary>
        /// Runs each time parameters are set after initialization, so an open request form is
        /// dropped whenever the parent passes parameters again.
        /// </summary>
        protected override void OnParametersSet()
        {
            _domainRequest = null;
            SetNumberOfCertPages();
        }
        private void SetNumberOfCertPages()
        {
            // A new DomainInfo sends the view back to the first page of certificates. The same
            // one passed again, as after GetMoreCerts, keeps the page the user picked.
            if (_pagedDomainInfo != DomainInfo)
            {
                _pagedDomainInfo = DomainInfo;
                _pageSelected = 1;
            }
            if (DomainInfo?.Certificates != null)
            {
                // Ten certificates per page, rounded up, and at least one page. For example, 25
                // certificates gives 3 pages and 30 gives 3. The ?? 1 covers a null count.
                _numberOfPages = Math.Max((DomainInfo?.Certificates?.Count + 9) / 10 ?? 1, 1);
            }
            else
            {
                // Keeps the page count at least one in every case.
                _numberOfPages = 1;
            }
        }
        /// <summary>
        /// Called by MudPagination with the one-based page picked. When that page is within two of
        /// the last one and Domains.Count still exceeds CertsIndex, more certificates are fetched
        /// ahead of need. For example, with 5 pages, picking page 3 gives 3 + 2 &gt;= 5 and
        /// triggers a fetch, while page 2 gives 4 and does not.
        /// </summary>
        private async Task PageSelected(int page)
        {
            _pageSelected = page;
            if ((page + 2) >= _numberOfPages)
            {
                if (DomainInfo?.Domains.Count > DomainInfo?.CertsIndex)
                {
                    await GetMoreCertsAsync();
                }
            }
        }
        /// <summary>
        /// Shared by the Get More Certificates button and PageSelected. It repeats the guard, so a
        /// call with nothing left to fetch only toggles the flag.
        /// </summary>
        private async Task GetMoreCertsAsync()
        {
            // Set before the await so the render Blazor makes while the handler is pending shows
            // the disabled spinner; cleared afterwards for the final render.
            _gettingCerts = true;
            if (DomainInfo?.Domains.Count > DomainInfo?.CertsIndex)
            {
                // The callback receives DomainInfo itself, so the page count is recomputed from
                // the same object after the await rather than from a returned value. It is the
                // same DomainInfo, so the picked page stays.
                await GetMoreCerts.InvokeAsync(DomainInfo);
                SetNumberOfCertPages();
            }
            _gettingCerts = false;
        }
        /// <summary>
        /// The button for this appears only when Domains.Count no longer exceeds CertsIndex. The
        /// CSV covers the whole Certificates list, not just the page on screen.
        /// </summary>
        private async Task DownloadCertificatesAsync()
        {
            var content = FileUtil.GetCSVString(DomainInfo?.Certificates);
            await SaveFileAsync(content, "DomainCertificates.csv");
        }
        private async Task SaveFileAsync(string content, string fileName)
        {
            // Convert the content string to a UTF-8 byte array
            var bytes = Encoding.UTF8.GetBytes(content);

            await FileUtil.SaveAs(_jsRuntime, fileName, bytes);
        }
        /// <summary>
        /// A non-null _domainRequest makes BuildRenderTree show only the request form on the next
        /// render.
        /// </summary>
        private void DomainMonitoringSelected(string domain)
        {
            _currentDomain = domain;
            _domainRequest = new(domain);
            _currentDomain = string.Empty;
        }
        private void OwnersChanged(bool changed) { }
        /// <summary>
        /// Builds a request for just this row's domain, with the record's other values left at
        /// their defaults.
        /// </summary>
        private async Task StopDomainMonitoringRequestedAsync(string domain)
        {
            await StopMonitoringRequested.InvokeAsync(new(domain));
        }
        /// <summary>
        /// Uses the first listed domain as the root. First() needs a non-empty Domains list, which
        /// holds because the button is only rendered inside RenderDomainsCard, and that is only
        /// called when Domains.Any().
        /// </summary>
        private async Task StopDomainMonitoringAllAsync()
        {
            await StopMonitoringRequested.InvokeAsync(new(DomainInfo?.Domains.First().Message, MonitorSubDomains: true));
        }
        /// <summary>
        /// Opens the request form for the first listed domain with the sub domain checkbox already
        /// ticked; the same non-empty guarantee lets First() succeed.
        /// </summary>
        private void MonitorAllDomains()
        {
            _domainRequest = new(DomainInfo?.Domains.First().Message, MonitorSubDomains: true);
        }
        /// <summary>
        /// Bound to the form's Monitor Domain button. A failed validation shows its message in a
        /// MudBlazor snackbar and leaves the form open for changes. After a successful callback the
        /// form also stays until new parameters reset _domainRequest.
        /// </summary>
        private async Task SendCreateReqToServer()
        {
            // Set before the await so the render made while the parent's handler is pending
            // replaces the button with a disabled Requesting spinner.
            _requesting = true;
            var validationRes = CTValidationService.ValidateMonitoringReq(_domainRequest, monitorSubDomains: true);
            if (validationRes.Success)
            {
                await DomainMonitoringRequested.InvokeAsync(_domainRequest);
            }
            else
            {
                Snackbar.Add(validationRes.Message, Severity.Error);
            }
            _requesting = false;
        }

        /// <summary>
        /// Picks one layout, checked in order: nothing when there is no certificate list; a lone
        /// message for a single entry with a blank Thumbprint; the request form while
        /// _domainRequest is set; otherwise the full view with notices, the domains card and
        /// certificates.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (DomainInfo?.Certificates == null)
            {
                return;
            }
            // A single certificate with a blank Thumbprint is treated as a message, not a
            // certificate. Its Cert text becomes a red heading, followed only by the vulnerability
            // and CAA notices.
            if (DomainInfo.Certificates.Count == 1 && string.IsNullOrWhiteSpace(DomainInfo.Certificates[0].Thumbprint))
            {
                builder.OpenElement(0, "h4");
                builder.AddAttribute(1, "style", "color: firebrick");
                // AddContent, unlike AddMarkupContent, inserts the text HTML-encoded.
                builder.AddContent(2, DomainInfo.Certificates[0].Cert);
                builder.CloseElement();
                if (DomainInfo.Vulnerable)
                {
                    builder.AddMarkupContent(3, VulnerableMessage);
                }
                if (DomainInfo.CAAIssues.Any())
                {
                    // Base 4 takes 4 to 6, below the 7 onwards used by the request form.
                    RenderCAAComponent(builder, 4);
                }
                return;
            }
            if (_domainRequest != null)
            {
                RenderMonitoringRequest(builder);
                // The form replaces the domains table and certificates entirely; they return once
                // _domainRequest is cleared.
                return;
            }
            if (DomainInfo.Vulnerable)
            {
                builder.AddMarkupContent(65, VulnerableMessage);
            }
            if (DomainInfo.CAAIssues.Any())
            {
                // Base 66 takes 66 to 68; the accordion div starts at 69.
                RenderCAAComponent(builder, 66);
            }
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "accordion");
            // An empty Domains list leaves out the whole card. The bulk button handlers and table
            // depend on this for Domains.First().
            if (DomainInfo.Domains.Any())
            {
                RenderDomainsCard(builder);
            }
            builder.AddMarkupContent(187, "<h4>Certificates</h4>");
            // Unauthenticated users get a notice instead. Authenticated users with an empty list
            // see only the heading, with no pager or buttons.
            if (Authenticated)
            {
                if (DomainInfo.Certificates.Any())
                {
                    RenderCertificates(builder);
                }
            }
            else
            {
                builder.AddMarkupContent(206, "<h4 style=\"color:firebrick;margin-bottom:25px;\">\n                Certificate information is only available to authenticated users\n            </h4>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(207, "\n        <div style=\"margin-top:30px\"></div>");
        }

        /// <summary>
        /// Adds the CAA component for the first listed domain using sequence, sequence + 1 and
        /// sequence + 2, so each caller must leave three numbers free.
        /// </summary>
        private void RenderCAAComponent(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<CAAComponent>(sequence);
            builder.AddComponentParameter(sequence + 1, "Domain", DomainInfo.Domains.First().Message);
            builder.AddComponentParameter(sequence + 2, "Authenticated", Authenticated);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the request form from _domainRequest: a header with the domain and submit button,
        /// a read-only domain input, a sub domain checkbox and the owners editor. The checkbox
        /// writes straight into _domainRequest.MonitorSubDomains, so the request sent reflects what
        /// is ticked at submit time.
        /// </summary>
        private void RenderMonitoringRequest(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "div");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card box p-0 mb-4");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card-header  p-2 pl-5");
            builder.AddAttribute(12, "style", "background-color: transparent;");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-sm-6 col-lg-6 col-md-6");
            builder.OpenElement(17, "h4");
            builder.AddAttribute(18, "style", "margin-top: 8px;margin-bottom: .5rem;");
            builder.AddContent(19, _domainRequest.Domain);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n                        ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-sm-6 col-lg-6 col-md-6");
            if (_requesting)
            {
                builder.AddMarkupContent(23, "<button disabled class=\"btn btn-primary\" type=\"button\" style=\"margin-top: 5px;margin-right: 5px;\">" + SpinnerButtonStart + " Requesting\n                                </button>");
            }
            else
            {
                builder.OpenElement(24, "button");
                // EventCallback.Factory ties the handler to this component, so Blazor re-renders
                // it when the async handler starts waiting and again when it completes; that is
                // what makes the _requesting spinner visible.
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendCreateReqToServer));
                builder.AddAttribute(26, "style", "margin-top: 5px;margin-right: 5px;");
                builder.AddAttribute(27, "class", "btn btn-primary float-right");
                builder.AddMarkupContent(28, "\n                                    Monitor Domain\n                                ");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(29, "\n                ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "aria-labelledby", "faqhead1");
            builder.AddAttribute(32, "data-parent", "#faq");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "card-body");
            builder.AddAttribute(35, "style", "padding:10px");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "col-sm-12 col-lg-10 col-md-12");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "form-group");
            builder.AddMarkupContent(40, "<label for=\"domainName\">Domain</label>\n                                ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "row");
            builder.OpenElement(43, "input");
            // The input is read-only in the browser; the binder below would still write any change
            // event back into _domainRequest.Domain.
            builder.AddAttribute(44, "readonly");
            builder.AddAttribute(45, "id", "domainName");
            builder.AddAttribute(46, "class", "form-control");
            builder.AddAttribute(47, "value", BindConverter.FormatValue(_domainRequest.Domain));
            builder.AddAttribute(48, "onchange", EventCallback.Factory.CreateBinder(this, value => _domainRequest.Domain = value, _domainRequest.Domain));
            // Tells the renderer that the onchange binder updates the value attribute, keeping the
            // rendered value in step with _domainRequest.Domain.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(49, "\n                            ");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "row");
            builder.OpenComponent<MudCheckBox<bool>>(52);
            builder.AddComponentParameter(53, "Dense", true);
            builder.AddComponentParameter(54, "Label", "Monitor Sub Domains");
            builder.AddComponentParameter(55, "Color", Color.Primary);
            builder.AddComponentParameter(56, "Value", _domainRequest.MonitorSubDomains);
            // The checkbox's Value is read back from the request on each render, so this callback
            // is the only path by which ticking changes it.
            builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _domainRequest.MonitorSubDomains = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(58, "\n                            ");
            builder.OpenComponent<OwnersComponent>(59);
            builder.AddComponentParameter(60, "IsEdit", true);
            builder.AddComponentParameter(61, "Owners", _domainRequest.Owners);
            builder.AddComponentParameter(62, "TooltipText", "The Groups and Users that will get notifications about this domain");
            builder.AddComponentParameter(63, "OwnersChanged", EventCallback.Factory.Create<bool>(this, OwnersChanged));
            builder.CloseComponent();
            builder.AddMarkupContent(64, "\n                            <div style=\"margin:30px\"></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Header with a title and, under the conditions below, one bulk button whose action
        /// depends on SubDomainsMonitored. Then a body with either a mobile notice or a sortable,
        /// paged MudTable of Domains.
        /// </summary>
        private void RenderDomainsCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "card box p-0 mb-4");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "card-header  p-2 pl-5");
            builder.AddAttribute(75, "id", "faqhead1");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "row");
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "col-sm-6 col-lg-6 col-md-6");
            if (IncludedSubDomains)
            {
                builder.AddMarkupContent(80, "<h4 style=\"margin-top: 8px;margin-bottom: .5rem;\">Subdomains</h4>");
            }
            else
            {
                builder.AddMarkupContent(81, "<h4 style=\"margin-top: 8px;margin-bottom: .5rem;\">Domain Information</h4>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(82, "\n                        ");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "col-sm-6 col-lg-6 col-md-6");
            // All four must hold. The certificate check matches RenderMonitorCell, where an empty
            // list also disables monitoring, with a tooltip about internal domains.
            if (Authenticated && IncludedSubDomains && Registered && DomainInfo.Certificates.Any())
            {
                if (DomainInfo.SubDomainsMonitored)
                {
                    builder.OpenElement(85, "button");
                    builder.AddAttribute(86, "class", "btn btn-danger float-right");
                    builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StopDomainMonitoringAllAsync));
                    builder.AddAttribute(88, "style", ButtonStyle);
                    builder.AddMarkupContent(89, "\n                                    Stop Monitoring Sub Domains\n                                ");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(90, "button");
                    builder.AddAttribute(91, "class", "btn btn-primary float-right");
                    builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MonitorAllDomains));
                    builder.AddAttribute(93, "style", ButtonStyle);
                    builder.AddMarkupContent(94, "\n                                    Monitor All Domains\n                                ");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(95, "\n\n                ");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "id", "faq1");
            builder.AddAttribute(98, "class", "collapse show");
            builder.AddAttribute(99, "aria-labelledby", "faqhead1");
            builder.AddAttribute(100, "data-parent", "#faq");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "card-body");
            if (_isMobile)
            {
                builder.AddMarkupContent(103, "<h4 style=\"color:firebrick;margin-bottom:15px;margin-left:10px;margin-right: 10px;\">\n                                Viewing Domain Details on a mobile device is not supported. Please use a desktop device to view this page.\n                            </h4>");
            }
            else
            {
                builder.OpenComponent<MudTable<APIResultModel>>(104);
                builder.AddComponentParameter(105, "Items", DomainInfo.Domains);
                builder.AddComponentParameter(106, "Dense", false);
                builder.AddComponentParameter(107, "Hover", true);
                builder.AddComponentParameter(108, "SortLabel", "Sort By");
                builder.AddComponentParameter(109, "Elevation", 0);
                builder.AddComponentParameter(110, "HeaderContent", (RenderFragment)RenderDomainHeader);
                // MudTable calls this fragment once per item with that item as context; sequences
                // 129 to 183 belong to the row and its monitor cell.
                builder.AddComponentParameter(129, "RowTemplate", (RenderFragment<APIResultModel>)(context => rowBuilder => RenderDomainRow(rowBuilder, context)));
                builder.AddComponentParameter(184, "PagerContent", (RenderFragment)(pagerBuilder =>
                {
                    pagerBuilder.OpenComponent<MudTablePager>(185);
                    // Page sizes for the domains table only; the certificate list below always
                    // uses ten per page.
                    pagerBuilder.AddComponentParameter(186, "PageSizeOptions", new int[] { 10, 50, 100 });
                    pagerBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The Monitored column exists only when Authenticated, matching RenderDomainRow so headers
        /// and cells stay aligned. Domain sorts by Message, starting descending; Monitored sorts by
        /// Success.
        /// </summary>
        private void RenderDomainHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTh>(111);
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(thBuilder =>
            {
                thBuilder.OpenComponent<MudTableSortLabel<APIResultModel>>(113);
                thBuilder.AddComponentParameter(114, "InitialDirection", SortDirection.Descending);
                thBuilder.AddComponentParameter(115, "SortBy", new Func<APIResultModel, object>(x => x.Message));
                thBuilder.AddComponentParameter(116, "ChildContent", (RenderFragment)(labelBuilder =>
                    labelBuilder.AddMarkupContent(117, "\n                                            Domain\n                                        ")));
                thBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            if (Authenticated)
            {
                builder.OpenComponent<MudTh>(118);
                builder.AddComponentParameter(119, "style", "text-align:center;width: 100px;");
                builder.AddAttribute(120, "ChildContent", (RenderFragment)(thBuilder =>
                {
                    thBuilder.OpenComponent<MudTableSortLabel<APIResultModel>>(121);
                    thBuilder.AddComponentParameter(122, "SortBy", new Func<APIResultModel, object>(x => x.Success));
                    thBuilder.AddComponentParameter(123, "ChildContent", (RenderFragment)(labelBuilder =>
                        labelBuilder.AddMarkupContent(124, "\n                                                Monitored\n                                            ")));
                    thBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.OpenComponent<MudTh>(125);
            builder.AddComponentParameter(126, "style", "text-align:center;width: 195px;");
            builder.AddAttribute(127, "ChildContent", (RenderFragment)(thBuilder => thBuilder.AddContent(128, "Monitor Domain")));
            builder.CloseComponent();
        }

        /// <summary>
        /// One row per APIResultModel: Message is shown as the domain name, and Success drives both
        /// the monitored icon and the choice of button in RenderMonitorCell.
        /// </summary>
        private void RenderDomainRow(RenderTreeBuilder builder, APIResultModel context)
        {
            builder.OpenComponent<MudTd>(130);
            builder.AddComponentParameter(131, "DataLabel", "Domain Name");
            builder.AddAttribute(132, "ChildContent", (RenderFragment)(tdBuilder => tdBuilder.AddContent(133, context.Message)));
            builder.CloseComponent();
            if (Authenticated)
            {
                builder.OpenComponent<MudTd>(134);
                builder.AddComponentParameter(135, "DataLabel", "Monitored");
                builder.AddComponentParameter(136, "style", "text-align:center;");
                builder.AddAttribute(137, "ChildContent", (RenderFragment)(tdBuilder =>
                {
                    if (context.Success)
                    {
                        tdBuilder.AddMarkupContent(138, "<img src=\"/images/app/ok.png\" alt=\"monitored\">");
                    }
                    else
                    {
                        tdBuilder.AddMarkupContent(139, "<img src=\"/images/app/delete.png\" alt=\"not monitored\">");
                    }
                }));
                builder.CloseComponent();
            }
            builder.OpenComponent<MudTd>(140);
            builder.AddComponentParameter(141, "style", "width: 185px;text-align:center;");
            builder.AddComponentParameter(142, "DataLabel", "Start Monitoring");
            builder.AddAttribute(143, "ChildContent", (RenderFragment)(tdBuilder => RenderMonitorCell(tdBuilder, context)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Checks run in order and the first match wins. Not authenticated, not registered or no
        /// certificates each give a disabled button with its own tooltip. Then a row with Success
        /// gets Stop Monitoring, a row matching _currentDomain gets a spinner, and any other row
        /// gets Monitor Domain, which opens the request form.
        /// </summary>
        private void RenderMonitorCell(RenderTreeBuilder builder, APIResultModel context)
        {
            if (!Authenticated)
            {
                // Bases 144, 154 and 164 are ten apart because RenderDisabledMonitorButton uses
                // sequence through sequence + 9.
                RenderDisabledMonitorButton(builder, 144, "Monitoring is only available to paying customers. Please login or create an account");
                return;
            }
            if (!Registered)
            {
                RenderDisabledMonitorButton(builder, 154, "Monitoring is only available to paying customers. Please create an account");
                return;
            }
            if (!DomainInfo.Certificates.Any())
            {
                RenderDisabledMonitorButton(builder, 164, "Internal domains are managed in the private endpoints page");
                return;
            }
            if (context.Success)
            {
                builder.OpenElement(174, "button");
                // The lambda captures this row's context, so each button stops the domain of its
                // own row.
                builder.AddAttribute(175, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StopDomainMonitoringRequestedAsync(context.Message)));
                builder.AddAttribute(176, "class", "btn btn-danger");
                builder.AddMarkupContent(177, "\n                                                Stop Monitoring\n                                            ");
                builder.CloseElement();
                return;
            }
            if (_currentDomain == context.Message)
            {
                builder.AddMarkupContent(178, "<button disabled class=\"btn btn-primary\" type=\"button\">" + SpinnerButtonStart + " Requesting\n                                            </button>");
                return;
            }
            builder.OpenElement(180, "button");
            builder.AddAttribute(181, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DomainMonitoringSelected(context.Message)));
            builder.AddAttribute(182, "class", "btn btn-primary");
            builder.AddMarkupContent(183, "\n                                                Monitor Domain\n                                            ");
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the disabled button markup in a MudTooltip placed to the right, whose body is a
        /// MudText built from tooltip in the TooltipContent fragment. It is static since it reads
        /// only its arguments and a constant.
        /// </summary>
        private static void RenderDisabledMonitorButton(RenderTreeBuilder builder, int sequence, string tooltip)
        {
            builder.OpenComponent<MudTooltip>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", "");
            builder.AddComponentParameter(sequence + 2, "Placement", Placement.Right);
            // The nested lambdas capture sequence and tooltip, so each call site keeps its own
            // numbers and text.
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(buttonBuilder =>
                buttonBuilder.AddMarkupContent(sequence + 4, DisabledMonitorButton)));
            builder.AddAttribute(sequence + 5, "TooltipContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<MudText>(sequence + 6);
                tooltipBuilder.AddComponentParameter(sequence + 7, "Typo", Typo.body2);
                tooltipBuilder.AddAttribute(sequence + 8, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(sequence + 9, tooltip)));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the certificates of _pageSelected, then the pager, then one action button. Page
        /// p covers indices (p - 1) * 10 up to min(p * 10, Count) - 1; for example, page 3 of 25
        /// certificates shows indices 20 to 24. _pageSelected must be at least 1, which
        /// SetNumberOfCertPages ensures for every new DomainInfo.
        /// </summary>
        private void RenderCertificates(RenderTreeBuilder builder)
        {
            var lastIndex = Math.Min(_pageSelected * 10, DomainInfo.Certificates.Count);
            for (var i = _pageSelected * 10 - 10; i < lastIndex; i++)
            {
                // Every certificate uses sequence 188 because they come from one call site inside
                // a loop; Blazor matches them by position.
                builder.OpenComponent<CertInfoComponent>(188);
                builder.AddComponentParameter(189, "Certificate", DomainInfo.Certificates[i]);
                builder.CloseComponent();
            }
            builder.OpenComponent<MudPagination>(190);
            builder.AddComponentParameter(191, "Color", Color.Primary);
            builder.AddComponentParameter(192, "Count", _numberOfPages);
            builder.AddComponentParameter(193, "Selected", _pageSelected);
            // Page changes go through PageSelected, which may also fetch more certificates as the
            // user nears the end.
            builder.AddComponentParameter(194, "SelectedChanged", EventCallback.Factory.Create<int>(this, PageSelected));
            builder.CloseComponent();
            // While Domains.Count exceeds CertsIndex, more can be fetched, so Get More is shown,
            // or its spinner while _gettingCerts is set; otherwise the CSV download is offered.
            if (DomainInfo.Domains.Count > DomainInfo.CertsIndex)
            {
                if (_gettingCerts)
                {
                    builder.AddMarkupContent(195, "<button disabled style=\"margin-top: 22px;margin-bottom: 50px;\" class=\"btn btn-primary float-right\">" + SpinnerButtonStart + "Getting More Certificates\n                        </button>");
                }
                else
                {
                    builder.OpenElement(196, "button");
                    builder.AddAttribute(197, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetMoreCertsAsync));
                    builder.AddAttribute(198, "style", "margin-top: 22px;margin-bottom: 50px;");
                    builder.AddAttribute(199, "class", "btn btn-primary float-right");
                    builder.AddMarkupContent(200, "\n                            Get More Certificates\n                        ");
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(201, "button");
                builder.AddAttribute(202, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadCertificatesAsync));
                builder.AddAttribute(203, "style", "margin-bottom: 50px;");
                builder.AddAttribute(204, "class", "btn btn-primary float-right");
                builder.AddMarkupContent(205, "<i class=\"fas fa-file-download\"></i> Download Certificates\n                    ");
                builder.CloseElement();
            }
        }
    }
}
