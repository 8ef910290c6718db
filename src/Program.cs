/*
 * Starts the WebAssembly client with App mounted at #app. The scoped services share one HttpClient
 * based at the page's origin; the token provider sets the Bearer header on it, and authorization
 * reads the user from that provider.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using VelvoVel.Client;
using VelvoVel.Client.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// The API lives at the app's own origin.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<IStorageService, StorageService>();
builder.Services.AddScoped<LoginService>();
builder.Services.AddScoped<IComponentService, ComponentService>();
builder.Services.AddScoped<AuthenticationStateProvider, TokenAuthenticationStateProvider>();
builder.Services.AddAuthorizationCore();
builder.Services.AddCascadingAuthenticationState();

await builder.Build().RunAsync();
