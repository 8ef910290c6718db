using Microsoft.AspNetCore.Components;

namespace VelvoVel.Client.Shared.Components
{
    /// <summary>
    /// Dialog over the page with a title, body and footer. It renders nothing until Open is called.
    /// </summary>
    public partial class Popup
    {
        [Parameter] public string Width { get; set; } = "";
        [Parameter] public string BackgroundColor { get; set; } = "";
        [Parameter] public RenderFragment? Title { get; set; }
        [Parameter] public RenderFragment? Body { get; set; }
        [Parameter] public RenderFragment? Footer { get; set; }

        private bool isOpen = false;

        public void Open()
        {
            isOpen = true;
            StateHasChanged();
        }

        public void Close()
        {
            isOpen = false;
            StateHasChanged();
        }
    }
}
