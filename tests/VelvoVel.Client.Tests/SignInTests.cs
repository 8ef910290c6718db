/*
 * Checks sign-in, sign-out and the two layouts through the rendered app against the in-process
 * server: the anonymous start page, a good and a wrong password, a gateway error with an HTML
 * body, component calls without a token, a user without a role, redirection of anonymous visitors,
 * and the menu toggles. Whether a token is present is read from the in-memory sessionStorage of
 * the base class.
 */
using System.Net;
using System.Text;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using VelvoVel.Client.Services;
using VelvoVel.Shared.Models;
using VelvoVel.Shared.Models.Users;

namespace VelvoVel.Client.Tests
{
    public class SignInTests : AppTestContext
    {
        [Fact]
        public void Start_ShowsTheSignInFormInTheAnonymousLayout()
        {
            // Rendered at / without a token, so the sign-in form shows in the layout that has no
            // sidebar.
            var app = RenderApp();

            app.WaitForElement("#username");
            Assert.NotNull(app.Find("#password"));
            Assert.Contains("GalveRel waterzuivering", app.Find(".navbar-title").TextContent);
            Assert.Empty(app.FindAll(".sidebar"));
            Assert.Contains("GalveRel B.V.", app.Find("footer").TextContent);
        }

        [Fact]
        public void SignIn_KeepsTheTokenAndOpensTheComponentsInTheSignedInLayout()
        {
            var app = SignedInApp();

            // After sign-in the app moves to /componenten and keeps the token under the key token
            // in sessionStorage; the sidebar belongs to the signed-in layout.
            Assert.EndsWith("/componenten", Url);
            Assert.True(storage.Items.ContainsKey("token"));
            Assert.NotNull(app.Find(".sidebar"));
            Assert.Equal("V1.3.1", app.Find("#version").TextContent);
        }

        [Fact]
        public void WrongPassword_LeavesNoTokenShowsTheRedTextAndStays()
        {
            var app = RenderApp();

            // The server answers a wrong password with 401 and error true, so nothing is stored
            // and the URL stays at the start page.
            SignIn(app, "beheerder@galverel.test", "fout");

            app.WaitForAssertion(() => Assert.Contains("Login niet geldig. Probeer opnieuw!", app.Markup));
            Assert.Empty(storage.Items);
            Assert.Equal("http://localhost/", Url);
            Assert.Empty(app.FindAll(".sidebar"));
        }

        [Fact]
        public void ServerErrorWithAnHtmlBody_ShowsTheRedTextAndStopsTheSpinner()
        {
            // Added after the base constructor's client, so this later registration is the one
            // resolved: every request, sign-in included, gets a 502 whose HTML body is not JSON,
            // and the page must still show the failure text and stop the spinner.
            Services.AddScoped(sp => new HttpClient(new BadGateway()) { BaseAddress = new Uri("http://localhost/") });
            var app = RenderApp();

            SignIn(app, "beheerder@galverel.test", "Beheer123!");

            app.WaitForAssertion(() => Assert.Contains("Login niet geldig. Probeer opnieuw!", app.Markup));
            Assert.Empty(app.FindAll(".login-spinner"));
            Assert.Empty(storage.Items);
        }

        [Fact]
        public async Task ComponentCallsWithoutSignIn_YieldEmptyListsAndNoSave()
        {
            // Signing in with an empty email and password fails, so the component calls that
            // follow carry no valid token.
            await Services.GetRequiredService<LoginService>().Login(new LoginDto());
            var components = Services.GetRequiredService<IComponentService>();

            // The endpoints require authorization, and the service turns their 401 replies into
            // empty lists.
            Assert.Empty(await components.GetAllComponents());
            Assert.Empty(await components.GetAllActiveWTBComponents());
            // The refusal comes as a 401 with an empty body.
            Assert.False(await components.AddComponent(new ComponentDto { ComponentNo = "NIEUW-1" }));
        }

        [Fact]
        public void SignedInUserWithoutRole_SeesNoAccessAndNoGrid()
        {
            // This account signs in but lacks the role that the components page asks for, so the
            // page shows its no-access text instead of the table.
            var app = SignedInApp("gast@galverel.test", "Gast123!");

            app.WaitForAssertion(() => Assert.Contains("U heeft helaas geen toegang tot deze pagina", app.Markup));
            Assert.Empty(app.FindAll("table"));
        }

        [Fact]
        public void AnonymousVisitor_IsSentToTheStartPage()
        {
            // An anonymous visit to a protected page ends at the start page with the sign-in form.
            var app = RenderApp("/componenten");

            app.WaitForAssertion(() => Assert.Equal("http://localhost/", Url));
            app.WaitForElement("#username");
        }

        [Fact]
        public async Task Logout_RemovesTheTokenAndShowsTheSignInPageInTheAnonymousLayout()
        {
            var app = SignedInApp();

            // The logout link is the only nav link without an href.
            await app.Find(".nav-scrollable a.nav-link:not([href])").ClickAsync(new());

            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".sidebar")));
            // Items ends empty, which only the handler's removal branch can cause, and the app
            // lands on /login.
            Assert.Empty(storage.Items);
            Assert.EndsWith("/login", Url);
            app.WaitForElement("#username");
        }

        [Fact]
        public async Task Menu_HidesTheSidebarAndCollapsesTheMenu()
        {
            var app = SignedInApp();

            await app.Find("#menu-button").ClickAsync(new());
            // The menu button toggles the hide class on the sidebar, and the navbar toggler
            // removes collapse from the nav list.
            Assert.Contains("hide", app.Find(".sidebar").ClassList);
            await app.Find("#menu-button").ClickAsync(new());
            Assert.DoesNotContain("hide", app.Find(".sidebar").ClassList);

            Assert.Contains("collapse", app.Find(".nav-scrollable").ClassList);
            await app.Find(".navbar-toggler").ClickAsync(new());
            Assert.DoesNotContain("collapse", app.Find(".nav-scrollable").ClassList);
            // The only nav link with an href points to the relative componenten page.
            Assert.Equal("componenten", app.Find(".nav-scrollable a[href]").GetAttribute("href"));
        }

        /// <summary>
        /// Answers every request with status 502 and an HTML body.
        /// </summary>
        private class BadGateway : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage(HttpStatusCode.BadGateway) { Content = new StringContent("<html>502 Bad Gateway</html>", Encoding.UTF8, "text/html") });
        }
    }
}
