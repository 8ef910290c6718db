// Stand-in for the VelvoVel back end, which is not part of these files. It serves the client app,
// signs in the users of appsettings.json and keeps the components in memory (ComponentStore).
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using VelvoVel.Server;
using VelvoVel.Shared.Models;
using VelvoVel.Shared.Models.Users;

var builder = WebApplication.CreateBuilder(args);
var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(builder.Configuration["Jwt:Key"]!));
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = false,
        ValidateAudience = false,
        IssuerSigningKey = key
    });
builder.Services.AddAuthorization();
builder.Services.AddSingleton(new ComponentStore(Path.Combine(builder.Environment.ContentRootPath, "Data")));

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();

app.MapPost("/auth/login", (LoginDto login, IConfiguration config) =>
{
    StubUser? user = config.GetSection("Users").Get<List<StubUser>>()!
        .FirstOrDefault(u => string.Equals(u.Email, login.Email, StringComparison.OrdinalIgnoreCase) && u.Password == login.Password);
    if (user == null)
    {
        return Results.Json(new ReturnDto<AuthResponseDto> { error = true }, statusCode: StatusCodes.Status401Unauthorized);
    }
    List<Claim> claims = [new Claim("email", user.Email), .. user.Roles.Select(role => new Claim("role", role))];
    JwtSecurityToken token = new JwtSecurityToken(claims: claims, expires: DateTime.UtcNow.AddHours(8),
        signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
    return Results.Json(new ReturnDto<AuthResponseDto> { data = new AuthResponseDto { Token = new JwtSecurityTokenHandler().WriteToken(token) } });
});

app.MapGet("/component", (ComponentStore store) => new ReturnDto<List<ComponentDto>> { data = store.All() })
    .RequireAuthorization();
app.MapPost("/component", (ComponentDto dto, ComponentStore store) => new ReturnDto<string> { error = !store.Save(dto) })
    .RequireAuthorization();
app.MapGet("/wtbcomponent/active", (ComponentStore store) => new ReturnDto<List<WTBComponentDto>> { data = store.ActiveWTBComponents() })
    .RequireAuthorization();

app.MapFallbackToFile("index.html");
app.Run();

class StubUser
{
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
    public List<string> Roles { get; set; } = [];
}
