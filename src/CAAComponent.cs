/*
 * Renders one red heading warning that the domain is not protected for restricted certificate
 * issuance. The Authenticated parameter picks the link: signed-in users get a relative link to the
 * in-app CAA page, and everyone else gets an external help page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using CTMon.Shared.Models;
using SSHCertificatesClientSide.Services;
using CTMon.Shared.ViewComponents;
using QuariVio;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using SSHCertificatesClientSide;
using System.Runtime.CompilerServices;

namespace QuariVio.Components
{
    public class CAAComponent : ComponentBase
    {
        [Parameter]
        public bool Authenticated
        {
            get;
            set;
        }

        [Parameter]
        public string Domain
        {
            get;
            set;
        }

        [Inject]
        private ISnackbar Snackbar { get; set; }

        [Inject]
        private NavigationManager NavigationManagerObj { get; set; }

        [Inject]
        private HTTPClientBackendService HttpService { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The two branches use distinct sequence numbers, 0 and 1, so the renderer treats them
            // as different content when Authenticated flips rather than patching one into the
            // other.
            if(Authenticated)
            {
                __builder.AddMarkupContent(0, "<h4 style=\"color:firebrick;margin-bottom:15px\">\n        Your domain is not protected for restricted certificate issuance <a href=\"CAA\">fix now</a></h4>");
            }
            else
            {
                __builder.AddMarkupContent(1, "<h4 style=\"color:firebrick;margin-bottom:15px\">\n        Your domain is not protected for restricted certificate issuance <a href=\"https://www.vendor.example/docs/ssl-monitoring/create-caa-record/\">learn more</a></h4>");
            }
        }
    }
}
