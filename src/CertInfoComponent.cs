/*
 * Renders one certificate chain as a card: the subject name in the header, then the validity
 * range, the subject alternative names one per line, and the issuing CAs as a stepped list.
 * OnInitialized fills a table of indent widths once, and BuildRenderTree picks from it by each CA
 * row's position, so the table must exist before the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CTMon.Shared.Models;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

namespace QuariVio.Components
{
    public  class CertInfoComponent : ComponentBase
    {
        [Parameter]
        public DBDomainChainModel Certificate { get; set; }

        /// <summary>
        /// Holds CSS margin values indexed by CA row position. It has seven entries, so the CA list
        /// must hold at most seven items for the lookup in BuildRenderTree to succeed.
        /// </summary>
        List<string> _indent;


        protected override void OnInitialized()
        {
            _indent = new List<string>();
            for(int i=0;i<7;i++)
            {
                // The digit is placed before "0px", so i=0 gives "00px", i=1 gives "10px" and i=6
                // gives "60px".
                string indent = $"{i}0px";
                _indent.Add(indent);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "card box p-0 mb-4");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "card-header  p-2 pl-5");
            __builder.AddAttribute(4, "id", "faqhead1");
            __builder.OpenElement(5, "h4");
            __builder.AddAttribute(6, "style", "margin-top: 8px;margin-bottom: .5rem;");
            // Certificate must be set before the first render, because every field below is read
            // from it directly with no null check.
            __builder.AddContent(7, Certificate.SubjectName);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\n    ");
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "id", "faq1");
            __builder.AddAttribute(11, "class", "collapse show");
            __builder.AddAttribute(12, "aria-labelledby", "faqhead1");
            __builder.AddAttribute(13, "data-parent", "#faq");
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "card-body");
            __builder.AddAttribute(16, "style", "padding:10px");
            __builder.AddMarkupContent(17,"<h6>Valid Dates</h6>\n            <i style=\"margin-left:5px;margin-right: 2px;\" class=\"far fa-calendar-alt\"></i>");
            __builder.AddContent(18, Certificate.NotBefore);
            __builder.AddContent(19, " - ");
            __builder.AddContent(20, Certificate.NotAfter);
            __builder.AddMarkupContent(21, "\n            ");
            __builder.AddMarkupContent(22, "<h6 style=\"margin-top:10px\">Subject Names</h6>");
            // Each SAN emits an icon, the name and a line break. Reusing sequence numbers 23 to 25
            // inside the loop is how the render tree marks repeated content.
            foreach(var i in Certificate.SANs)
            {
                __builder.AddMarkupContent(23, "<i style=\"margin-left:5px;margin-right: 2px;\" class=\"fas fa-at\"></i>");
                __builder.AddContent(24, i);
                __builder.AddMarkupContent(25, " <br>");
            }
            __builder.AddMarkupContent(26, "<h6 style=\"margin-top:10px\">CAs</h6>");
            // The chain is shown reversed, read from the end of the caller's list without
            // reordering it, so every render shows the same order. Each row's position selects
            // its indent, so the first row is flush left and later ones step right by 10px.
            for (int i=0;i<Certificate.CAs.Count;i++)
            {
                __builder.OpenElement(27, "div");
                __builder.AddAttribute(28, "style", "margin-left:"+_indent[i]);
                __builder.AddMarkupContent(29, "<i style=\"margin-left:5px;\" class=\"fas fa-sitemap\"></i> ");
                // With three CAs, row 0 shows CAs[2] at 00px and row 2 shows CAs[0] at 20px.
                __builder.AddContent(30, Certificate.CAs[Certificate.CAs.Count - 1 - i].Name);
                __builder.AddMarkupContent(31, " <br>");
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
