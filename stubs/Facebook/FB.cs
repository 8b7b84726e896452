// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init completes, nobody is logged in, a login comes back cancelled, graph and app requests fail.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    class Result : ILoginResult, IGraphResult, IAppRequestResult, IAccessTokenRefreshResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }

        /// <summary>The answer to any call that would need Facebook's servers: there are none here.</summary>
        public static Result Failed(string call)
        {
            string message = call + ": Facebook cannot be reached";
            var dictionary = new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message } } } };
            return new Result { Error = message, ResultDictionary = dictionary, RawResult = JsonConvert.SerializeObject(dictionary) };
        }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    public static class FB
    {
        /// <summary>Test-only: the account a login signs in with; null (the default, and after EngineLoop.Reset) cancels every login.</summary>
        public static AccessToken TestAccount;

        static FB()
        {
            EngineLoop.OnReset += () =>
            {
                IsInitialized = false;
                TestAccount = null;
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The Facebook SDK also counts an expired token as logged out; the tokens in this stub
        /// carry no expiry.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// onHideUnity is never called in this stub, whereas the SDK calls it when its own dialogs
        /// cover or uncover the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        /// <summary>
        /// Only written to the log in this stub; the SDK reports the app activation to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        /// <summary>
        /// The permissions are ignored and no dialog opens in this stub; the SDK shows a login
        /// dialog asking the user for them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            EngineLoop.Post(() =>
            {
                AccessToken.CurrentAccessToken = TestAccount;
                Debug.Log(TestAccount == null ? "FB login cancelled" : "FB login as " + TestAccount.UserId);
                callback(new Result { AccessToken = TestAccount, Cancelled = TestAccount == null });
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            EngineLoop.Post(() => callback(Result.Failed(method + " " + query)));
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            EngineLoop.Post(() => callback(Result.Failed("AppRequest")));
        }

        /// <summary>
        /// Like ActivateApp, app events and purchases are only logged in this stub; the SDK sends
        /// them to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log(string.Format("FB.LogAppEvent {0} {1} {2}", logEvent, valueToSum, JsonConvert.SerializeObject(parameters)));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log(string.Format("FB.LogPurchase {0} {1} {2}", logPurchase, currency, JsonConvert.SerializeObject(parameters)));
        }
    }
}
