// Stand-in for Blazored.Typeahead (not served here): a text input that asks SearchMethod with the
// typed text, lists the results through ResultTemplate, and raises ValueChanged with the one chosen.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazored.Typeahead
{
    public class BlazoredTypeahead<TItem, TValue> : ComponentBase
    {
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public Func<string, Task<IEnumerable<TItem>>> SearchMethod { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public RenderFragment<TValue> SelectedTemplate { get; set; }
        [Parameter] public RenderFragment<TItem> ResultTemplate { get; set; }

        private string _searchText = string.Empty;
        private List<TItem> _results = new List<TItem>();

        private async Task SearchAsync(ChangeEventArgs e)
        {
            _searchText = e.Value?.ToString() ?? string.Empty;
            // Searches on every input event with no delay, while Blazored.Typeahead waits out a
            // debounce before calling SearchMethod.
            _results = string.IsNullOrWhiteSpace(_searchText) ? new List<TItem>() : (await SearchMethod(_searchText)).ToList();
        }

        private async Task ChooseAsync(TItem item)
        {
            _searchText = string.Empty;
            _results = new List<TItem>();
            await ValueChanged.InvokeAsync((TValue)(object)item);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "blazored-typeahead");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "class", "form-control");
            builder.AddAttribute(4, "placeholder", Placeholder);
            // Value and SelectedTemplate are never read in this stub, so the chosen item is not
            // shown, unlike Blazored.Typeahead, which displays it through SelectedTemplate.
            builder.AddAttribute(5, "value", _searchText);
            builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, SearchAsync));
            builder.CloseElement();
            builder.OpenElement(7, "ul");
            builder.AddAttribute(8, "class", "list-group");
            foreach (var item in _results)
            {
                builder.OpenElement(9, "li");
                builder.AddAttribute(10, "class", "list-group-item list-group-item-action");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChooseAsync(item)));
                builder.AddContent(12, ResultTemplate, item);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
