using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace VelvoVel.Client.Services
{
    /// <summary>
    /// Turns the token kept in storage into the signed-in user, with the roles that the token
    /// carries, and sends that token along with every call of the app's HttpClient.
    /// </summary>
    public class TokenAuthenticationStateProvider : AuthenticationStateProvider
    {
        private readonly IStorageService _storageService;
        private readonly HttpClient _http;
        private string? lastToken;

        public TokenAuthenticationStateProvider(IStorageService storageService, HttpClient http)
        {
            _storageService = storageService;
            _http = http;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            string? token = await _storageService.GetItem("token");
            ClaimsIdentity identity = new ClaimsIdentity();
            _http.DefaultRequestHeaders.Authorization = null;
            if (!string.IsNullOrEmpty(token))
            {
                JwtSecurityToken jwt = new JwtSecurityTokenHandler().ReadJwtToken(token);
                identity = new ClaimsIdentity(jwt.Claims, "jwt", "email", "role");
                _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            AuthenticationState state = new AuthenticationState(new ClaimsPrincipal(identity));

            // Sign-in and sign-out only change the stored token, so a change seen here is told to
            // the layout and the pages.
            if (token != lastToken)
            {
                NotifyAuthenticationStateChanged(Task.FromResult(state));
            }
            lastToken = token;
            return state;
        }
    }
}
