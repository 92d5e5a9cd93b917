// Sign-in stand-in: reports one signed-in user, so AuthorizeView shows its signed-in content in the
// example. It checks nothing and signs no one in or out.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace QuariVio.Example
{
    public class SignedInAuthenticationStateProvider : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "example.user@example.com") }, "StandIn");
            return Task.FromResult(new AuthenticationState(new ClaimsPrincipal(identity)));
        }
    }
}
