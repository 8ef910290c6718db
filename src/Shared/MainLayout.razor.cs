/*
 * Lays out every page through an AuthorizeView. For a signed-in user it shows a sidebar holding
 * NavMenu, a top bar with a menu button, the page body and a footer with the version string. For a
 * signed-out user it shows only title bars, the body and a footer. The sidebar's visibility lives
 * in menuHidden, which the menu button flips. On initialization the component stores the first
 * path segment of the current address in page, and it navigates to the application root when the
 * user is not authenticated.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace VelvoVel.Client.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; } = null!;
        private string page { get; set; } = "";
        /// <summary>
        /// Shown in the footer's version element, and only in the signed-in layout.
        /// </summary>
        private string version = "V1.3.1";

        /// <summary>
        /// False shows the sidebar; true adds the hide class to it.
        /// </summary>
        private bool menuHidden = false;
        private void menuToggler()
        {
            menuHidden = !menuHidden;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "b-f5vk6togx8");
            // AuthorizeView renders either Authorized or NotAuthorized, depending on the current
            // authentication state. Both fragments render Body, so page content appears either
            // way, and their context argument is not used.
            builder.OpenComponent<AuthorizeView>(3);
            builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
            {
                authorized.OpenElement(5, "div");
                // The concatenation gives "sidebar hide" when hidden and "sidebar " otherwise.
                authorized.AddAttribute(6, "class", "sidebar " + (menuHidden ? "hide" : ""));
                authorized.AddAttribute(7, "b-f5vk6togx8");
                authorized.OpenComponent<NavMenu>(8);
                authorized.CloseComponent();
                authorized.CloseElement();
                authorized.AddMarkupContent(9, "\r\n            ");
                authorized.OpenElement(10, "main");
                authorized.AddAttribute(11, "b-f5vk6togx8");
                authorized.OpenElement(12, "div");
                authorized.AddAttribute(13, "class", "top-row px-4");
                authorized.AddAttribute(14, "b-f5vk6togx8");
                authorized.OpenElement(15, "img");
                authorized.AddAttribute(16, "alt", "menu");
                authorized.AddAttribute(17, "src", "./images/menu_white.svg");
                authorized.AddAttribute(18, "id", "menu-button");
                // A click flips menuHidden, and the event callback then re-renders the layout so
                // the new sidebar class is applied.
                authorized.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, menuToggler));
                authorized.AddAttribute(20, "b-f5vk6togx8");
                authorized.CloseElement();
                authorized.AddMarkupContent(21, "\r\n\r\n\r\n                    ");
                authorized.AddMarkupContent(22, "<div class=\"navbar-title\" b-f5vk6togx8>GalveRel waterzuivering</div>");
                authorized.CloseElement();
                authorized.AddMarkupContent(23, "\r\n                \r\n\r\n                ");
                authorized.OpenElement(24, "article");
                authorized.AddAttribute(25, "class", "content px-4");
                authorized.AddAttribute(26, "b-f5vk6togx8");
                authorized.AddContent(27, Body);
                authorized.CloseElement();
                authorized.AddMarkupContent(28, "\r\n\r\n                ");
                authorized.OpenElement(29, "footer");
                authorized.AddAttribute(30, "b-f5vk6togx8");
                authorized.AddMarkupContent(31, "<div b-f5vk6togx8>\r\n                &#169; GalveRel B.V. 2024\r\n            </div>\r\n                    \r\n                    ");
                authorized.OpenElement(32, "div");
                authorized.AddAttribute(33, "id", "version");
                authorized.AddAttribute(34, "b-f5vk6togx8");
                authorized.AddContent(35, version);
                authorized.CloseElement();
                authorized.CloseElement();
                authorized.CloseElement();
            }));
            // The signed-out shell has no sidebar and no menu button, and it renders the title
            // twice: once in the top row and once in the navbar-mobile block. Its sequence numbers
            // continue from those of Authorized, so none repeat.
            builder.AddAttribute(36, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized =>
            {
                notAuthorized.OpenElement(37, "main");
                notAuthorized.AddAttribute(38, "b-f5vk6togx8");
                notAuthorized.AddMarkupContent(39, "<div class=\"top-row px-4\" b-f5vk6togx8><div class=\"navbar-title\" b-f5vk6togx8>GalveRel waterzuivering</div></div>\r\n        ");
                notAuthorized.AddMarkupContent(40, "<div class=\"px-4 navbar-mobile\" b-f5vk6togx8><div class=\"navbar-title\" b-f5vk6togx8>GalveRel waterzuivering</div></div>\r\n\r\n        ");
                notAuthorized.OpenElement(41, "article");
                notAuthorized.AddAttribute(42, "class", "content px-4");
                notAuthorized.AddAttribute(43, "b-f5vk6togx8");
                notAuthorized.AddContent(44, Body);
                notAuthorized.CloseElement();
                notAuthorized.AddMarkupContent(45, "\r\n\r\n        ");
                notAuthorized.AddMarkupContent(46, "<footer b-f5vk6togx8>\r\n            &#169; GalveRel B.V. 2024\r\n        </footer>");
                notAuthorized.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Collapsing "//" leaves the scheme as part 0 and the host as part 1, so part 2 is the
            // first path segment; a path starting /mars/analyseformulier yields mars. An address
            // with nothing after the host and no trailing slash has only two parts, and the index
            // then throws.
            page = NavigationManager.Uri.Replace("//", "/").Split("/")[2];
            ClaimsPrincipal user = (await AuthStateProvider.GetAuthenticationStateAsync()).User;
            // A null Identity counts as not authenticated.
            if (!(user.Identity?.IsAuthenticated ?? false))
            {
                // The empty relative address resolves to the base URI, and forceLoad false keeps
                // this a client-side navigation without reloading the app.
                NavigationManager.NavigateTo("", forceLoad: false, replace: false);
            }
        }
    }
}
