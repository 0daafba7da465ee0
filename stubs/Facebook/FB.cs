// Stand-in for Facebook sign-in (Facebook.Unity): the login yields an access token for the
// Facebook user that GAME_FACEBOOK_USER names (none set: the result carries an error), and the
// picture Graph call answers with a picture address. Answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal static void LogIn(string userId) =>
            CurrentAccessToken = new AccessToken { UserId = userId, TokenString = "fb|" + userId + "|" + Guid.NewGuid().ToString("N") };
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Unlike Facebook's Init, this takes no completion callback and sets the flag at once.
        /// </summary>
        public static void Init() { IsInitialized = true; }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string user = Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER");
            Result result = new Result();
            if (Application.internetReachability == NetworkReachability.NotReachable) result.Error = "Network unreachable";
            else if (string.IsNullOrEmpty(user)) result.Error = "No Facebook user signed in on this device";
            else AccessToken.LogIn(user);
            Engine.Post(() => callback?.Invoke(result));
        }

        /// <summary>
        /// Unlike Facebook's Graph API, only paths ending in /picture answer here, with an address
        /// built from the path and not fetched; any other path gives an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            Result result = new Result();
            string path = query.Split('?')[0];
            if (Application.internetReachability == NetworkReachability.NotReachable) result.Error = "Network unreachable";
            else if (path.EndsWith("/picture"))
                result.ResultDictionary["data"] = new Dictionary<string, object> { ["url"] = "https://graph.facebook.com" + path + "?width=100&height=100" };
            else result.Error = "Unsupported Graph call " + path;
            Engine.Post(() => callback?.Invoke(result));
        }
    }
}
