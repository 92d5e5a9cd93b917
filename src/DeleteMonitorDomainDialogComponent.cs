/*
 * Builds the confirmation dialog in code with RenderTreeBuilder instead of markup. The message and
 * the buttons go in as RenderFragment parameters of MudDialog. The buttons end the dialog through
 * the instance that MudBlazor cascades in, so the caller learns the choice only from the dialog's
 * result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace QuariVio.Components
{
    /// <summary>
    /// Asks to confirm that monitoring of DomainName stops, and of its sub-domains when SubDomains
    /// is set. Stop closes the dialog with a result, Cancel cancels it.
    /// </summary>
    public class DeleteMonitorDomainDialogComponent : ComponentBase
    {
        /// <summary>
        /// MudBlazor's dialog provider supplies this when the component is opened as a dialog, and
        /// Stop and Cancel both call it, so the component must be shown that way.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        [Parameter]
        public string DomainName { get; set; }
        [Parameter]
        public bool SubDomains { get; set; }

        /// <summary>
        /// A caller awaiting the dialog sees a result that is not cancelled, with data true, while
        /// Cancel gives a cancelled result.
        /// </summary>
        private void Stop() => MudDialog.Close(DialogResult.Ok(true));

        private void Cancel() => MudDialog.Cancel();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            // Sequence numbers are fixed per source position and unique across the nested
            // builders, so the renderer can match frames between renders.
            builder.AddComponentParameter(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddComponentParameter(3, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(4, "Are you sure you want to stop monitoring ");
                    text.AddContent(5, DomainName);
                    // Example: DomainName shop.example.com with SubDomains set reads "Are you sure
                    // you want to stop monitoring shop.example.com and its sub domains?".
                    if (SubDomains)
                    {
                        text.AddContent(6, " and its sub domains");
                    }
                    text.AddContent(7, "?");
                }));
                content.CloseComponent();
            }));
            builder.AddComponentParameter(8, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(9);
                actions.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddComponentParameter(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, "Cancel")));
                actions.CloseComponent();
                actions.OpenComponent<MudButton>(13);
                actions.AddComponentParameter(14, "Color", Color.Error);
                actions.AddComponentParameter(15, "Variant", Variant.Filled);
                actions.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Stop));
                actions.AddComponentParameter(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Stop")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
