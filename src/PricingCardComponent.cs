/*
 * Renders one pricing card for a plan as a Blazor component, building its markup by hand in
 * BuildRenderTree. The parent supplies the plan to show, the currently selected plan and a
 * PlanSelected callback. Rendering compares the two plans' PlanID values and picks either the
 * highlighted or the plain header and button. Clicking the button sends this card's own plan back
 * to the parent through SelectPlanAsync. The card keeps no selection state of its own, so its
 * highlight changes only when the parent passes a new _selectedPlan and the card renders again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SSHManWeb.Shared.Models;
using System.Threading.Tasks;

namespace QuariVio.Components
{
    /// <summary>
    /// A ComponentBase subclass whose output comes entirely from the BuildRenderTree override. It
    /// has no Razor template, so every element, attribute and sequence number is written out in C#.
    /// </summary>
    public class PricingCardComponent : ComponentBase
    {
        // Icon drawn next to the plan name
        private const string PlanIconBody =
            "<rect width=\"40\" height=\"40\" rx=\"4\" fill=\"#0A8CE5\"></rect>\n" +
            "                        <path d=\"M19.9997 25.8333C13.093 25.8333 7.67969 22.4383 7.67969 18.0749C7.67969 13.7116 13.093 10.3049 19.9997 10.3049C26.9064 10.3049 32.308 13.7116 32.308 18.0749C32.308 22.4383 26.9064 25.8333 19.9997 25.8333ZM19.9997 12.0549C14.2714 12.0549 9.42969 14.8083 9.42969 18.0749C9.42969 21.3416 14.2714 24.1066 19.9997 24.1066C25.728 24.1066 30.558 21.3416 30.558 18.0749C30.558 14.8083 25.728 12.0549 19.9997 12.0549Z\" fill=\"white\"></path>\n" +
            "                        <path d=\"M19.9997 29.7065C13.1047 29.7065 7.69141 26.2881 7.69141 21.9248C7.69141 21.6927 7.78359 21.4702 7.94769 21.3061C8.11178 21.142 8.33434 21.0498 8.56641 21.0498C8.79847 21.0498 9.02103 21.142 9.18512 21.3061C9.34922 21.4702 9.44141 21.6927 9.44141 21.9248C9.44141 25.1915 14.2831 27.9565 19.9997 27.9565C25.7164 27.9565 30.4297 25.3081 30.5814 22.0648V21.9248C30.5814 21.6927 30.6736 21.4702 30.8377 21.3061C31.0018 21.142 31.2243 21.0498 31.4564 21.0498C31.6885 21.0498 31.911 21.142 32.0751 21.3061C32.2392 21.4702 32.3314 21.6927 32.3314 21.9248V22.1115C32.1214 26.3815 26.7197 29.7065 19.9997 29.7065Z\" fill=\"white\"></path>\n" +
            "                        <path d=\"M19.9991 22.6717C15.2274 22.6717 11.4824 20.595 11.4824 18.005C11.4824 15.415 15.2274 13.3384 19.9991 13.3384C24.7708 13.3384 28.5041 15.415 28.5041 18.005C28.5041 20.595 24.7708 22.6717 19.9991 22.6717ZM19.9991 14.995C16.0091 14.995 13.2324 16.5584 13.2324 17.9584C13.2324 19.3584 16.0091 20.9217 19.9991 20.9217C23.9891 20.9217 26.7541 19.3584 26.7541 17.9584C26.7541 16.5584 23.8724 14.995 19.9991 14.995Z\" fill=\"white\"></path>\n" +
            "                        <path d=\"M8.55469 22.8C8.32356 22.7969 8.10275 22.7038 7.93931 22.5403C7.77587 22.3769 7.68271 22.1561 7.67969 21.925V18.075C7.67969 17.8429 7.77187 17.6203 7.93597 17.4562C8.10006 17.2921 8.32262 17.2 8.55469 17.2C8.78675 17.2 9.00931 17.2921 9.17341 17.4562C9.3375 17.6203 9.42969 17.8429 9.42969 18.075V21.925C9.42969 22.157 9.3375 22.3796 9.17341 22.5437C9.00931 22.7078 8.78675 22.8 8.55469 22.8Z\" fill=\"white\"></path>\n" +
            "                        <path d=\"M31.4326 22.9866C31.2015 22.9836 30.9807 22.8904 30.8172 22.727C30.6538 22.5636 30.5606 22.3427 30.5576 22.1116V18.075C30.5576 17.8429 30.6498 17.6203 30.8139 17.4562C30.978 17.2921 31.2006 17.2 31.4326 17.2C31.6647 17.2 31.8872 17.2921 32.0513 17.4562C32.2154 17.6203 32.3076 17.8429 32.3076 18.075V22.1116C32.3076 22.2265 32.285 22.3403 32.241 22.4465C32.197 22.5526 32.1326 22.6491 32.0513 22.7303C31.9701 22.8116 31.8736 22.876 31.7675 22.92C31.6613 22.964 31.5475 22.9866 31.4326 22.9866Z\" fill=\"white\"></path></svg>";

        /// <summary>
        /// All three icon strings are const, so the concatenation happens at compile time.
        /// PlanIconBody carries the closing svg tag, so each variant supplies only its own opening
        /// tag. This one has just a margin and is used in the selected header.
        /// </summary>
        private const string SelectedPlanIcon =
            "<svg width=\"40\" height=\"40\" viewBox=\"0 0 40 40\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\" style=\"margin:13px\">" +
            PlanIconBody + "\n\n                    ";

        /// <summary>
        /// Same icon body as SelectedPlanIcon, but the opening svg tag adds a box-shadow; used in
        /// the header of cards that are not selected.
        /// </summary>
        private const string PlanIcon =
            "<svg width=\"40\" height=\"40\" viewBox=\"0 0 40 40\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\" style=\"\n" +
            "                        box-shadow: 0px 4px 12px rgba(159, 173, 207, 0.32), 4px 0px 12px rgba(159, 173, 207, 0.32); margin:13px\">" +
            PlanIconBody + "\n                    ";

        /// <summary>
        /// A complete standalone svg, opening tag through closing tag, inserted once in front of
        /// every price row.
        /// </summary>
        private const string PriceIcon =
            "<svg width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\" style=\"margin-right: 10px;\"><rect width=\"24\" height=\"24\" rx=\"4\" fill=\"#60D2AE\"></rect>\n" +
            "                            <path d=\"M14.244 8.248V9.712C13.644 9.352 13.004 9.172 12.324 9.172C11.948 9.172 11.652 9.256 11.436 9.424C11.228 9.592 11.124 9.808 11.124 10.072C11.124 10.216 11.156 10.348 11.22 10.468C11.292 10.58 11.408 10.692 11.568 10.804C11.728 10.908 11.868 10.992 11.988 11.056C12.116 11.12 12.304 11.208 12.552 11.32C12.856 11.456 13.108 11.58 13.308 11.692C13.508 11.804 13.72 11.956 13.944 12.148C14.176 12.332 14.348 12.56 14.46 12.832C14.572 13.096 14.628 13.396 14.628 13.732C14.628 14.356 14.428 14.876 14.028 15.292C13.636 15.7 13.104 15.952 12.432 16.048V17.38H11.22V16.06C10.556 15.996 10 15.836 9.552 15.58V14.032C10.24 14.528 10.992 14.776 11.808 14.776C12.176 14.776 12.472 14.688 12.696 14.512C12.92 14.328 13.032 14.084 13.032 13.78C13.032 13.692 13.016 13.612 12.984 13.54C12.96 13.46 12.928 13.392 12.888 13.336C12.856 13.272 12.8 13.208 12.72 13.144C12.64 13.08 12.572 13.028 12.516 12.988C12.46 12.948 12.368 12.896 12.24 12.832C12.12 12.768 12.028 12.724 11.964 12.7C11.9 12.668 11.788 12.62 11.628 12.556C11.468 12.484 11.356 12.432 11.292 12.4C10.74 12.144 10.3 11.848 9.972 11.512C9.652 11.176 9.492 10.716 9.492 10.132C9.492 9.508 9.7 8.996 10.116 8.596C10.532 8.196 11.096 7.956 11.808 7.876V6.556H13.032V7.9C13.496 7.964 13.9 8.08 14.244 8.248Z\" fill=\"white\"></path></svg>\n" +
            "                        ";

        // Parameters to receive the selected plan and the current plan
        [Parameter]
        public PlanModel _selectedPlan { get; set; }

        /// <summary>
        /// Required in practice: BuildRenderTree reads _plan.PlanID, PlanName, PlanDescription,
        /// PlanFeatures and PlanPrices without null checks. A null plan, or null feature or price
        /// collections, would throw during rendering.
        /// </summary>
        [Parameter]
        public PlanModel _plan { get; set; }

        // Event callback to notify the parent component about the selection change
        [Parameter]
        public EventCallback<PlanModel> PlanSelected { get; set; }

        // Method to handle plan selection
        protected async Task SelectPlanAsync(PlanModel plan)
        {
            // Invoke the event callback with the selected plan
            await PlanSelected.InvokeAsync(plan);
        }

        /// <summary>
        /// The integer passed to each builder call is a sequence number the renderer uses to match
        /// output between renders. The numbers must stay fixed per call site. The selected and
        /// unselected branches use separate ranges (5–13 against 14–22, 42–46 against 47–51), so
        /// toggling selection replaces those subtrees rather than patching them. Loop bodies reuse
        /// the same numbers on every iteration and supply no keys, so list items are matched by
        /// position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The null-conditional check yields false when no plan is selected yet (_selectedPlan
            // null) or its PlanID is null, which keeps the Equals call from throwing. For example,
            // if the selected plan and this plan both carry the same PlanID, the card renders as
            // selected.
            bool isSelected = _selectedPlan?.PlanID != null && _selectedPlan.PlanID.Equals(_plan.PlanID);

            // The outer card div and its card-body div are opened here and stay open until the two
            // CloseElement calls at the end. Every OpenElement in between must be matched by a
            // CloseElement in the same branch or loop iteration.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mb-3");
            builder.AddAttribute(2, "style", "border-radius: 10px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-body");

            // Plan header
            if (isSelected)
            {
                // Selected header: a dark background with white text, using the icon without the
                // shadow.
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "box");
                builder.AddAttribute(7, "style", "background-color: #253856; color: white; border-radius: 8px; box-shadow: none; padding: 5px 8px 5px 9px");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "row");
                // AddMarkupContent inserts the string as raw HTML, unlike AddContent below, which
                // encodes the plan name as text.
                builder.AddMarkupContent(10, SelectedPlanIcon);
                builder.OpenElement(11, "h3");
                builder.AddAttribute(12, "style", "display: inline-flex; font-family: 'Hind'; font-weight: 600; font-size: 20px; line-height: 30px; padding-top: 21px;");
                builder.AddContent(13, _plan.PlanName);
                // Closes the h3, then the row div, then the header box, innermost first.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Unselected header: the same structure as the selected branch, but with a light
                // tinted background and the shadowed icon. It has its own sequence numbers.
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "box");
                builder.AddAttribute(16, "style", "background-color: rgba(10, 140, 229, 0.07); border-radius: 8px; box-shadow: none; padding: 5px 8px 5px 9px");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "row");
                builder.AddMarkupContent(19, PlanIcon);
                builder.OpenElement(20, "h3");
                builder.AddAttribute(21, "style", "display: inline-flex; font-family: 'Hind'; font-weight: 600; font-size: 20px; line-height: 30px; padding-top: 21px;");
                builder.AddContent(22, _plan.PlanName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Plan description
            builder.OpenElement(23, "div");
            // The description box is shown for every card regardless of selection. Its style
            // string keeps an embedded newline, which browsers treat as whitespace inside the
            // style.
            builder.AddAttribute(24, "class", "box");
            builder.AddAttribute(25, "style", "background-color: rgba(10, 140, 229, 0.07); border-radius: 4px; box-shadow: none;\n        margin-top: 15px; margin-bottom: 15px; color: #0A8CE5; font-size: 14px; text-align: center; padding: 10px 8px 10px 9px;");
            builder.OpenElement(26, "span");
            // AddContent encodes the description, so any HTML inside it is shown as literal text.
            builder.AddContent(27, _plan.PlanDescription);
            builder.CloseElement();
            builder.CloseElement();
            // Adds only whitespace text between the description box and the feature list.
            builder.AddMarkupContent(28, "\n            ");

            // Plan features
            builder.OpenElement(29, "ol");
            // Produces one li per feature in collection order. An empty collection leaves an empty
            // ol. Each li reuses sequence numbers 30–31 on every pass.
            foreach (string feature in _plan.PlanFeatures)
            {
                builder.OpenElement(30, "li");
                builder.AddContent(31, feature);
                builder.CloseElement();
            }
            builder.CloseElement();
            // Raw markup that adds a horizontal rule separating the features from the prices.
            builder.AddMarkupContent(32, "\n        <hr>");

            // Plan prices
            foreach (string price in _plan.PlanPrices)
            {
                // One tinted row per price string, shown exactly as supplied with no formatting or
                // parsing. An empty PlanPrices renders no rows and goes straight to the button.
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "box");
                builder.AddAttribute(35, "style", "background-color: rgba(96, 201, 174, 0.07); box-shadow: none;margin-bottom:10px");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "row");
                builder.AddMarkupContent(38, PriceIcon);
                builder.OpenElement(39, "span");
                builder.AddAttribute(40, "style", "margin-top: 3px;");
                // Encoded as plain text, like the feature and plan name strings.
                builder.AddContent(41, price);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Selection button
            if (isSelected)
            {
                // Selected button: dark styling with a check-mark label. It still raises
                // PlanSelected, so the parent receives the already-selected plan again.
                builder.OpenElement(42, "button");
                builder.AddAttribute(43, "class", "btn btn-primary");
                builder.AddAttribute(44, "style", "width: 100%; background-color: #253856; border-color: #253856;\n                border-radius: 4px !important; margin-top: 7px;");
                // The Factory.Create call passes this as the receiver, so ComponentBase re-renders
                // this card after the handler completes. The lambda ignores the mouse event
                // arguments and sends the card's own _plan.
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => SelectPlanAsync(_plan)));
                // Raw markup, so the i element is rendered as an element, not as text; the fas
                // fa-check classes rely on an icon stylesheet loaded elsewhere on the page.
                builder.AddMarkupContent(46, "<i class=\"fas fa-check\"></i>  Selected Plan");
                builder.CloseElement();
            }
            else
            {
                // Unselected button: default primary colour with a drop shadow. It wires the same
                // callback as the selected branch.
                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "class", "btn btn-primary");
                builder.AddAttribute(49, "style", "width: 100%;\n                box-shadow: 0px 12px 12px rgba(159, 173, 207, 0.32), 12px 0px 12px rgba(159, 173, 207, 0.32);\n                border-radius: 4px !important; margin-top: 7px;");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => SelectPlanAsync(_plan)));
                // Plain text label, encoded by AddContent.
                builder.AddContent(51, "Select Plan");
                builder.CloseElement();
            }

            // Closes card-body, then the outer card div, balancing the two opens at the top.
            builder.CloseElement();
            builder.CloseElement();
        }
    }

}
