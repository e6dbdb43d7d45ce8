// Stand-in for Unity.Services.Authentication: a sign-in service is not rebuilt, so this player is
// never signed in.
namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public bool IsSignedIn => false;
    }
}
