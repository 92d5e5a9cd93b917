/*
 * Lets an admin edit one plan object supplied by the parent. A card header shows the plan name and
 * an Update Plan button, and an EditForm body binds the description and two string lists, features
 * and prices. Each list column has a text input that writes into a pending-text field, an Add
 * button that appends that text to the plan's list, and a delete button on each row that removes
 * the row by value. All edits change the PlanToEdit instance in place. Nothing reaches the server
 * until UpdatePlanAsync serializes the whole plan and posts it to one of two admin endpoints,
 * chosen by IsAzure.
 */
using BlazorApplicationInsights.Interfaces;
using BlazorApplicationInsights.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SSHCertificatesClientSide.Services;
using SSHManWeb.Shared.Models;
using System.Linq.Expressions;
using System.Text.Json;

namespace QuariVio.Components
{
    public class EditPlanComponent : ComponentBase
    {
        [Inject] NavigationManager _navigationManager { get; set; }
        [Inject] IApplicationInsights TelemetryClient { get; set; }
        [Inject] HTTPClientBackendService _httpService { get; set; }
        [Inject] ISnackbar Snackbar { get; set; }
        /// <summary>
        /// Must be set before the first render: BuildRenderTree reads PlanName at once, and the Add
        /// methods need both lists to be non-null even though the view tolerates a null list.
        /// </summary>
        [Parameter] public PlanModel PlanToEdit { get; set; }
        [Parameter] public bool IsAzure { get; set; }
        /// <summary>
        /// Pending text for the feature and price inputs. The onchange binders built in
        /// BuildListColumn write these fields, and AddFeature and AddPricing read them and then
        /// clear them.
        /// </summary>
        protected string _newFeature = string.Empty;
        protected string _newPricing = string.Empty;
        protected bool SendingToServer = false;

        protected void AddFeature()
        {
            // Blank or whitespace text is ignored. Duplicates are not checked, so the same text
            // can be added twice. Clearing the field empties the input on the next render, because
            // the input's value attribute is bound to it.
            if (!string.IsNullOrWhiteSpace(_newFeature))
            {
                PlanToEdit.PlanFeatures.Add(_newFeature);
                _newFeature = string.Empty;
            }
        }

        protected void DeleteFeature(string feature)
        {
            // List.Remove drops only the first element equal to the text. With two equal rows, one
            // click removes one of them and leaves the other.
            PlanToEdit.PlanFeatures.Remove(feature);
        }

        protected void AddPricing()
        {
            // Same rules as AddFeature, applied to the price list and its pending text.
            if (!string.IsNullOrWhiteSpace(_newPricing))
            {
                PlanToEdit.PlanPrices.Add(_newPricing);
                _newPricing = string.Empty;
            }
        }

        protected void DeletePricing(string pricing)
        {
            PlanToEdit.PlanPrices.Remove(pricing);
        }

