/*
 * Body sent to sign in, and the reply that holds the signed token.
 */
namespace VelvoVel.Shared.Models.Users
{
    public class LoginDto
    {
        public string Email { get; set; } = "";
        public string Password { get; set; } = "";
    }

    public class AuthResponseDto
    {
        public string Token { get; set; } = "";
    }
}
