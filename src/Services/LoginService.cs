using VelvoVel.Shared.Models;
using VelvoVel.Shared.Models.Users;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http.Json;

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
        /// <summary>
        /// Stores the token only when the response carries no error. On failure nothing is written
        /// and no exception is raised, so callers must check the authentication state.
        /// </summary>
        public async Task Login(LoginDto user)
        {

            string accessToken = "";

            // The outcome comes from the body's error flag, not from the HTTP status.
            ReturnDto<AuthResponseDto>? returnDto = await (await httpClient.PostAsJsonAsync("/auth/login", user)).Content.ReadFromJsonAsync<ReturnDto<AuthResponseDto>>();

            if (returnDto != null && !returnDto.error)
            {
                accessToken = returnDto.data.Token;
                await _storageService.SetItem("token", accessToken);
            }
        }


        public async Task Logout()
        { 
            await _storageService.RemoveItem("token");
        }
    }
}