        protected async Task UpdatePlanAsync()
        {
            try
            {
                APIResultModel result;
                // IsAzure only picks the endpoint. Both branches send the same JSON serialization
                // of the whole plan.
                if (IsAzure is true)
                {
                    result = await _httpService.PostToBackend(_navigationManager.BaseUri + "api/PapiAdmin/SetAzurePlan", JsonSerializer.Serialize(PlanToEdit));
                }
                else
                {
                    result = await _httpService.PostToBackend(_navigationManager.BaseUri + "api/PapiAdmin/SetStripePlan", JsonSerializer.Serialize(PlanToEdit));
                }
                // The outer Success means the backend call itself succeeded. Its Message then
                // holds a JSON APIResultModel, and that inner Success picks a success or error
                // snackbar. A failed outer result shows its own Message as an error.
                if(result.Success is true)
                {
                    var res = JsonSerializer.Deserialize<APIResultModel>(result.Message);
                    Snackbar.Add(res?.Message, res?.Success is true ? Severity.Success : Severity.Error);
                }
                else
                {
                    Snackbar.Add(result.Message, Severity.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here, including a malformed response body at Deserialize.
                // The user sees a generic message, and only the exception's message text is sent
                // to telemetry, wrapped in an Error.
                Snackbar.Add("Error contacting server.", Severity.Error);
                var error = new Error
                {
                    Name = "Error Updating plan",
                    Message = ex.Message
                };
                await TelemetryClient.TrackException(new ExceptionTelemetry
                {
                    Exception = error,
                    SeverityLevel = SeverityLevel.Error
                });
            }

           
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, so the renderer's diff can match frames between
            // renders. Changing them shifts how elements are matched.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mb-3");
            builder.AddAttribute(2, "style", "border-radius: 10px;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header");
            builder.AddAttribute(5, "style", "background-color: transparent;");
            builder.OpenElement(6, "h3");
            builder.AddAttribute(7, "style", "display:inline;font-family: 'Hind';font-weight: 600;font-size: 16pt;line-height: 45px;");
            builder.AddContent(8, PlanToEdit.PlanName);
            builder.CloseElement();
            builder.OpenElement(9, "button");
            // The callback is created with this as receiver, so the component re-renders after the
            // async update finishes. The button sits in the header, outside the EditForm, so
            // clicking it runs no form validation.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdatePlanAsync));
            builder.AddAttribute(11, "class", "btn btn-primary float-right");
            builder.AddContent(12, "Update Plan");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "card-body text-dark");
            builder.OpenComponent<EditForm>(15);
            builder.AddAttribute(16, "Model", PlanToEdit);
            // The EditContext is ignored, and the lambda returns BuildPlanForm as the fragment.
            // The form fields therefore render inside the EditForm's child content, with their own
            // sequence numbers starting at 0.
            builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => BuildPlanForm));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildPlanForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, "<label for=\"description\">Plan Description</label>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.OpenComponent<InputText>(5);
            builder.AddAttribute(6, "id", "description");
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "Placeholder", "Enter Plan Description");
            builder.AddAttribute(9, "Value", PlanToEdit.PlanDescription);
            // ValueChanged writes straight into the plan. ValueExpression is required by
            // InputText, which throws without it, and it lets the EditContext identify the field
            // as PlanDescription.
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PlanToEdit.PlanDescription = value));
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => PlanToEdit.PlanDescription));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row");
            // Each region gives one BuildListColumn call its own sequence-number space. Both
            // columns can then reuse numbers 0 to 35 without colliding in the diff.
            builder.OpenRegion(14);
            // The setter lambdas write the pending-text fields. The delete callbacks receive the
            // text of the clicked row.
            BuildListColumn(builder, "Features", "Enter Feature", _newFeature, value => _newFeature = value, AddFeature, "Add Feature",
                PlanToEdit.PlanFeatures, "Feature", "No Features Found please add Features", DeleteFeature);
            builder.CloseRegion();
            builder.OpenRegion(15);
            BuildListColumn(builder, "Prices", "Enter Price", _newPricing, value => _newPricing = value, AddPricing, "Add Price",
                PlanToEdit.PlanPrices, "Plan Prices", "No Plan Prices Found please add Plan Prices", DeletePricing);
            builder.CloseRegion();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one column: a label, then an input bound to a pending-text field with an Add
        /// button, then either the empty message or a table with a delete button on each item.
        /// </summary>
        private void BuildListColumn(RenderTreeBuilder builder, string label, string placeholder, string currentValue, Action<string> setValue,
            Action addItem, string addText, List<string> items, string header, string emptyMessage, Action<string> deleteItem)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", " col-sm-6 col-lg-6 col-md-6");
            builder.AddMarkupContent(2, $"<label>{label}</label>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "input-group mb-3");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "style", "margin-right: 0px;");
            builder.AddAttribute(7, "type", "text");
            builder.AddAttribute(8, "class", "form-control");
            builder.AddAttribute(9, "placeholder", placeholder);
            builder.AddAttribute(10, "aria-label", "Add Endpoint");
            builder.AddAttribute(11, "aria-describedby", "basic-addon2");
            // Manual two-way binding: value shows currentValue, onchange passes the typed text to
            // setValue, and SetUpdatesAttributeName tells the renderer that the event updates
            // value. The change event fires when the input loses focus, so clicking Add first
            // blurs the input and sets the pending field before the Add handler runs.
            builder.AddAttribute(12, "value", BindConverter.FormatValue(currentValue));
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, setValue, currentValue));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "input-group-append");
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, addItem));
            builder.AddAttribute(18, "style", "width:100%;border-top-left-radius: 0px !important;border-bottom-left-radius: 0px !important;font-size: 1rem;");
            builder.AddAttribute(19, "class", "btn btn-custom");
            builder.AddContent(20, addText);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // A null list is treated like an empty one and shows only the red message.
            if (items == null || items.Count <= 0)
            {
                builder.AddMarkupContent(21, $"<h4 style=\"color: firebrick\">{emptyMessage}</h4>");
            }
            else
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "style", "overflow-x:auto;");
                builder.OpenElement(24, "table");
                builder.AddAttribute(25, "class", "table");
                builder.AddMarkupContent(26, $"<thead><tr><th>{header}</th><th>Delete</th></tr></thead>");
                builder.OpenElement(27, "tbody");
                foreach (var item in items)
                {
                    builder.OpenElement(28, "tr");
                    builder.OpenElement(29, "td");
                    builder.AddContent(30, item);
                    builder.CloseElement();
                    builder.OpenElement(31, "td");
                    builder.OpenElement(32, "button");
                    // foreach gives each iteration a fresh variable, so each row's lambda deletes
                    // that row's own text. Rows share sequence numbers 28 to 35 and carry no key,
                    // so the diff matches them by position.
                    builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => deleteItem(item)));
                    builder.AddAttribute(34, "style", "border-width: 0px; background-color: transparent; margin: 10px; color:#E74D4D");
                    builder.AddMarkupContent(35, "<i class=\"far fa-trash-alt\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
