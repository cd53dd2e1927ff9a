// Sign-in stand-in for Firebase Authentication (namespaces Firebase and Firebase.Auth): signing in with a
// Facebook credential signs in a local user, if the Facebook stand-in issued the credential's token.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Facebook.Unity;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}

namespace Firebase.Auth
{
    public class Credential
    {
        internal Credential(string provider, string token)
        {
            Provider = provider;
            Token = token;
        }

        public string Provider { get; private set; }
        internal string Token { get; private set; }
    }

    public static class FacebookAuthProvider
    {
        public const string ProviderId = "facebook.com";

        public static Credential GetCredential(string accessToken)
        {
            return new Credential(ProviderId, accessToken);
        }
    }

    public class FirebaseUser
    {
        internal FirebaseUser(string userId, string displayName, string email)
        {
            UserId = userId;
            DisplayName = displayName;
            Email = email;
        }

        public string UserId { get; private set; }
        public string DisplayName { get; private set; }
        /// <summary>Empty: the Facebook stand-in shares no e-mail address.</summary>
        public string Email { get; private set; }
    }

    public class FirebaseAuth
    {
        static readonly FirebaseAuth defaultInstance = new FirebaseAuth();

        public static FirebaseAuth DefaultInstance
        {
            get { return defaultInstance; }
        }

        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>
        /// Signs in the user the credential's Facebook token was issued to. The user id is the same for the same
        /// Facebook user in every run. Faults when the token is empty or the Facebook stand-in did not issue it.
        /// </summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential == null || string.IsNullOrEmpty(credential.Token))
            {
                return Task.FromException<FirebaseUser>(new FirebaseException(1, "The supplied auth credential is empty."));
            }
            string facebookUser;
            if (credential.Provider != FacebookAuthProvider.ProviderId || !AccessToken.WasIssued(credential.Token, out facebookUser))
            {
                return Task.FromException<FirebaseUser>(new FirebaseException(2, "The supplied auth credential is malformed or has expired."));
            }
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(FacebookAuthProvider.ProviderId + ":" + facebookUser));
            string uid = Convert.ToHexString(hash).Substring(0, 28).ToLowerInvariant();
            CurrentUser = new FirebaseUser(uid, facebookUser, "");
            return Task.FromResult(CurrentUser);
        }
    }
}
