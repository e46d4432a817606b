/*
 * Routable page that wraps the item stock view in a container div and passes it the ViewOnDesk
 * flag read from the query string.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace zenlaFen.Pages.Reports
{
    [Route("/itemstockX")]
    public class RptItemStock : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container");
            __builder.OpenElement(2, "ItemStockView");
            __builder.AddAttribute(3, "ViewOnDesk", ViewOnDesk);
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Filled from the query string; stays false when the key is absent.
        /// </summary>
        [Parameter, SupplyParameterFromQuery]
        public bool ViewOnDesk { get; set; } = false;
    }
}
