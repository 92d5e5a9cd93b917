/*
 * Displays one certificate's details as label/value rows in a grid, with each cell a MudText at
 * body1 size. OnParametersSet flattens the subject alternative names into one comma-joined string
 * before each render, and BuildRenderTree reads that string alongside the other Cert fields. A
 * missing Cert or a blank thumbprint short-circuits to a single error heading. The key size row
 * appears only when the size is positive.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using CTMon.Shared.Models;
using CTMon.Shared.ViewComponents;
using System.Linq;

namespace QuariVio.Components
{
    public class CertificateDetailsComponent : ComponentBase
    {
        /// <summary>
        /// Supplied by the parent and may be null, in which case only the error heading renders.
        /// </summary>
        [Parameter]
        public CertificateDetailsModel Cert { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }
        [Inject]
        private ISnackbar Snackbar { get; set; }

        /// <summary>
        /// Runs whenever the parent passes parameters, so the joined names follow a newly supplied
        /// Cert before the render that shows it.
        /// </summary>
        protected override void OnParametersSet()
        {
            InitializeCert();
        }
        /// <summary>
        /// Cached display text for the Domains row. It is left unchanged when Cert is null, which
        /// has no visible effect because rendering then stops at the error heading.
        /// </summary>
        private string subjectAltNames = string.Empty;

        private void InitializeCert()
        {
            // Skipped when Cert is null, so the render that follows takes the error branch and
            // never reads the joined string.
            if (Cert != null)
            {
                subjectAltNames = string.Join(',',Cert.SubjectAltNames);
            }
        }
        /// <summary>
        /// Sequence numbers are fixed literals per position, which lets the renderer diff
        /// successive renders by matching positions. They must stay unique and unchanged when rows
        /// are edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // A certificate with a blank thumbprint counts as absent, so it shows the same message
            // as a null Cert.
            if (Cert == null || string.IsNullOrWhiteSpace(Cert.Thumbprint))
            {
                __builder.AddMarkupContent(0, "<h4 style=\"color: firebrick\">This endpoint did not have a valid SSL Certificate</h4>");
                // Returning here emits nothing else, which keeps every later row from
                // dereferencing a null Cert.
                return;
            }
            // Each row below follows one pattern: a row div holding a narrow label column
            // (col-lg-3) and a wider value column, both wrapping a MudText.
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "row");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "col-sm-6 col-lg-3 col-md-6");
            __builder.OpenComponent<MudText>(5);
            // Typo.body1 gives labels and values the same body text style.
            __builder.AddComponentParameter(6, "Typo", Typo.body1);
            // ChildContent is a RenderFragment lambda. It runs when MudText renders its content,
            // so Cert is read at that point and not when this line executes.
            __builder.AddAttribute(7, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(8, "<b>Subject Name</b>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            // This whitespace-only markup between the columns adds a text node but does not change
            // the grid.
            __builder.AddMarkupContent(9, "\n        ");
            __builder.OpenElement(10, "div");
            // The first value column is col-lg-6 while the later ones are col-lg-9, so on large
            // screens the subject name cell is narrower than the rest.
            __builder.AddAttribute(11, "class", "col-sm-6 col-lg-6 col-md-6");
            __builder.OpenComponent<MudText>(12);
            __builder.AddComponentParameter(13, "Typo", Typo.body1);
            __builder.AddAttribute(14, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // The subject name is added as text content, so any markup in it is encoded rather
                // than parsed.
                __builder2.AddContent(15, Cert.SubjectName);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\n    ");
            // From here on, each row is identical apart from its label text and the Cert field it
            // shows.
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "row");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "col-sm-6 col-lg-3 col-md-6");
            __builder.OpenComponent<MudText>(21);
            __builder.AddComponentParameter(22, "Typo", Typo.body1);
            __builder.AddAttribute(23, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(24, "<b>Domains</b>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(25, "\n        ");
            __builder.OpenElement(26, "div");
            __builder.AddAttribute(27, "class", "col-sm-6 col-lg-9 col-md-6");
            __builder.OpenComponent<MudText>(28);
            __builder.AddComponentParameter(29, "Typo", Typo.body1);
            __builder.AddAttribute(30, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // Shows the string prepared in InitializeCert rather than the raw list, so it
                // changes only after OnParametersSet runs again.
                __builder2.AddContent(31, subjectAltNames);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\n    ");
            __builder.OpenElement(33, "div");
            __builder.AddAttribute(34, "class", "row");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "col-sm-6 col-lg-3 col-md-6");
            __builder.OpenComponent<MudText>(37);
            __builder.AddComponentParameter(38, "Typo", Typo.body1);
            __builder.AddAttribute(39, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(40, "<b>Not Before</b>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(41, "\n        ");
            __builder.OpenElement(42, "div");
            __builder.AddAttribute(43, "class", "col-sm-6 col-lg-9 col-md-6");
            __builder.OpenComponent<MudText>(44);
            __builder.AddComponentParameter(45, "Typo", Typo.body1);
            __builder.AddAttribute(46, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // The Not Before row takes its value from Cert.CreateDate.
                __builder2.AddContent(47, Cert.CreateDate);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(48, "\n    ");
            __builder.OpenElement(49, "div");
            __builder.AddAttribute(50, "class", "row");
            __builder.OpenElement(51, "div");
            __builder.AddAttribute(52, "class", "col-sm-6 col-lg-3 col-md-6");
            __builder.OpenComponent<MudText>(53);
            __builder.AddComponentParameter(54, "Typo", Typo.body1);
            __builder.AddAttribute(55, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(56, "<b>Not After</b>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(57, "\n        ");
            __builder.OpenElement(58, "div");
            __builder.AddAttribute(59, "class", "col-sm-6 col-lg-9 col-md-6");
            __builder.OpenComponent<MudText>(60);
            __builder.AddComponentParameter(61, "Typo", Typo.body1);
            __builder.AddAttribute(62, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // The Not After row takes its value from Cert.ExpiryDate. Both dates appear
                // through AddContent's default string conversion with no explicit format.
                __builder2.AddContent(63, Cert.ExpiryDate);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(64, "\n    ");
            __builder.OpenElement(65, "div");
            __builder.AddAttribute(66, "class", "row");
            __builder.OpenElement(67, "div");
            __builder.AddAttribute(68, "class", "col-sm-6 col-lg-3 col-md-6");
            __builder.OpenComponent<MudText>(69);
            __builder.AddComponentParameter(70, "Typo", Typo.body1);
            __builder.AddAttribute(71, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(72, "<b>Thumbprint</b>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(73, "\n        ");
            __builder.OpenElement(74, "div");
            __builder.AddAttribute(75, "class", "col-sm-6 col-lg-9 col-md-6");
            __builder.OpenComponent<MudText>(76);
            __builder.AddComponentParameter(77, "Typo", Typo.body1);
            __builder.AddAttribute(78, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // Shown unformatted: this is the same thumbprint string that the check at the top
                // required to be non-blank.
                __builder2.AddContent(79, Cert.Thumbprint);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(80, "\n    ");
            __builder.OpenElement(81, "div");
            __builder.AddAttribute(82, "class", "row");
            __builder.OpenElement(83, "div");
            __builder.AddAttribute(84, "class", "col-sm-6 col-lg-3 col-md-6");
            __builder.OpenComponent<MudText>(85);
            __builder.AddComponentParameter(86, "Typo", Typo.body1);
            __builder.AddAttribute(87, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(88, "<b>Issuing CA</b>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(89, "\n        ");
            __builder.OpenElement(90, "div");
            __builder.AddAttribute(91, "class", "col-sm-6 col-lg-9 col-md-6");
            __builder.OpenComponent<MudText>(92);
            __builder.AddComponentParameter(93, "Typo", Typo.body1);
            __builder.AddAttribute(94, "ChildContent", (RenderFragment)((__builder2) =>
            {
                // Issuer and SignatureAlgorithm are written through as plain text with no lookup
                // or formatting.
                __builder2.AddContent(95, Cert.Issuer);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(96, "\n    ");
            __builder.OpenElement(97, "div");
            __builder.AddAttribute(98, "class", "row");
            __builder.OpenElement(99, "div");
            __builder.AddAttribute(100, "class", "col-sm-6 col-lg-3 col-md-6");
            __builder.OpenComponent<MudText>(101);
            __builder.AddComponentParameter(102, "Typo", Typo.body1);
            __builder.AddAttribute(103, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddMarkupContent(104, "<b>Signature Algorithm</b>");
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(105, "\n        ");
            __builder.OpenElement(106, "div");
            __builder.AddAttribute(107, "class", "col-sm-6 col-lg-9 col-md-6");
            __builder.OpenComponent<MudText>(108);
            __builder.AddComponentParameter(109, "Typo", Typo.body1);
            __builder.AddAttribute(110, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(111, Cert.SignatureAlgorithm);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            // A key size of zero or less hides the whole Key Size row, while a value such as 2048
            // renders a row showing 2048.
            if (Cert.KeySize > 0)
            {
                // This row uses its own sequence numbers, 112 to 126, so showing or hiding it
                // between renders does not shift the numbers of the rows above.
                __builder.OpenElement(112, "div");
                __builder.AddAttribute(113, "class", "row");
                __builder.OpenElement(114, "div");
                __builder.AddAttribute(115, "class", "col-sm-6 col-lg-3 col-md-6");
                __builder.OpenComponent<MudText>(116);
                __builder.AddComponentParameter(117, "Typo", Typo.body1);
                __builder.AddAttribute(118, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.AddMarkupContent(119, "<b>Key Size</b>");
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(120, "\n            ");
                __builder.OpenElement(121, "div");
                __builder.AddAttribute(122, "class", "col-sm-6 col-lg-9 col-md-6");
                __builder.OpenComponent<MudText>(123);
                __builder.AddComponentParameter(124, "Typo", Typo.body1);
                __builder.AddAttribute(125, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.AddContent(126, Cert.KeySize);
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
