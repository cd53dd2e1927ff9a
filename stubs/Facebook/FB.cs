// Sign-in stand-in for the Facebook SDK (Facebook.Unity): FB.Init, logging in a local user with a freshly
// issued access token, FB.LogOut, and the login result the callback receives.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        /// <summary>Every token this run has issued, with the user it was issued to.</summary>
        static readonly Dictionary<string, string> issued = new Dictionary<string, string>();

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>Issues a fresh random token for the user and remembers it.</summary>
        internal static AccessToken Issue(string userId)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
            lock (issued)
            {
                issued[token] = userId;
            }
            return new AccessToken(token, userId);
        }

        /// <summary>True when this stand-in issued the token; userId is then the user it was issued to.</summary>
        internal static bool WasIssued(string tokenString, out string userId)
        {
            userId = null;
            if (string.IsNullOrEmpty(tokenString))
            {
                return false;
            }
            lock (issued)
            {
                return issued.TryGetValue(tokenString, out userId);
            }
        }
    }

    sealed class LoginResult : ILoginResult
    {
        internal LoginResult(string error, bool cancelled, AccessToken token)
        {
            Error = error;
            Cancelled = cancelled;
            AccessToken = token;
        }

        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Logs in the local user (the account name of whoever runs the program) with a fresh token and answers
        /// the callback with it.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
            }
            string userId = Environment.UserName;
            ILoginResult result;
            if (string.IsNullOrEmpty(userId))
            {
                result = new LoginResult("No local user to log in.", false, null);
            }
            else
            {
                AccessToken.CurrentAccessToken = AccessToken.Issue(userId);
                result = new LoginResult(null, false, AccessToken.CurrentAccessToken);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
