/*
 * Shows and edits one monitored domain inside a card: a read-only domain name, a disabled
 * sub-domain checkbox, an editable owners list and any vulnerabilities, with back buttons above
 * and below. Owner edits come from OwnersComponent through OwnersChanged, which sets _changed so
 * the header offers a Save button. SaveChangesAsync validates Domain locally, posts it to the
 * backend and, on success, returns to the domain list. The trash button opens a confirmation
 * dialog, and DeleteConfirmed then asks the backend to stop monitoring. Both server calls unwrap a
 * JSON APIResultModel from the outer result's Message and report failures through the snackbar,
 * and parse failures through Application Insights too.
 */
using BlazorApplicationInsights.Interfaces;
using BlazorApplicationInsights.Models;
using CTMon.Shared.Models;
using CTMon.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SSHCertificatesClientSide.Services;
using SSHManWeb.Shared.Models;
using System;
using System.Text.Json;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuariVio.Components
{
    public class MonitoredDomainDetailsComponent : ComponentBase
    {
        [Parameter]
        public MonitoredDomainDetailsModel Domain { get; set; } = default!;
        [Parameter]
        public EventCallback<bool> BackToDomains { get; set; }
        [Inject]
        private NavigationManager _navigationManager { get; set; } = default!;
        [Inject]
        private HTTPClientBackendService _httpService { get; set; } = default!;
        [Inject]
        private IApplicationInsights AppInsights { get; set; } = default!;
        [Inject]
        private ISnackbar Snackbar { get; set; } = default!;
        [Inject]
        private IDialogService _dialogService { get; set; } = default!;
        /// <summary>
        /// Set only by OwnersChanged and never cleared here, so once true the header shows a Save
        /// button for the rest of this component's life.
        /// </summary>
        private bool _changed = false;
        /// <summary>
        /// True while SaveChangesAsync is working, which swaps the Save button for a disabled
        /// "Saving Changes..." one.
        /// </summary>
        private bool _callingServer = false;

        protected override void OnInitialized()
        {
            // Starts every new instance with the normal Save button rather than the saving state.
            _callingServer = false;
            base.OnInitialized();
        }
        /// <summary>
        /// Used after a successful save or delete to tell the parent explicitly whether to refresh,
        /// whatever _changed holds.
        /// </summary>
        async Task BackToDomainsAsync(bool refresh)
        {
            await BackToDomains.InvokeAsync(refresh);
        }

        /// <summary>
        /// Used by the back buttons: the parent learns whether owners were edited on this page.
        /// </summary>
        async Task BackToDomainsAsync()
        {
            await BackToDomains.InvokeAsync(_changed);
        }

        /// <summary>
        /// Blazor re-renders at the first await of an event handler, so the disabled Saving button
        /// shows only while the post is pending. When validation fails there is no await, and the
        /// flag is false again before any render.
        /// </summary>
        async Task SaveChangesAsync()
        {
            _callingServer = true;

            // A client-side check runs first; a failing result shows its message and nothing is
            // sent.
            APIResultModel result = CTValidationService.ValidateMonitoredDomainDetails(Domain);

            if (!result.Success)
            {
                Snackbar.Add(result.Message, Severity.Error);
            }
            else
            {

                // The outer result only says whether the HTTP call worked. Its Message carries the
                // response body, which holds a second APIResultModel with the backend's own
                // verdict.
                APIResultModel serviceResult = await _httpService.PostToBackend(_navigationManager.BaseUri + "api/Domains/EditMonitorDomain", JsonSerializer.Serialize(Domain));
                if (serviceResult.Success)
                {
                    try
                    {
                        // Invalid JSON throws, and a body of the literal null yields null, which
                        // is turned into an exception below. Both cases reach the same catch:
                        // telemetry plus a generic retry message.
                        var innerResult = JsonSerializer.Deserialize<APIResultModel>(serviceResult.Message);
                        if (innerResult is null)
                        {
                            throw new Exception("response is null");
                        }

                        if (innerResult.Success)
                        {
                            Snackbar.Add(innerResult.Message, Severity.Success);
                            // Passes true so the parent reloads even though _changed is also true
                            // here.
                            await BackToDomainsAsync(true);
                        }
                        else
                        {
                            Snackbar.Add(innerResult.Message, Severity.Error);
                        }
                    }
                    catch (Exception ex)
                    {

                        await AppInsights.TrackException(new ExceptionTelemetry
                        {
                            Exception = new BlazorApplicationInsights.Models.Error
                            {
                                Message = ex.Message,
                                Name = "Error Stopping monitor Domain",
                                Stack = ex.StackTrace,
                            },
                            SeverityLevel = SeverityLevel.Error
                        });
                        Snackbar.Add("Error contacting server, please try again", Severity.Normal);
                    }
                }
                else
                {
                    // A failed HTTP call sends no telemetry, only the same retry message.
                    Snackbar.Add("Error contacting server, please try again", Severity.Normal);
                }
            }

            _callingServer = false;

        }

        /// <summary>
        /// The bool from OwnersComponent is ignored. Any notification counts as a change.
        /// </summary>
        void OwnersChanged(bool changed)
        {
            _changed = true;
        }

        async Task DeletePressedAsync()
        {
            // MudBlazor sets these keys by name on DeleteMonitorDomainDialogComponent, so they
            // must keep matching its parameter names.
            DialogParameters parameters = new DialogParameters();
            parameters["DomainName"] = Domain.Domain;
            parameters["SubDomains"] = Domain.MonitorSubDomains;

            // Awaiting Result waits until the dialog closes; only a close that was not cancelled
            // goes on to the backend call.
            var dialog = await _dialogService.Show<DeleteMonitorDomainDialogComponent>("Stop Monitoring", parameters).Result;

            if (!dialog.Canceled)
            {
                await DeleteConfirmed();
            }
            //else do nothing
        }

        protected async Task DeleteConfirmed()
        {
            // The request is built from Domain as it stands now, including any owner edits made on
            // this page.
            APIResultModel result = await _httpService.PostToBackend(_navigationManager.BaseUri + "api/Domains/StopMonitorDomain",
                JsonSerializer.Serialize(new DomainMonitoringRequestModel(Domain.Domain,Domain.MonitorSubDomains, Domain.Owners)));
            if (result.Success)
            {
                try
                {
                    // Same two-level unwrapping as SaveChangesAsync: outer success means the call
                    // went through, and the inner Success is the backend's answer.
                    var innerResult = JsonSerializer.Deserialize<APIResultModel>(result.Message);
                    if (innerResult is null)
                    {
                        throw new Exception("response is null");
                    }

                    if (innerResult.Success)
                    {
                        Snackbar.Add(innerResult.Message, Severity.Success);
                        await BackToDomainsAsync(true);
                    }
                    else
                    {
                        Snackbar.Add(innerResult.Message, Severity.Error);
                    }

                }
                catch (Exception ex)
                {

                    await AppInsights.TrackException(new ExceptionTelemetry
                    {
                        Exception = new BlazorApplicationInsights.Models.Error
                        {
                            Message = ex.Message,
                            Name = "Error Stopping monitor Domain",
                            Stack = ex.StackTrace,
                        },
                        SeverityLevel = SeverityLevel.Error
                    });
                    Snackbar.Add("Error contacting server, please try again", Severity.Normal);

                }

            }
            else
            {
                Snackbar.Add("Error contacting server, please try again", Severity.Normal);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The back button is drawn at the top and again at the bottom, so it is present even
            // when Domain is null.
            AddBackButton(builder, 0);

            if (Domain != null)
            {
                // The card uses sequence numbers 7 to 71. AddBackButton uses its start value plus
                // 0 to 6, so the calls with 0 and 72 take 0-6 and 72-78 and never overlap the
                // card's range, which keeps Blazor's diffing stable.
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card mb-3");
                builder.AddAttribute(9, "style", "border-radius: 10px;margin-left: 10px;");

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "card-header");
                builder.AddAttribute(12, "style", "background-color: transparent;");
                builder.OpenElement(13, "h1");
                builder.AddAttribute(14, "style", "display: inline-flex;");
                builder.AddContent(15, Domain.Domain);
                builder.AddContent(16, " Details");
                builder.CloseElement();
                // Save appears only after an owner change. While a save is in flight, a static
                // disabled button with a spinner and no click handler replaces it.
                if (_changed)
                {
                    if (_callingServer)
                    {
                        builder.AddMarkupContent(17, "<button class=\"btn btn-primary float-right disabled\" style=\"padding: 0.175rem 0.75rem;margin-top: 12px;\"><span class='fa-left fas fa-sync-alt spinning'></span>Saving Changes...\n                    </button>");
                    }
                    else
                    {
                        builder.OpenElement(18, "button");
                        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveChangesAsync));
                        builder.AddAttribute(20, "class", "btn btn-primary float-right");
                        builder.AddAttribute(21, "style", "padding: 0.175rem 0.75rem;margin-top: 12px;");
                        builder.AddMarkupContent(22, "Save Changes\n                    ");
                        builder.CloseElement();
                    }
                }
                // Delete is offered whether or not there are unsaved changes.
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeletePressedAsync));
                builder.AddAttribute(25, "class", "float-right");
                builder.AddAttribute(26, "style", "border-width: 0px; background-color: transparent; margin: 10px;margin-top: 20px; color:#E74D4D");
                builder.AddMarkupContent(27, "<i class=\"far fa-trash-alt\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(28, "\n        ");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "card-body");
                builder.AddMarkupContent(31, "<h3>Domain Information</h3>\n            ");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "row");

                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "col-sm-12 col-lg-6 col-md-6");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "row");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "col-sm-12 col-lg-12 col-md-12");
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "form-group");
                builder.AddMarkupContent(42, "<label for=\"domain-name\">Domain</label>\n                                ");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "input");
                builder.AddAttribute(46, "readonly");
                builder.AddAttribute(47, "id", "domain-name");
                builder.AddAttribute(48, "class", "form-control");
                builder.AddAttribute(49, "value", BindConverter.FormatValue(Domain.Domain));
                builder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, value => Domain.Domain = value, Domain.Domain));
                builder.SetUpdatesAttributeName("value");
                // These five closes end the input, its row, the form group, the full-width column
                // and the inner row, leaving the left column open for the checkbox row.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(51, "\n                    ");
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "row");
                // Disabled, so the sub-domain setting is shown but cannot be toggled here; the
                // style forces the label colour to black.
                builder.OpenComponent<MudCheckBox<bool>>(54);
                builder.AddComponentParameter(55, "Disabled", true);
                builder.AddComponentParameter(56, "Style", "color: black !important;");
                builder.AddComponentParameter(57, "Color", Color.Primary);
                builder.AddComponentParameter(58, "Label", "Monitor Sub Domains");
                builder.AddComponentParameter(59, "Value", Domain.MonitorSubDomains);
                builder.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Domain.MonitorSubDomains = value));
                builder.CloseComponent();
                builder.CloseElement();
                // Closes the left column opened at sequence 34.
                builder.CloseElement();

                builder.AddMarkupContent(61, "\n                ");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "col-sm-12 col-lg-6 col-md-6");
                // OwnersComponent changes Domain.Owners in place. Its callback, bound to
                // OwnersChanged here, makes this component re-render with the Save button.
                builder.OpenComponent<OwnersComponent>(64);
                builder.AddComponentParameter(65, "IsEdit", true);
                builder.AddComponentParameter(66, "Owners", Domain.Owners);
                builder.AddComponentParameter(67, "TooltipText", "The groups and users that will get notifications about this domain");
                builder.AddComponentParameter(68, "OwnersChanged", EventCallback.Factory.Create<bool>(this, OwnersChanged));
                builder.CloseComponent();
                builder.CloseElement();
                // Closes the row holding both columns; the card body stays open for the
                // vulnerabilities.
                builder.CloseElement();

                // Vulnerabilities sit inside the card body below the row and are skipped when the
                // list is null or empty.
                if (Domain.Vulnerabilities != null && Domain.Vulnerabilities.Any())
                {
                    builder.AddMarkupContent(69, "<h3>Vulnerabilities</h3>");
                    foreach (DBVulnerabilityModel vulnerability in Domain.Vulnerabilities)
                    {
                        // Every item reuses sequence 70 with no key, so Blazor matches them by
                        // position on re-render.
                        builder.OpenComponent<VulnerabilityComponent>(70);
                        builder.AddComponentParameter(71, "Vulnerability", vulnerability);
                        builder.CloseComponent();
                    }
                }
                // Closes the card body, then the card itself.
                builder.CloseElement();
                builder.CloseElement();
            }

            AddBackButton(builder, 72);
        }

        /// <summary>
        /// Draws a row with one button that reports _changed to the parent, using seven sequence
        /// numbers from the given start.
        /// </summary>
        private void AddBackButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "row");
            builder.AddAttribute(sequence + 2, "style", "margin:0;margin-bottom:10px;margin-left: 10px;");
            builder.OpenElement(sequence + 3, "button");
            // The explicit Func<Task> selects the parameterless overload of the two
            // BackToDomainsAsync methods.
            builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(BackToDomainsAsync)));
            builder.AddAttribute(sequence + 5, "class", "btn btn-outline-primary float-left");
            builder.AddMarkupContent(sequence + 6, "<i class=\"fas fa-arrow-left\"></i> All Domains\n    ");
            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
