/*
 * Wraps the Facebook Unity SDK for the game: it covers initialization, login handed to
 * NetworkLayerManager.FacebookLoginHandler, logout, a Graph query for the user's name and picture,
 * and app-event logging. Initialize should run first, although InternalLogin also polls until the
 * SDK reports itself initialized. Login reuses the token of an existing session, or else requests
 * read permissions and lets AuthCallback forward either the token or the error. The name and
 * picture are cached in fields that fill in asynchronously, so readers may see null until the
 * requests finish. The Log methods do nothing when the SDK is not ready.
 */
namespace Zenlevel.HOG.Facebook
{
    using BestHTTP;
    using Zenlevel.HOG.Network;
    using Zenlevel.Logging;
    using global::Facebook.Unity;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Networking;

    /// <summary>
    /// Manages any Facebook Interactions.
    /// </summary>
    public class FacebookManager : ASingleton<FacebookManager>, IHOGInitializable
    {
        /// <summary>
        /// List of all the Facebook Permissions we want and need.
        /// </summary>
        [SerializeField]
        private List<string> permissions = new List<string>() { "public_profile", "email", "user_friends", "publish_actions" };

        /// <summary>
        /// Limits re-queries when a Graph response has no picture URL. With 5, the retry counter
        /// reaches 1 through 5 and each time queries again; at 6 it exceeds the limit and stops, so
        /// at most six queries run per LoadProfilePicture.
        /// </summary>
        [SerializeField]
        private int maxProfilePicCallretries = 5;

        private bool initialized;
        private string myName;
        private Texture2D myProfilePicture;
        private int profilePicCallretries = 0;

        /// <summary>
        /// Returns the Connected Users Name
        /// </summary>
        public string MyName
        {
            get { return this.myName; }
        }

        /// <summary>
        /// Returns the Connected Users Profile Picture
        /// </summary>
        public Texture2D MyProfilePicture
        {
            get
            {
                // The load is asynchronous, so this read still returns null. Each read made while
                // the picture is null starts another Graph query, until GetTexture stores the
                // downloaded texture.
                if (myProfilePicture == null)
                {
                    this.LoadProfilePicture();
                }

                return this.myProfilePicture;
            }
        }

        public void Login(bool firstTime, OnRequestFinishedDelegate onRequestFinishedDelegate = null)
        {
            // The coroutine runs over several frames on this component. onRequestFinishedDelegate
            // reaches FacebookLoginHandler only when a session already exists; the fresh-login
            // path goes through AuthCallback, which calls the handler without it.
            this.StartCoroutine(this.InternalLogin(onRequestFinishedDelegate));
        }

        IEnumerator InternalLogin(OnRequestFinishedDelegate onRequestFinishedDelegate = null) 
        {
            while (!FB.IsInitialized)
            {
                // WaitForSeconds counts scaled time, so this poll does not advance while
                // OnHideUnity holds Time.timeScale at 0.
                yield return new WaitForSeconds(1);
            } 

            if (!FB.IsLoggedIn)
            {
                FB.LogInWithReadPermissions(this.permissions, this.AuthCallback);
                // The login result arrives later in AuthCallback, so the coroutine ends here.
                yield break;
            }

            NetworkLayerManager.Instance.FacebookLoginHandler(AccessToken.CurrentAccessToken.TokenString, null, false, onRequestFinishedDelegate);
        }

        public void Logout()
        {
            // The network layer is disconnected first, and FB.LogOut is called only when the SDK
            // is initialized.
            NetworkLayerManager.Instance.Disconnect(true);

            if (FB.IsInitialized)
            {
                FB.LogOut();
            }
        }

        /// <summary>
        /// This method is called if the refreshed a token or not
        /// </summary>
        /// <param name="result"></param>
        private void RefreshTokenCallback(IAccessTokenRefreshResult result)
        {
            // A null token means no refreshed token was issued; only a warning is logged, and no
            // login is attempted.
            if (result.AccessToken != null)
            {
                NetworkLayerManager.Instance.FacebookLoginHandler(result.AccessToken.TokenString, null, false);
            }
            else
            {
                HogLog.Log("Something went wrong with the Facebook Token", LogLevel.WARN);
            }
        }

        /// <summary>
        /// Facebook callback after a login attempt.
        /// </summary>
        /// <param name="result"></param>
        void AuthCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                var facebookToken = AccessToken.CurrentAccessToken;
                HogLog.Log(string.Format("Facebook Login Successful (user id: {0}), starting batman login", facebookToken.UserId), LogLevel.WARN);

                // Forwards the new token, then starts fetching the name and picture for this user.
                NetworkLayerManager.Instance.FacebookLoginHandler(facebookToken.TokenString);

