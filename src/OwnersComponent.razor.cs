/*
 * Shows a list of directory users and groups as a table. In edit mode it lets the user add them
 * through a type-ahead search and remove them with a per-row delete button. Searches go through
 * IGraphHTTPClientService and are filtered locally by friendly name; choosing a result adds it to
 * Owners unless an entry with the same object id is already there. Owners is the list the parent
 * passed in and is changed in place, and each add or delete raises OwnersChanged with true. With
 * no owners, a warning heading replaces the table.
 */
using BlazorApplicationInsights.Interfaces;
using BlazorApplicationInsights.Models;
using Blazored.Typeahead;
using CTMon.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SSHCertificatesClientSide.Services;
using SSHManWeb.Shared.Models;
using System;
using System.Text.Json;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuariVio.Components
{
    public class OwnersComponent : ComponentBase
    {
        [Parameter]
        public string TitleLabel { get; set; } = "Owners";
        [Parameter]
        public string PlaceHolder { get; set; } = "Enter user or group as owner";
        [Parameter]
        public bool IsEdit { get; set; } = false;
        [Parameter]
        public string NoOwnersMessege { get; set; } = "Please add at least one owner";
        [Parameter]
        public bool AllObjects { get; set; } = false;
        /// <summary>
        /// Left null, it is created at the first add.
        /// </summary>
        [Parameter]
        public List<AADObjectModel> Owners { get; set; } = default!;
        [Parameter]
        public string TooltipText { get; set; } = default!;
        [Parameter]
        public EventCallback<bool> OwnersChanged { get; set; }
        [Inject]
        private IGraphHTTPClientService _httpGraphService { get; set; } = default!;
        [Inject]
        private ISnackbar Snackbar { get; set; } = default!;

        /// <summary>
        /// Current value of the type-ahead. It is replaced with an empty model after every
        /// selection so the box clears for the next search.
        /// </summary>
        protected AADObjectModel _tempAADOwners { get; set; } = default!;
        /// <summary>
        /// AllObjects selects the broader search. Either way, results are narrowed to those whose
        /// FriendlyName contains the typed text ignoring case: typing "adm" keeps "Admins" and
        /// "SysAdm" but drops "Ops".
        /// </summary>
        protected async Task<IEnumerable<AADObjectModel>> SearchGraphOwnersAsync(string searchText)
        {
            List<AADObjectModel> result;

            if (!AllObjects)
            {
                result = await _httpGraphService.SearchUsersAndGroups(searchText);
            }
            else
            {
                result = await _httpGraphService.SearchAllObjects(searchText);
            }
            var returnSubset = result.Where(x => x.FriendlyName.ToLower().Contains(searchText.ToLower())).ToList();
            return returnSubset;
        }

        /// <summary>
        /// Called through the type-ahead's ValueChanged, so picking a result adds it at once. The
        /// duplicate check compares ObjectId ignoring case: with "ABC-1" present, choosing "abc-1"
        /// shows a warning and adds nothing. OwnersChanged is raised only when something was added.
        /// </summary>
        protected async Task AddAADObjectOwnerAsync(AADObjectModel tempAADOwners)
        {
            Owners ??= new List<AADObjectModel>();
            if (Owners.FirstOrDefault(i => i.ObjectId.Equals(tempAADOwners.ObjectId, StringComparison.InvariantCultureIgnoreCase)) == default)
            {
                Owners.Add(tempAADOwners);
                await OwnersChanged.InvokeAsync(true);
            }
            else
            {
                //owner already present
                Snackbar.Add("Owner already added", Severity.Warning);
            }

            // The reset and re-render run in both branches, so the chosen item does not stay in
            // the search box.
            _tempAADOwners = new AADObjectModel();
            StateHasChanged();
        }

        /// <summary>
        /// Removes the row's own instance from the shared list with no confirmation, and raises
        /// OwnersChanged every time.
        /// </summary>
        protected async Task DeleteOwnerAsync(AADObjectModel aADObject)
        {
            Owners.Remove(aADObject);
            await OwnersChanged.InvokeAsync(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Edit mode shows a label whose help icon displays TooltipText through TooltipContent,
            // then the search box.
            if (IsEdit)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "input-group mb-3");
                builder.OpenComponent<MudTooltip>(2);
                builder.AddComponentParameter(3, "Text", "");
                builder.AddComponentParameter(4, "Placement", Placement.Start);
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(6, "label");
                    content.AddAttribute(7, "style", "margin-right: 5px;");
                    content.AddContent(8, TitleLabel);
                    content.CloseElement();
                    content.AddMarkupContent(9, " <i class=\"fas fa-question-circle\"></i>");
                }));
                builder.AddAttribute(10, "TooltipContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudText>(11);
                    content.AddComponentParameter(12, "Typo", Typo.body2);
                    content.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, TooltipText)));
                    content.CloseComponent();
                }));
                builder.CloseComponent();

                builder.AddMarkupContent(15, "\n\n        ");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "input-group mb-3");
                builder.AddAttribute(18, "style", "margin-bottom: 0 !important;background: white;");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "style", "flex-grow: 1;");
                // The type-ahead calls SearchGraphOwnersAsync for suggestions. Value and
                // ValueExpression both point at _tempAADOwners, and a chosen item goes straight to
                // AddAADObjectOwnerAsync instead of through a two-way binding.
                builder.OpenComponent<BlazoredTypeahead<AADObjectModel, AADObjectModel>>(21);
                builder.AddComponentParameter(22, "Placeholder", PlaceHolder);
                builder.AddComponentParameter(23, "SearchMethod", new Func<string, Task<IEnumerable<AADObjectModel>>>(SearchGraphOwnersAsync));
                builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<AADObjectModel>(this, AddAADObjectOwnerAsync));
                builder.AddComponentParameter(25, "ValueExpression", (Expression<Func<AADObjectModel>>)(() => _tempAADOwners));
                builder.AddComponentParameter(26, "Value", _tempAADOwners);
                builder.AddAttribute(27, "SelectedTemplate", (RenderFragment<AADObjectModel>)(selected => content =>
                {
                    content.AddContent(28, selected.FriendlyName);
                }));
                // Suggestions show the name plus the object id, so entries with the same name can
                // be told apart.
                builder.AddAttribute(29, "ResultTemplate", (RenderFragment<AADObjectModel>)(found => content =>
                {
                    content.AddContent(30, found.FriendlyName);
                    content.AddContent(31, " (");
                    content.AddContent(32, found.ObjectId);
                    content.AddMarkupContent(33, ")\n                    ");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Read-only mode shows only the label, with TooltipText as the plain tooltip text.
                builder.OpenComponent<MudTooltip>(34);
                builder.AddComponentParameter(35, "Text", TooltipText);
                builder.AddComponentParameter(36, "Placement", Placement.Start);
                builder.AddAttribute(37, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(38, "label");
                    content.AddContent(39, TitleLabel);
                    content.AddMarkupContent(40, " <i class=\"fas fa-question-circle\"></i>");
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }

            // A null list and an empty list both show NoOwnersMessege; the early return skips the
            // table.
            if (Owners == null || !Owners.Any())
            {
                builder.OpenElement(41, "h4");
                builder.AddAttribute(42, "style", "color: firebrick");
                builder.AddContent(43, NoOwnersMessege);
                builder.CloseElement();
                return;
            }

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "style", "overflow-x:auto;");
            builder.OpenElement(46, "table");
            builder.AddAttribute(47, "class", "table");
            builder.OpenElement(48, "thead");
            builder.OpenElement(49, "tr");
            builder.AddMarkupContent(50, "<th style=\"min-width: 120px;\">Friendly Name</th>\n                    ");
            builder.AddMarkupContent(51, "<th>Object ID</th>\n                    ");
            builder.AddMarkupContent(52, "<th style=\"min-width: 105px;\">Object Type</th>");
            // The Delete header and the matching cell below appear only in edit mode, so the
            // columns line up.
            if (IsEdit)
            {
                builder.AddMarkupContent(53, "<th style=\"text-align:center;\">Delete</th>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(54, "\n            ");
            builder.OpenElement(55, "tbody");
            foreach (AADObjectModel aADObject in Owners)
            {
                builder.OpenElement(56, "tr");
                builder.OpenElement(57, "td");
                builder.AddContent(58, aADObject.FriendlyName);
                builder.CloseElement();
                builder.AddMarkupContent(59, "\n                        ");
                builder.OpenElement(60, "td");
                builder.AddContent(61, aADObject.ObjectId);
                builder.CloseElement();
                builder.AddMarkupContent(62, "\n                        ");
                builder.OpenElement(63, "td");
                builder.AddContent(64, aADObject.ObjectType);
                builder.CloseElement();
                if (IsEdit)
                {
                    builder.OpenElement(65, "td");
                    builder.AddAttribute(66, "style", "text-align:center;");
                    builder.OpenElement(67, "button");
                    // foreach gives each iteration its own variable, so each button's lambda
                    // deletes the owner of its own row.
                    builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => DeleteOwnerAsync(aADObject)));
                    builder.AddAttribute(69, "style", "border-width: 0; background-color: transparent; margin: 10px; color:#E74D4D");
                    builder.AddMarkupContent(70, "<i class=\"far fa-trash-alt\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
