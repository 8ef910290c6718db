/*
 * Posts the credentials to /auth/login and reads the reply as a ReturnDto envelope. When the
 * envelope reports no error, its token is stored under the key "token" through the storage
 * service. Logout removes that same key. Login returns no result, and a failed request or an error
 * envelope leaves storage unchanged.
 */
using VelvoVel.Shared.Models;
using VelvoVel.Shared.Models.Users;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using System.Text.Json;

namespace VelvoVel.Client.Services
{
    public class LoginService
    {
        private HttpClient httpClient;

        private readonly IStorageService _storageService;


        public LoginService(HttpClient httpClient, IStorageService storageService)
        {
            this.httpClient = httpClient;

            _storageService = storageService;
        }
        public async Task Login(LoginDto user)
        {
            try
            {
                // The status code is not checked; only the parsed envelope decides whether a token
                // is stored.
                ReturnDto<AuthResponseDto>? returnDto = await (await httpClient.PostAsJsonAsync("/auth/login", user)).Content.ReadFromJsonAsync<ReturnDto<AuthResponseDto>>();

                if (returnDto != null && !returnDto.error)
                {
                    // Writing the same key again replaces any token left by an earlier login.
                    await _storageService.SetItem("token", returnDto.data.Token);
                }
            }
            catch (Exception e) when (e is HttpRequestException or JsonException or TaskCanceledException)
            {
                // A failed request, or a body that isn't the expected JSON, is a failed login.
            }
        }


        public async Task Logout()
        { 
            // Uses the same key Login writes, so this undoes what a successful login stored.
            await _storageService.RemoveItem("token");
        }
    }
}
