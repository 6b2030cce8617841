// Stand-in for the Xamarin.Forms.OAuth package and its sign-in service, which can't be had here.
// It signs in the account AGRI_SOCIAL_ACCOUNT="id:token"; unset, or with no provider added, the
// sign-in fails.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms.OAuth
{
    public class OAuthProvider
    {
        public string Name { get; set; }
        public string ClientId { get; set; }
        public string[] Scopes { get; set; }
    }

    public static class OAuthProviders
    {
        public static OAuthProvider Facebook(string clientId, params string[] scopes) =>
            new OAuthProvider { Name = "Facebook", ClientId = clientId, Scopes = scopes };
    }

    public class AccessToken
    {
        public string Token { get; set; }
    }

    public class OAuthAccount
    {
        public string Id { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class AuthenticatonResult
    {
        public bool Success { get; set; }
        public OAuthAccount Account { get; set; }
    }

    public static class OAuthAuthenticator
    {
        static readonly List<OAuthProvider> providers = new List<OAuthProvider>();

        public static void AddPRovider(OAuthProvider provider)
        {
            if (!providers.Exists(p => p.Name == provider.Name))
                providers.Add(provider);
        }

        /// <summary>
        /// A null provider means any of the added ones.
        /// </summary>
        public static Task<AuthenticatonResult> Authenticate(OAuthProvider provider)
        {
            var account = Environment.GetEnvironmentVariable("AGRI_SOCIAL_ACCOUNT");
            var parts = (account ?? "").Split(new[] { ':' }, 2);
            if (providers.Count == 0 || parts.Length != 2)
                return Task.FromResult(new AuthenticatonResult { Success = false });
            return Task.FromResult(new AuthenticatonResult
            {
                Success = true,
                Account = new OAuthAccount { Id = parts[0], AccessToken = new AccessToken { Token = parts[1] } }
            });
        }
    }
}
