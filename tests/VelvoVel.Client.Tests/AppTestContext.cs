/*
 * Base for the client UI tests. Each test gets its own in-process server through
 * WebApplicationFactory, an HttpClient from that server registered as the app's HttpClient, and
 * the client services registered as the app's startup registers them. Browser sessionStorage calls
 * are answered from an in-memory dictionary, so tests can read the token the app kept. Helpers
 * render App at a path, fill and submit the sign-in form, and wait for the component list.
 */
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using VelvoVel.Client.Services;
using VelvoVel.Server;

namespace VelvoVel.Client.Tests
{
    /// <summary>
    /// The client's services registered as Program registers them, talking to the stubs/ server
    /// hosted in-process; bUnit's JSInterop plays the browser's sessionStorage.
    /// </summary>
    public abstract class AppTestContext : BunitContext
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server and a
        /// freshly seeded store.
        /// </summary>
        protected readonly WebApplicationFactory<ComponentStore> server = new();
        protected readonly SessionStorage storage = new();

        protected AppTestContext()
        {
            // Limits WaitForAssertion and WaitForElement, which poll until the server's answers
            // have been rendered.
            DefaultWaitTimeout = TimeSpan.FromSeconds(10);
            // Loose mode gives default results for JS calls that no handler covers, instead of
            // failing the test.
            JSInterop.Mode = JSRuntimeMode.Loose;
            // Routes sessionStorage calls to the dictionary, so a token written by the app can be
            // read back later in the same test.
            JSInterop.AddInvocationHandler(storage);
            // The same HttpClient instance is returned on every resolve, so the Bearer header that
            // the state provider puts on it reaches every service that uses it.
            HttpClient http = server.CreateClient();
            Services.AddScoped(sp => http);
            Services.AddScoped<IStorageService, StorageService>();
            Services.AddScoped<LoginService>();
            Services.AddScoped<IComponentService, ComponentService>();
            Services.AddScoped<AuthenticationStateProvider, TokenAuthenticationStateProvider>();
            // bUnit's placeholder would stand in for the real authorization.
            Services.RemoveAll<IAuthorizationService>();
            Services.AddAuthorizationCore();
            Services.AddCascadingAuthenticationState();
        }

        protected string Url => Services.GetRequiredService<NavigationManager>().Uri;

        protected IRenderedComponent<App> RenderApp(string path = "/")
        {
            // Navigating before the first render makes the router show the page for path straight
            // away.
            Services.GetRequiredService<NavigationManager>().NavigateTo(path);
            return Render<App>();
        }

        protected static void SignIn(IRenderedComponent<App> app, string email, string password)
        {
            // Fills both fields through change events and submits; callers wait for the outcome
            // themselves.
            app.Find("#username").Change(email);
            app.Find("#password").Change(password);
            app.Find("form").Submit();
        }

        /// <summary>
        /// Signs in from the start page and waits until the component list has loaded.
        /// </summary>
        protected IRenderedComponent<App> SignedInApp(string email = "beheerder@galverel.test", string password = "Beheer123!")
        {
            IRenderedComponent<App> app = RenderApp();
            SignIn(app, email, password);
            // The p alternative lets the wait also end on pages without the grid, which the test
            // for a user without a role needs.
            app.WaitForAssertion(() => Assert.NotEmpty(app.FindAll("#componentColumn, p")));
            return app;
        }

        protected override void Dispose(bool disposing)
        {
            // The rendered components and services are disposed before the server that their
            // HttpClient talks to.
            base.Dispose(disposing);
            server.Dispose();
        }

        /// <summary>
        /// Answers JS calls whose identifier starts with sessionStorage.: setItem stores a value,
        /// getItem reads one, and any other such call removes the key given as the first argument.
        /// </summary>
        public class SessionStorage : JSRuntimeInvocationHandlerBase<string>
        {
            public Dictionary<string, string> Items { get; } = new();

            public SessionStorage() : base(invocation => invocation.Identifier.StartsWith("sessionStorage."), false)
            {
            }

            protected override Task<string> HandleAsync(JSRuntimeInvocation invocation)
            {
                base.HandleAsync(invocation);
                string key = (string)invocation.Arguments[0]!;
                string? value = null;
                switch (invocation.Identifier)
                {
                    case "sessionStorage.setItem":
                        Items[key] = (string)invocation.Arguments[1]!;
                        break;
                    case "sessionStorage.getItem":
                        // A missing key gives null, which the state provider treats as having no
                        // token.
                        value = Items.GetValueOrDefault(key);
                        break;
                    default:
                        Items.Remove(key);
                        break;
                }
                // setItem and removal complete with null.
                return Task.FromResult(value!);
            }
        }
    }
}
