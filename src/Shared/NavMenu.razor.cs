/*
 * Renders the side navigation: a top bar with a brand link and a toggler button, and a collapsible
 * list with a Componenten link and a Logout entry. collapseNavMenu starts true and is flipped both
 * by the toggler and by any click inside the list, so following a link collapses the menu again.
 * OnInitializedAsync captures the current user from the authentication state provider. Logout
 * signs out through LoginService, asks the provider for the state again and then navigates to the
 * login page.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using VelvoVel.Client.Services;

namespace VelvoVel.Client.Shared
{
    public class NavMenu : ComponentBase
    {
        /// <summary>
        /// Set only in OnInitializedAsync, so it keeps the user seen at initialization even if the
        /// authentication state changes later.
        /// </summary>
        private ClaimsPrincipal? user;

        #region css Classes
        /// <summary>
        /// Null while expanded, so the list's class attribute then becomes just " nav-scrollable".
        /// </summary>
        private string? NavMenuCssClass => collapseNavMenu ? "collapse" : null;
        #endregion
        #region showVisibility

        /// <summary>
        /// Flipped by ToggleShowMars and ToggleShowDalsano; both flags start false.
        /// </summary>
        private bool showMars = false;
        private bool showDalsano = false;
        /// <summary>
        /// Starts collapsed, and ToggleNavMenu is the only method that changes it.
        /// </summary>
        private bool collapseNavMenu = true;

        #endregion
        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; } = null!;
        [Inject] private LoginService LoginService { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "top-row ps-3 navbar navbar-dark");
            builder.AddAttribute(2, "b-p7z9x2po0h");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container-fluid");
            builder.AddAttribute(5, "b-p7z9x2po0h");
            // The brand link goes straight to mars/analyseformulier, a relative address resolved
            // against the base URI.
            builder.AddMarkupContent(6, "<a class=\"navbar-brand\" href=\"mars/analyseformulier\" b-p7z9x2po0h><img src=\"./favicon.png\" alt=\"ico\" width=\"32\" height=\"32\" b-p7z9x2po0h>GalveRel</a>\r\n        ");
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "title", "Navigation menu");
            builder.AddAttribute(9, "class", "navbar-toggler");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));
            builder.AddAttribute(11, "b-p7z9x2po0h");
            builder.AddMarkupContent(12, "<span class=\"navbar-toggler-icon\" b-p7z9x2po0h></span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n\r\n");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", NavMenuCssClass + " nav-scrollable");
            // The handler sits on the wrapper, so a click on any entry inside it also toggles
            // collapseNavMenu. When the menu is open, choosing an entry closes it.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));
            builder.AddAttribute(17, "b-p7z9x2po0h");
            builder.OpenElement(18, "nav");
            builder.AddAttribute(19, "class", "flex-column");
            builder.AddAttribute(20, "b-p7z9x2po0h");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "nav-item px3");
            builder.AddAttribute(23, "b-p7z9x2po0h");
            // NavLink adds the active class to its anchor when the current address matches its
            // href.
            builder.OpenComponent<NavLink>(24);
            builder.AddComponentParameter(25, "class", "nav-link");
            builder.AddComponentParameter(26, "href", "componenten");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(28, "<span class=\"menu-item\" b-p7z9x2po0h><img alt=\"component-icon\" src=\"./images/faucet.svg\" width=\"20\" height=\"20\" b-p7z9x2po0h>&nbsp;<b b-p7z9x2po0h>Componenten</b></span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n        \r\n\r\n        ");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "nav-item px3");
            builder.AddAttribute(32, "b-p7z9x2po0h");
            builder.OpenComponent<NavLink>(33);
            builder.AddComponentParameter(34, "class", "nav-link");
            // This NavLink has no href. The class and onclick values are extra parameters that
            // NavLink passes on to its anchor, so a click runs Logout.
            builder.AddComponentParameter(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(37, "<span class=\"menu-item\" b-p7z9x2po0h><img alt=\"logout-icon\" src=\"./images/no_accounts.svg\" width=\"20\" height=\"20\" b-p7z9x2po0h>&nbsp;<b b-p7z9x2po0h>Logout</b></span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            user = (await AuthStateProvider.GetAuthenticationStateAsync()).User;
        }


        /// <summary>
        /// Togglenavmenu functie die het mogelijk maakt om het navigatiemenu te openen en te sluiten
        /// </summary>
        private void ToggleNavMenu()
        {
            collapseNavMenu = !collapseNavMenu;
        }

        /// <summary>
        /// Logout asynchroon functie die de gebruiker uitlogt en naar de loginpagina stuurt
        /// </summary>
        private async Task Logout()
        {
            // Each step is awaited before the next: first sign-out, then the state is requested
            // again with its result discarded, and only then navigation.
            await LoginService.Logout();
            await AuthStateProvider.GetAuthenticationStateAsync();
            // forceLoad false keeps the navigation inside the running app instead of reloading it.
            NavigationManager.NavigateTo("login", forceLoad: false);
        }
        #region ToggleShowServices
        /// <summary>
        /// ToggleShowMars functie om de menu items van een dienst te verbergen of te laten zien
        /// </summary>
        private void ToggleShowMars()
        {
            showMars = !showMars;
        }
        /// <summary>
        /// ToggleShowDalsano functie om de menu items van een dienst te verbergen of te laten zien
        /// </summary>
        private void ToggleShowDalsano()
        {
            showDalsano = !showDalsano;
        }
        #endregion

    }
}
