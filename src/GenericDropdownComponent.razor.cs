/*
 * Wraps a MudSelect in a labelled dropdown whose items come from AvailableOptions and whose shown
 * value starts as DefaultValue. A pick runs OnOptionSelected, which stores the choice in
 * DefaultValue and then raises OptionSelected so the parent gets the new string.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace QuariVio.Components
{
    public class GenericDropdownComponent : ComponentBase
    {
        [Parameter]
        public EventCallback<string> OptionSelected { get; set; }
        [Parameter]
        public List<string> AvailableOptions { get; set; }
        [Parameter]
        public string DefaultValue { get; set; }
        [Parameter]
        public string Title { get; set; }

        protected Task OnOptionSelected(string s)
        {
            // Storing the choice locally keeps the select showing it when this component
            // re-renders. A later parent render passes its own DefaultValue again and overrides
            // it.
            DefaultValue = s;
            return OptionSelected.InvokeAsync(DefaultValue);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddContent(1, Title);
            builder.CloseElement();

            builder.OpenComponent<MudSelect<string>>(2);
            builder.AddAttribute(3, "Style", "margin-top: 0;");
            builder.AddAttribute(4, "Strict", true);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, OnOptionSelected));
            builder.AddAttribute(6, "Value", DefaultValue);
            builder.AddAttribute(7, "Variant", Variant.Outlined);
            builder.AddAttribute(8, "Format", "F2");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(options =>
            {
                // AvailableOptions must be non-null, or this loop throws. An empty list renders a
                // select with no items.
                foreach (var item in AvailableOptions)
                {
                    options.OpenComponent<MudSelectItem<string>>(10);
                    options.AddAttribute(11, "Value", item);
                    options.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, item)));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
