/*
 * Code-behind for the login page, reached at both the root and /login. Submitting sends the bound
 * credentials through the login service. It then reads the authentication state to decide the
 * outcome: on success it navigates to /componenten, otherwise it marks the attempt as failed and
 * touched.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Json;
using VelvoVel.Client.Services;
using VelvoVel.Shared.Models.Users;
using Microsoft.JSInterop;

namespace VelvoVel.Client.Pages
{
    [Route("/")]
    [Route("/login")]
    public partial class Login
    {

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private AuthenticationStateProvider AuthStateProvider { get; set; } = null!;

        [Inject]
        private HttpClient Http { get; set; }   
        
        [Inject]
        private LoginService loginService { get; set; }

        private LoginDto user = new LoginDto();
        private bool validLogin;
        private bool touched = false;

        private bool loginExecute = false;


        private async Task HandleLogin()
        {
            // The flag stays true while the call is pending, and the finally block clears it even
            // if the login or the state lookup throws.
            loginExecute = true;
            try
            {
                await loginService.Login(user);
                // Login returns no result, so success is judged only from the authentication state
                // read afterwards.
                AuthenticationState authenticationState = await AuthStateProvider.GetAuthenticationStateAsync();
                if(authenticationState.User.Identity != null && authenticationState.User.Identity.IsAuthenticated)
                {
                    NavigationManager.NavigateTo("/componenten", false, false);
                } else
                {
                    validLogin = false;
                    touched = true;
                }
            }
            finally
            {
                loginExecute = false;
            }
        }
    }
}
