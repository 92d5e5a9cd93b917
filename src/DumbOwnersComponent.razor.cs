/*
 * Shows a list of AADObjectModel owners that the parent passes in, either as a plain table or with
 * controls to add and delete entries, and builds all of its markup in BuildRenderTree.
 * OnInitialized creates one draft model, _tempAADOwners, which backs the ID text box and the type
 * dropdown. The Add button passes that draft to AddAADObjectOwnerAsync. It appends the draft
 * unless its ObjectId is already listed, ignoring case, and then starts a new draft. A delete
 * button removes its row's object from the same list. Both paths raise OwnersChanged with true so
 * the parent can react to the change made in place.
 */
using SSHManWeb.Shared.Models;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace QuariVio.Components
{
    /// <summary>
    /// Lists the owners passed in through Owners. In edit mode it also shows a form to add an owner
    /// by ID and type, and a delete button on each row. Owners is changed in place, and
    /// OwnersChanged is raised after each add and each delete.
    /// </summary>
    public class DumbOwnersComponent : ComponentBase
    {
        /// <summary>
        /// The only use is the warning shown when a duplicate ID is rejected.
        /// </summary>
        [Inject] private ISnackbar Snackbar { get; set; } = null!;

        [Parameter]
        public bool IsEdit { get; set; } = false;

        [Parameter]
        public bool AllObjects { get; set; } = false;

        /// <summary>
        /// This may be null. Rendering then shows NoOwnersMessege, and the first add creates the
        /// list.
        /// </summary>
        [Parameter]
        public List<AADObjectModel> Owners { get; set; } = null!;

        [Parameter]
        public string TitleLabel { get; set; } = "Owners";

        /// <summary>
        /// In read-only mode this is the tooltip's Text. In edit mode it is rendered as MudText
        /// inside TooltipContent.
        /// </summary>
        [Parameter]
        public string TooltipText { get; set; } = null!;

        [Parameter]
        public string PlaceHolder { get; set; } = "Enter user or group as owner";
        [Parameter]
        public string DropDownTitle { get; set; } = null!;

        /// <summary>
        /// This is passed unchanged to the dropdown's AvailableOptions.
        /// </summary>
        [Parameter]
        public List<string> DropDownOptions { get; set; } = null!;

        [Parameter]
        public string ButtonText { get; set; } = "Add";

        [Parameter]
        public string NoOwnersMessege { get; set; } = "Please add at least one owner";



        /// <summary>
        /// The draft owner that is being typed in. This exact instance is what gets added to
        /// Owners, so it must be replaced after each add; otherwise later typing would edit the
        /// owner already stored.
        /// </summary>
        private AADObjectModel _tempAADOwners { get; set; }

        /// <summary>
        /// This is always invoked with true. Callers learn only that the list changed, not what
        /// changed.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OwnersChanged { get; set; }
        protected override void OnInitialized()
        {
           // "User" is also passed as the dropdown's DefaultValue through
           // _tempAADOwners.ObjectType, so the form and the draft start out matching.
           _tempAADOwners = new AADObjectModel { ObjectType = "User" };
           base.OnInitialized();
        }

        /// <summary>
        /// Called by the dropdown's OptionSelected. It changes only the current draft, which goes
        /// back to "User" after each add attempt.
        /// </summary>
        private void UserTypeChanged(string userType)
        {
            _tempAADOwners.ObjectType = userType;
        }

        private async Task AddAADObjectOwnerAsync()
        {
            // A list left null is created at the first add, as the empty message promises.
            Owners ??= new List<AADObjectModel>();
            // The match uses the invariant culture and ignores case, so "ABC" and "abc" count as
            // duplicates. string.Equals treats two nulls as equal, so a draft with no ObjectId
            // matches any stored owner whose ObjectId is also null.
            if (Owners.FirstOrDefault(i => string.Equals(i.ObjectId, _tempAADOwners.ObjectId, StringComparison.InvariantCultureIgnoreCase)) == null)
            {
                Owners.Add(_tempAADOwners);
                await OwnersChanged.InvokeAsync(true);
            }
            else
            {
                Snackbar.Add("Owner already added", Severity.Warning);
            }
            // A new draft is made whether the add succeeded or was rejected, so the text box
            // clears in both cases.
            _tempAADOwners = new AADObjectModel { ObjectType = "User" };
            StateHasChanged();
        }
        /// <summary>
        /// Each row's button passes its own instance, and Remove takes out the first element equal
        /// to it. The callback's receiver is this, so ComponentBase re-renders after the handler
        /// runs.
        /// </summary>
        protected async Task DeleteOwnerAsync(AADObjectModel aADObject)
        {
            Owners.Remove(aADObject);
            await OwnersChanged.InvokeAsync(true);
        }

        /// <summary>
        /// Sequence numbers are fixed literals tied to their source position so the diff can match
        /// frames between renders. The edit form uses 0–54, the read-only header 55–61 and the list
        /// 62–91. Keep them unique, and do not compute them at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsEdit)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mb-3");
                builder.OpenComponent<EditForm>(2);
                // The form is bound to the current draft, so after each add it receives the new
                // instance.
                builder.AddComponentParameter(3, "Model", _tempAADOwners);
                // The ChildContent fragment receives the EditContext but does not use it. Its
                // nested builder continues the same numbering.
                builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(editContext => form =>
                {
                    form.OpenElement(5, "div");
                    form.AddAttribute(6, "class", "row");

                    form.OpenElement(7, "div");
                    form.AddAttribute(8, "class", "col-sm-12 col-lg-4 col-md-4");
                    form.OpenElement(9, "div");
                    form.AddAttribute(10, "class", "form-group");
                    form.OpenComponent<MudTooltip>(11);
                    // The empty Text leaves the tooltip's content entirely to the TooltipContent
                    // fragment below.
                    form.AddComponentParameter(12, "Text", "");
                    form.AddComponentParameter(13, "Placement", Placement.Right);
                    form.AddAttribute(14, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenElement(15, "label");
                        tooltip.AddAttribute(16, "style", "margin-right: 5px;");
                        tooltip.AddContent(17, TitleLabel);
                        tooltip.CloseElement();
                        tooltip.AddMarkupContent(18, " <i class=\"fas fa-question-circle\"></i>");
                    }));
                    form.AddAttribute(19, "TooltipContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudText>(20);
                        tooltip.AddComponentParameter(21, "Typo", Typo.body2);
                        tooltip.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, TooltipText)));
                        tooltip.CloseComponent();
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(24, "\n                        ");
                    form.OpenElement(25, "div");
                    form.AddAttribute(26, "class", "row");
                    form.AddAttribute(27, "style", "margin-left:-10px");
                    form.OpenComponent<InputText>(28);
                    form.AddComponentParameter(29, "id", "DomainID");
                    form.AddComponentParameter(30, "class", "form-control");
                    form.AddComponentParameter(31, "Placeholder", PlaceHolder);
                    // These three parameters are what @bind-Value would normally supply.
                    // ValueChanged writes each edit into the draft, so Add reads the latest text.
                    // ValueExpression is needed by InputText to identify the bound field.
                    form.AddComponentParameter(32, "Value", _tempAADOwners.ObjectId);
                    form.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _tempAADOwners.ObjectId = value));
                    form.AddComponentParameter(34, "ValueExpression", (Expression<Func<string>>)(() => _tempAADOwners.ObjectId));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();

                    form.AddMarkupContent(35, "\n                ");
                    form.OpenElement(36, "div");
                    form.AddAttribute(37, "class", "col-sm-12 col-lg-4 col-md-4");
                    form.OpenComponent<GenericDropdownComponent>(38);
                    // A choice in the dropdown updates the draft's ObjectType, and DefaultValue
                    // shows the draft's current type on each render.
                    form.AddComponentParameter(39, "OptionSelected", EventCallback.Factory.Create<string>(this, UserTypeChanged));
                    form.AddComponentParameter(40, "DefaultValue", _tempAADOwners.ObjectType);
                    form.AddComponentParameter(41, "AvailableOptions", DropDownOptions);
                    form.AddComponentParameter(42, "Title", DropDownTitle);
                    form.CloseComponent();
                    form.CloseElement();

                    form.AddMarkupContent(43, "\n                ");
                    form.OpenElement(44, "div");
                    form.AddAttribute(45, "class", "col-sm-12 col-lg-4 col-md-4");
                    form.OpenElement(46, "div");
                    form.AddAttribute(47, "class", "form-group");
                    form.AddMarkupContent(48, "<label style=\"margin-right: 5px;\"></label>\n        \n                        ");
                    form.OpenElement(49, "div");
                    form.AddAttribute(50, "style", "margin:7px");
                    form.OpenElement(51, "button");
                    // Clicking calls AddAADObjectOwnerAsync with the draft as it stands.
                    form.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAADObjectOwnerAsync));
                    form.AddAttribute(53, "class", "btn btn-primary float-right");
                    form.AddContent(54, ButtonText);
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();

                    form.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<MudTooltip>(55);
                builder.AddComponentParameter(56, "Text", TooltipText);
                builder.AddComponentParameter(57, "Placement", Placement.Right);
                builder.AddAttribute(58, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenElement(59, "label");
                    tooltip.AddContent(60, TitleLabel);
                    tooltip.AddMarkupContent(61, " <i class=\"fas fa-question-circle\"></i>");
                    tooltip.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Both null and empty lists end the render here. In edit mode the form has already
            // been emitted above the message, so a first owner can still be added.
            if (Owners == null || !Owners.Any())
            {
                builder.OpenElement(62, "h4");
                builder.AddAttribute(63, "style", "color: firebrick");
                builder.AddContent(64, NoOwnersMessege);
                builder.CloseElement();
                return;
            }

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "style", "overflow-x:auto;");
            builder.OpenElement(67, "table");
            builder.AddAttribute(68, "class", "table");
            builder.OpenElement(69, "thead");
            builder.OpenElement(70, "tr");
            builder.AddMarkupContent(71, "<th style=\"min-width: 120px;\">Friendly Name</th>\n                    ");
            builder.AddMarkupContent(72, "<th>Object ID</th>\n                    ");
            builder.AddMarkupContent(73, "<th style=\"min-width: 105px;\">Object Type</th>");
            // The Delete header appears only in edit mode, which matches the extra cell each row
            // gets below.
            if (IsEdit)
            {
                builder.AddMarkupContent(74, "<th style=\"text-align:center;\">Delete</th>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(75, "\n            ");
            builder.OpenElement(76, "tbody");
            // Every row reuses sequence numbers 77–91, and rows carry no key, so the diff matches
            // rows by position.
            foreach (var aADObject in Owners)
            {
                builder.OpenElement(77, "tr");
                builder.OpenElement(78, "td");
                builder.AddContent(79, aADObject.FriendlyName);
                builder.CloseElement();
                builder.AddMarkupContent(80, "\n                        ");
                builder.OpenElement(81, "td");
                builder.AddContent(82, aADObject.ObjectId);
                builder.CloseElement();
                builder.AddMarkupContent(83, "\n                        ");
                builder.OpenElement(84, "td");
                builder.AddContent(85, aADObject.ObjectType);
                builder.CloseElement();
                if (IsEdit)
                {
                    builder.OpenElement(86, "td");
                    builder.AddAttribute(87, "style", "text-align:center;");
                    builder.OpenElement(88, "button");
                    // In C# each foreach iteration has its own aADObject variable, so each button
                    // captures and removes its own row's object.
                    builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => DeleteOwnerAsync(aADObject)));
                    builder.AddAttribute(90, "style", "border-width: 0px; background-color: transparent; margin: 10px; color:#E74D4D");
                    builder.AddMarkupContent(91, "<i class=\"far fa-trash-alt\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            // These close the tbody, the table and the scrolling div, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