                this.LoadProfilePicture();
                
            }
            else
            {
                // No token is passed, but the SDK's error text and cancelled flag are, so the
                // handler can tell a user cancel from a failure.
                NetworkLayerManager.Instance.FacebookLoginHandler(null, result.Error, result.Cancelled);
            }
        }

        /// <summary>
        /// Gets the users profile picture from Facebook
        /// </summary>
        public void LoadProfilePicture()
        {
            // Each explicit load starts with a full retry budget.
            this.profilePicCallretries = 0;

            FB.API("/me?fields=id,name,picture", HttpMethod.GET, this.OnGraphQueryResponse);
        }

        private void OnGraphQueryResponse(IGraphResult result)
        {
            // The name is read before the picture check, so it is taken from every response,
            // including those that lead to a retry.
            Utilities.TryGetValue( result.ResultDictionary, "name", out this.myName );

            string imageUrl = string.Empty;

            object value;
            object data;
            // Expects nested dictionaries picture, then data, then url. The && chain stops at the
            // first missing key, and value is reused to receive the final url.
            if (result.ResultDictionary.TryGetValue("picture", out value) && (value as Dictionary<string, object>).TryGetValue("data", out data) && (data as Dictionary<string, object>).TryGetValue("url", out value))
            {
                imageUrl = value.ToString();
                this.StartCoroutine(this.GetTexture(imageUrl));
            }
            else
            {
                this.profilePicCallretries++;
                if (this.profilePicCallretries > this.maxProfilePicCallretries)
                {
                    return;
                }

                FB.API("/me?fields=id,name,picture", HttpMethod.GET, this.OnGraphQueryResponse);
            }
        }

        /// <summary>
        /// Loads the picture over the url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        IEnumerator GetTexture(string url) 
        {
            UnityWebRequest www = UnityWebRequest.GetTexture(url);
            // The yield waits until the request finishes; on error the message is only logged, and
            // myProfilePicture keeps its previous value.
            yield return www.Send();
 
            if(www.isError) 
            {
                Debug.Log(www.error);
            }
            else 
            {
                this.myProfilePicture = DownloadHandlerTexture.GetContent(www);
            }
        }

        public void Initialize()
        {
            // FB.Init is asynchronous, so on this branch ActivateApp runs later in InitCallback.
            // Only the already-initialized branch activates at once and loads the picture for an
            // existing session.
            if (!FB.IsInitialized)
            {
                FB.Init(this.InitCallback, this.OnHideUnity);
            }
            else
            {
                FB.ActivateApp();

                if (FB.IsLoggedIn)
                {
                    this.LoadProfilePicture();
                }
            }

            this.initialized = true;
        }

        private void OnHideUnity(bool isGameShown)
        {
            // Freezes scaled time while the SDK's UI covers the game, and sets it to 1 (not to any
            // earlier value) when the game is shown again.
            Time.timeScale = isGameShown ? 1 : 0;
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }

        public void PublishScore(FacebookDelegate<IGraphResult> callback)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            FB.API("/me/scores", HttpMethod.POST, callback, data);
        }

        public void LogCompletedTutorialEvent(string contentId, bool success)
        {
            // Unlike the other Log methods, this one needs only an initialized SDK, not a
            // logged-in user; success is sent as 1 or 0.
            if (FB.IsInitialized)
            {
                var fbDic = new Dictionary<string, object>();
                fbDic ["fb_content_id"] = contentId;
                fbDic ["fb_success"] = success ? 1 : 0;
                FB.LogAppEvent( "fb_mobile_tutorial_completion", 1.0f, fbDic);
            }
        }

        public void LogAchievedLevelEvent(string level)
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                var fbDic = new Dictionary<string, object>();
                fbDic ["fb_level"] = level;
                FB.LogAppEvent( "fb_mobile_level_achieved", 1.0f, fbDic);
            }
        }

        public void LogInitiatedCheckoutEvent (string contentId, int numItems, bool paymentInfoAvailable, string currency, double totalPrice)
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                var fbDic = new Dictionary<string, object>();
                fbDic ["fb_content_id"] = contentId;
                fbDic ["fb_num_items"] = numItems;
                fbDic ["fb_payment_info_available"] = paymentInfoAvailable ? 1 : 0;
                fbDic ["fb_currency"] = currency;
                // totalPrice is narrowed to float for the event's value; for example, 4.99 becomes
                // about 4.9899998.
                FB.LogAppEvent("fb_mobile_initiated_checkout", (float)totalPrice, fbDic );
            }
        }
        public void LogPurchasedCancelledEvent (int numItems, string contentType, string contentId, string currency, double totalPrice, string description)
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                var fbDic = new Dictionary<string, object>();
                fbDic ["fb_num_items"] = numItems;
                fbDic ["fb_content_type"] = contentType;
                fbDic ["fb_content_id"] = contentId;
                fbDic ["fb_currency"] = currency;
                fbDic ["fb_description"] = description;
                // Logged under the custom name "PurchasedCancelled" rather than a fb_mobile_ name.
                FB.LogAppEvent("PurchasedCancelled", (float)totalPrice, fbDic);
            }
        }

        public void LogPurchasedEvent (int numItems, string contentType, string contentId, string currency, double price)
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                var fbDic = new Dictionary<string, object>();
                fbDic ["fb_num_items"] = numItems;
                fbDic ["fb_content_type"] = contentType;
                fbDic ["fb_content_id"] = contentId;
                fbDic ["fb_currency"] = currency;
                // LogPurchase takes the amount and currency directly, and currency is also kept in
                // the parameters dictionary.
                FB.LogPurchase ((float)price, currency, fbDic);
            }
        }
    }
}
