/*
 * Renders a pager for a QuickGrid: the total item count, first/previous/next/last buttons and a
 * "Pagina x van y" label, all read from a PaginationState that the parent shares with the grid.
 * Button clicks call SetCurrentPageIndexAsync on that shared state, and the grid follows it. The
 * component subscribes to TotalItemCountChanged in OnInitializedAsync so that a count arriving
 * later re-renders it, and it unsubscribes in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.QuickGrid;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace VelvoVel.Client.Shared.Components
{
    public class CustomPaginator : ComponentBase, IDisposable
    {
        /// <summary>
        /// The parent must supply this. The default! initializer only silences the nullable
        /// warning, so a missing value fails with a NullReferenceException at the subscription in
        /// OnInitializedAsync.
        /// </summary>
        [Parameter] public PaginationState PaginationState { get; set; } = default!;
        private string totalItems = "unknown";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants, one per source position, so the renderer can
            // diff successive renders. They must stay unique and in order when elements are added.
            // The valueless scope attribute on each element matches the component's isolated
            // stylesheet.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.AddAttribute(2, "id", "componentColumn");
            builder.AddAttribute(3, "b-h2a5mm99v5");
            builder.OpenElement(4, "b");
            builder.AddAttribute(5, "b-h2a5mm99v5");
            // TotalItemCount is null until the grid has loaded data, and until then it renders as
            // empty text.
            builder.AddContent(6, PaginationState.TotalItemCount);
            builder.CloseElement();
            builder.AddMarkupContent(7, " componenten\r\n");
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col");
            builder.AddAttribute(11, "id", "pageColumn");
            builder.AddAttribute(12, "b-h2a5mm99v5");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "id", "pageColumnContent");
            builder.AddAttribute(15, "b-h2a5mm99v5");

            builder.OpenElement(16, "button");
            // Disabled on the first page (index 0), which also keeps ToBackPage from asking for
            // index -1.
            builder.AddAttribute(17, "disabled", PaginationState.CurrentPageIndex == 0);
            // Creating the callback with this as its receiver makes the component re-render once
            // the handler's task completes.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToFirstPage));
            builder.AddAttribute(19, "class", "pageButton");
            builder.AddAttribute(20, "b-h2a5mm99v5");
            builder.AddMarkupContent(21, "<img src=\"./images/first_page.svg\" alt=\"first_page\" b-h2a5mm99v5>");
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n        ");

            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "disabled", PaginationState.CurrentPageIndex == 0);
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToBackPage));
            builder.AddAttribute(26, "class", "pageButton");
            builder.AddAttribute(27, "b-h2a5mm99v5");
            builder.AddMarkupContent(28, "<img src=\"./images/chevron_left.svg\" alt=\"chevron_left\" width=\"24\" height=\"24\" b-h2a5mm99v5>");
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n\r\n        ");

            builder.OpenElement(30, "span");
            builder.AddAttribute(31, "b-h2a5mm99v5");
            builder.AddContent(32, "Pagina ");
            builder.OpenElement(33, "b");
            builder.AddAttribute(34, "b-h2a5mm99v5");
            // The page index is zero-based, so index 0 is shown as Pagina 1.
            builder.AddContent(35, PaginationState.CurrentPageIndex + 1);
            builder.CloseElement();
            builder.AddContent(36, " van ");
            builder.OpenElement(37, "b");
            builder.AddAttribute(38, "b-h2a5mm99v5");
            // LastPageIndex is null until the count is known, so null + 1 stays null and renders
            // empty. With 45 items and 10 per page it is 44 / 10 = 4, and the label reads van 5.
            builder.AddContent(39, PaginationState.LastPageIndex + 1);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n\r\n        ");

            builder.OpenElement(41, "button");
            // Comparing an int with a null int? gives false, so before the count arrives the next
            // and last buttons stay enabled.
            builder.AddAttribute(42, "disabled", PaginationState.CurrentPageIndex == PaginationState.LastPageIndex);
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToNextPage));
            builder.AddAttribute(44, "class", "pageButton");
            builder.AddAttribute(45, "b-h2a5mm99v5");
            builder.AddMarkupContent(46, "<img src=\"./images/chevron_right.svg\" alt=\"chevron_right\" width=\"24\" height=\"24\" b-h2a5mm99v5>");
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n        ");

            builder.OpenElement(48, "button");
            builder.AddAttribute(49, "disabled", PaginationState.CurrentPageIndex == PaginationState.LastPageIndex);
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToLastPage));
            builder.AddAttribute(51, "class", "pageButton");
            builder.AddAttribute(52, "b-h2a5mm99v5");
            builder.AddMarkupContent(53, "<img src=\"./images/last_page.svg\" alt=\"last_page\" b-h2a5mm99v5>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The grid updates the total count after loading data, and that change does not
            // re-render this component by itself. Re-rendering on the event keeps the count and
            // button states current. The handler is removed again in Dispose.
            PaginationState.TotalItemCountChanged += OnTotalItemCountChanged;
        }

        /// <summary>
        /// The sender and the new count are ignored. StateHasChanged only schedules a re-render,
        /// which reads the fresh values from PaginationState.
        /// </summary>
        private void OnTotalItemCountChanged(object? sender, int? eventArgs) => StateHasChanged();

        /// <summary>
        /// Detaching the handler stops the event from calling StateHasChanged on a component that
        /// has already left the render tree.
        /// </summary>
        public void Dispose() => PaginationState.TotalItemCountChanged -= OnTotalItemCountChanged;
        /// <summary>
        /// To first page van de paginator
        /// </summary>
        private async Task ToFirstPage() => await PaginationState.SetCurrentPageIndexAsync(0);
        /// <summary>
        /// To back page van de paginator
        /// </summary>
        private async Task ToBackPage() => await PaginationState.SetCurrentPageIndexAsync(PaginationState.CurrentPageIndex - 1);
        /// <summary>
        /// To next page van de paginator
        /// </summary>
        private async Task ToNextPage() => await PaginationState.SetCurrentPageIndexAsync(PaginationState.CurrentPageIndex + 1);
        /// <summary>
        /// To last page van de paginator
        /// </summary>
        private async Task ToLastPage()
        {
            // While the count is unknown there is no last page, so the click does nothing.
            if (PaginationState.LastPageIndex.HasValue)
            {
                await PaginationState.SetCurrentPageIndexAsync((int)PaginationState.LastPageIndex);
            }
        }
    }
}
