/*
 * Runs the client's login and socket session with the game server. Initialize stores the server
 * config and guest id and calls Authenticate, which reopens the socket and starts an HTTP login as
 * guest or through Facebook. OAuthLoginRequestFinished stores the returned platform id and writes
 * a LoginModule on the socket, and LoggedIn takes the result of that socket login. Failures reach
 * Reconnect, which retries Authenticate after a delay growing per attempt. Update pumps the async
 * layer and sends keep-alive pings while logged in.
 */
using UnityEngine;
using System.Collections;
using Zenlevel.HOG;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.CheatMenu;

using System;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;

using BestHTTP;

using System.Security.Cryptography;
using System.Text;

using System.Diagnostics;

using Net.Zenlevel;

using net.zenlevel.com.module;
using net.zenlevel.batman.hog.com.module;
using net.zenlevel.batman.core.network;
using net.zenlevel.batman.core.network.login;
using net.zenlevel.batman.core.network.serialisation;
using net.zenlevel.batman.hog.com.module.time;


namespace Zenlevel.HOG.Network
{
  public class NetworkLayerManager : ASingleton<NetworkLayerManager>, IHOGInitializable, Net.Zenlevel.IOnlineStatusProvider
  {
    #region Public
    public LoginStatus Login { get; private set; }
    public bool Initialized { get; private set; }
    
    /// <summary>
    /// Reads the provider stored on the player model, so it follows every write made by
    /// Authenticate, FacebookLoginHandler or the Guest fallback.
    /// </summary>
    public AuthenticationProvider AuthenticationProvider {
      get{
        return ASingleton<ModelManager>.Instance.Player.AuthenticationProvider;
      }
    }
    
    public bool IsOnline
    {
      get
      {
        return IsSocketConnected();
      }
    }
    
    public bool CanSendPendingInventoryTransactions
    {
      get
      {
        // True only after UnlockTransactionTraffic, and only while logged in with a live socket;
        // each Authenticate clears the flag again.
        return IsSocketConnected() && canSendPendingInventoryTransactions;
      }
    }
    #endregion
    
    #region Private

    /*
     * "We recommend setting the base timeout to 1.0 second and the maximum timeout to 10.0 seconds
     * at the start of an application. This recommended setup is good for most scenarios."
     * 
     * http://academi.xsolla.com/en/networking/restapi01
     */
     
    [SerializeField] private float baseTimeout = 1.0f;
    /// <summary>
    /// Retry delays in AsyncReconnect grow by baseTimeout per attempt and stop growing at this
    /// value.
    /// </summary>
    [SerializeField] private float maxTimeout = 10.0f;

    /// <summary>
    /// The dispatcher passed here routes the modules received on this layer to their handlers.
    /// </summary>
    private readonly AsyncNetworkLayer asyncNetworkLayer = new AsyncNetworkLayer(net.zenlevel.batman.hog.com.module.ModuleFactory.get(), new HogDispatcher());

    private string loginToken = null;
    private int reconnectRetryAmount = 0;
    
    private string guestId = null;

    // config
    private Zenlevel.HOG.Config.Server serverConfig;
    
    // cached network status
    private bool wasLastConnected = false;
    
    // status if pending transaction list can be sent after login
    private bool canSendPendingInventoryTransactions = false;

    /// <summary>
    /// Holds the provider that was in effect before the latest Authenticate; AuthentificationFailed
    /// uses it to spot a failed Guest-to-Facebook bind.
    /// </summary>
    public AuthenticationProvider lastAuthenticationProvider;

    // keep alive
    private IModule keepAliveModule;
    /// <summary>
    /// A value of zero or less turns the keep-alive off in Update.
    /// </summary>
    [SerializeField] private int keepAliveIntervalInMs = 30000;
    private readonly Stopwatch keepAliveCallTime = new Stopwatch();
    #endregion

    #region IHOGInitializable
    /// <summary>
    /// Empty; setup happens in the overload that takes a server config.
    /// </summary>
    public void Initialize() {
      
    }

    #endregion
    
    #region Public Methods

    public void Initialize(Zenlevel.HOG.Config.Server serverConfig, string guestId = null, AuthenticationProvider authProvider = AuthenticationProvider.Unknown) {
      this.serverConfig = serverConfig;
      // A null or empty guest id falls back to the device's unique identifier.
      this.guestId = string.IsNullOrEmpty(guestId) ? SystemInfo.deviceUniqueIdentifier : guestId;
      this.Initialized = true;
      
      // Runs before the keep-alive module exists; Update only pings once Login becomes Succeded,
      // which Authenticate itself never sets.
      this.Authenticate(authProvider);
      
      keepAliveModule = new PingPongModule ();
      keepAliveCallTime.Start ();
    }

    /// <summary>
    /// Takes the result of the socket login. Success resets the retry counter, so the next
    /// reconnect starts at the shortest delay; failure schedules a reconnect.
    /// </summary>
    public void LoggedIn(bool success) {
      if (success) {
        Signals.Get<LoginSuccessfulSignal>().Dispatch(this.AuthenticationProvider);
        Login = LoginStatus.Succeded;
        reconnectRetryAmount = 0;
      } else {
        Signals.Get<LoginFailedSignal>().Dispatch(this.AuthenticationProvider);
        Login = LoginStatus.Failed;
        Reconnect();
      }
    }
    
    void Update() {
        asyncNetworkLayer.Update();
        
        // keep alive
		if (Login != LoginStatus.Succeded || !keepAliveCallTime.IsRunning || keepAliveIntervalInMs <= 0) {
			return;
		}
		
		// With the default of 30000 ms, a ping goes out on the first frame after 30 s have passed;
		// the stopwatch restarts first, so the next ping comes another 30 s later.
		if(keepAliveCallTime.ElapsedMilliseconds > keepAliveIntervalInMs)
		{
			keepAliveCallTime.Reset();
			keepAliveCallTime.Start();
			
			SocketWrite(keepAliveModule);
		}
    }

    /// <summary>
    /// Fills size random bytes and writes them as hex with the separators removed, so the default
    /// 32 bytes give a 64-character string.
    /// </summary>
    private string GetNewToken(int size = 32) {
      byte[] bytes = new byte[size];
      (new RNGCryptoServiceProvider()).GetBytes(bytes);
      return BitConverter.ToString(bytes).Replace("-", string.Empty);
    }

    /// <summary>
    /// Write into the Batman asynchronous network layer.
    /// </summary>
    /// <returns><c>true</c>, if the socket was connected, <c>false</c> otherwise.</returns>
    /// <param name="module">module to send.</param>
    public bool SocketWrite (IModule module) {
      UnityEngine.Debug.Log("[NetworkLayerManager::SocketWrite] " + module);
      
      // wasLastConnected makes the resumed and dropped signals fire only when the state changes,
      // not on every write.
      if(asyncNetworkLayer.IsConnected())
      {
        asyncNetworkLayer.Write(module);

        // notify if connection has been resumed
        if(!wasLastConnected) {
          wasLastConnected = true;
          Signals.Get<BatmanConnectionResumedSignal>().Dispatch();
        }

        return true;
      }
      else
      {
        // notify if connection has dropped
        if(wasLastConnected) {
          wasLastConnected = false;
          Signals.Get<BatmanConnectionFailedSignal>().Dispatch(); 
        }
        
        // tracking
        EventStream.Instance.Track(new Net.Zenlevel.HOGEventDebugBatman("Not Connected to batman, attempting to reconnect"));
        HogLog.LogWarning("Not Connected to batman, attempting to reconnect");
        
        // A failed write is not queued: the caller gets false and a reconnect is started.
        Reconnect();
        return false;
      }
    }

    /// <summary>
    /// StopAllCoroutines drops any pending AsyncReconnect, so repeated calls leave only one retry
    /// scheduled.
    /// </summary>
    public void Reconnect() {
      Login = LoginStatus.None;
        
      HogLog.Log("Reconnecting...");
      EventStream.Instance.Track(new Net.Zenlevel.HOGEventDebugBatman("Reconnecting..."));
      StopAllCoroutines();
      StartCoroutine(AsyncReconnect());
    }

    IEnumerator AsyncReconnect() {  
      // The delay is baseTimeout times the attempt count, clamped to maxTimeout. With the
      // defaults, the first retry waits 1 s, the third 3 s and the twelfth 10 s. The wait uses
      // real time, so Time.timeScale does not affect it.
      reconnectRetryAmount++;
      float delay = Mathf.Clamp(baseTimeout * reconnectRetryAmount, 0, maxTimeout);
      yield return new WaitForSecondsRealtime(delay);
      // Retries with whatever provider the player model holds now, which the Facebook fallback may
      // have changed to Guest.
      Authenticate(this.AuthenticationProvider);
    }

    /// <summary>
    /// Starts only the HTTP login, without touching the socket or Login, and hands the answer to
    /// the given callback instead of OAuthLoginRequestFinished; any other provider does nothing.
    /// </summary>
    public void AuthenticatePayment(AuthenticationProvider authProvider, OnRequestFinishedDelegate onRequestFinishedDelegate) {
      switch (authProvider) {
      case AuthenticationProvider.Guest:
        LoginAsGuest(onRequestFinishedDelegate);
        break;
      case AuthenticationProvider.Facebook:
        LoginWithFacebook(onRequestFinishedDelegate);
        break;
      default:
        return;
      }
    }
    
    public void Authenticate(AuthenticationProvider authProvider) {
        // Prevents a restart while a login is in flight.
        if(Login == LoginStatus.Attempting) {
          return;
        }
        
        canSendPendingInventoryTransactions = false;
        // Steps sent on the link closed here get no answer, so they go again once traffic is unlocked.
        ASingleton<ModelManager>.Instance.Player.PendingTransactions.ForEach(step => step.Sent = false);
      
        // The socket is torn down and reopened before the HTTP login, so the LoginModule written
        // later goes out on a fresh connection.
        asyncNetworkLayer.Terminate();
        asyncNetworkLayer.Connect(serverConfig.ip, serverConfig.port);
        
        switch (authProvider) {
          case AuthenticationProvider.Guest:
            LoginAsGuest();
            break;
          case AuthenticationProvider.Facebook:
            LoginWithFacebook();
            break;
          // For any other provider, the socket is reopened but no login starts and Login keeps its
          // previous value.
          default:
            return;
        }

        Login = LoginStatus.Attempting;
        // This is read before the next line overwrites the provider, so it keeps the previous one;
        // LoginWithFacebook above also sees the previous provider.
        lastAuthenticationProvider = this.AuthenticationProvider;

        ASingleton<ModelManager>.Instance.Player.AuthenticationProvider = authProvider;
      }
    
    /// <summary>
    /// The optional flag sets the stored provider to None, so a retry that is still pending would
    /// take the default branch in Authenticate.
    /// </summary>
    public void Disconnect(bool unsetAuthentification = false) {
        if (unsetAuthentification) {
            ASingleton<ModelManager>.Instance.Player.AuthenticationProvider = AuthenticationProvider.None;
        }
        Login = LoginStatus.None;
        asyncNetworkLayer.Terminate();
      }
    
    /// <summary>
    /// Stores the server time on the player and lets pending inventory transactions go out until
    /// the next Authenticate.
    /// </summary>
    public void UnlockTransactionTraffic(long timestamp)
    {
		ASingleton<ModelManager>.Instance.Player.ServerTimestamp = timestamp;
		canSendPendingInventoryTransactions = true;
    }
    
    public bool IsSocketConnected() {
      // Both checks are needed, because the socket can be open while the login is still pending or
      // has failed.
      return Login == LoginStatus.Succeded && asyncNetworkLayer.IsConnected();
    }
    #endregion
    
    #region Debug Methods
    /// <summary>
    /// Cheat menu entries that show the configured auth and socket hosts and let a ping or a server
    /// time request be sent by hand.
    /// </summary>
    public class DebugBatman : CheatMenu.CheatMenu.Item {
        #region DEBUG Batman
        [CheatMenu.CheatMenu.Textfield("Login host:")]
        public string Login() {
            return HOGBootstrap.Instance.GameConfig.Server.auth.protocol + "://" + HOGBootstrap.Instance.GameConfig.Server.auth.ip + ":" + HOGBootstrap.Instance.GameConfig.Server.auth.port;
        }

        [CheatMenu.CheatMenu.Textfield("Socket host:")]
        public string Socket() {
            return HOGBootstrap.Instance.GameConfig.Server.ip + ":" + HOGBootstrap.Instance.GameConfig.Server.port;
        }

        [CheatMenu.CheatMenu.Button("Ping")]
        public void Ping() {
            NetworkLayerManager.Instance.SocketWrite(new PingPongModule());
        }

        [CheatMenu.CheatMenu.Button("Ask Server Time")]
        public void AskServerTime() {
            NetworkLayerManager.Instance.SocketWrite(new HogServerTimeModule());
		}
		#endregion
    }
    #endregion
    
    #region Guest/Autologin methods

    void LoginAsGuest(OnRequestFinishedDelegate onRequestFinishedDelegate = null)  {
        // Each login gets a new login token, which is later sent as apiToken in the LoginModule;
        // session_id is a second, separate random token.
        loginToken = GetNewToken();

        string query = string.Format("{0}://{1}:{2}{3}?guest_id={4}&session_id={5}&login_token={6}", 
                               serverConfig.auth.protocol,
                               serverConfig.auth.ip, 
                               serverConfig.auth.port, 
                               (onRequestFinishedDelegate == null ? serverConfig.auth.path : "/hogauth"), 
                               WWW.EscapeURL(guestId),
                               WWW.EscapeURL(GetNewToken()),
                               WWW.EscapeURL(loginToken));

        query = AppendTrackingParameters(query);

        HogLog.Log("Autheticating with Platform as Guest");

        // A given callback replaces OAuthLoginRequestFinished, and with one the path "/hogauth" is
        // used instead of the configured auth path.
        var request = new HTTPRequest(new Uri(query), (onRequestFinishedDelegate == null ? OAuthLoginRequestFinished : onRequestFinishedDelegate));
        request.Send();
    }
    #endregion
    
    #region Facebook Logic

    /// <summary>
    /// JsonUtility fills these fields by name, so they must match the keys of the login response;
    /// original_login_id is only checked when it is set.
    /// </summary>
    [Serializable]
    public struct LoginJsonPayload
    {
        public string login_id;
        public string original_login_id;
    }

    public void FacebookLoginHandler(string accessToken, string error = null, bool actionWasCancelled = false, OnRequestFinishedDelegate onRequestFinishedDelegate = null) {
      if (!string.IsNullOrEmpty(error) || actionWasCancelled) {
        // A cancel is reported with the reason "user canceled" and raises LoginCancelledSignal
        // rather than LoginFailedSignal.
        AuthentificationFailed(actionWasCancelled ? "user canceled" : error, actionWasCancelled);
        return;
      }

      loginToken = GetNewToken();

      string query = string.Empty;

      // Before a bind, guest_id is sent with the access token so the server can link the guest
      // account; once bound, only the token is sent.
      if (!ASingleton<ModelManager>.Instance.Player.HasBoundFacebook) {
          query = string.Format("{0}://{1}:{2}{3}?guest_id={4}&facebook_access_token={5}&session_id={6}&login_token={7}",
                               serverConfig.auth.protocol,
                               serverConfig.auth.ip, 
                               serverConfig.auth.port, 
                               (onRequestFinishedDelegate == null ? serverConfig.auth.path : "/hogauth"), 
                               WWW.EscapeURL(guestId),
                               WWW.EscapeURL(accessToken),
                               WWW.EscapeURL(GetNewToken()),
                               WWW.EscapeURL(loginToken));
      } else {
          query = string.Format("{0}://{1}:{2}{3}?facebook_access_token={4}&session_id={5}&login_token={6}",
                                serverConfig.auth.protocol,
                                serverConfig.auth.ip, 
                                serverConfig.auth.port,
                               (onRequestFinishedDelegate == null ? serverConfig.auth.path : "/hogauth"), 
                               WWW.EscapeURL(accessToken),
                               WWW.EscapeURL(GetNewToken()),
                               WWW.EscapeURL(loginToken));
      }

      query = AppendTrackingParameters(query);

      HogLog.Log("Autheticating with Platform 4 Facebook");

      // Set before the request so that AuthentificationFailed sees Facebook and, if the previous
      // provider was Guest, falls back to Guest.
      ASingleton<ModelManager>.Instance.Player.AuthenticationProvider = AuthenticationProvider.Facebook;

      var request = new HTTPRequest(new Uri(query), (onRequestFinishedDelegate == null ? OAuthLoginRequestFinished : onRequestFinishedDelegate));
      request.Send();
    }

    public void LoginWithFacebook(OnRequestFinishedDelegate onRequestFinishedDelegate = null) {
      // The flag passed is true when the stored provider is not Facebook yet.
      ASingleton<Facebook.FacebookManager>.Instance.Login(this.AuthenticationProvider != AuthenticationProvider.Facebook, onRequestFinishedDelegate);
    }
    #endregion

    #region Tracking

    /// <summary>
    /// Adds each tracking id only when it is set, then always appends platform_game=android. Every
    /// addition starts with '&amp;', so the query must already carry parameters.
    /// </summary>
    string AppendTrackingParameters(string query) {
      // add appsflyer ids to auth url
       string aid = ASingleton<Tracking.AppsFlyerConfig>.Instance.AID;
       string aip = ASingleton<Tracking.AppsFlyerConfig>.Instance.AIP;

       if (!string.IsNullOrEmpty(aid)) {
         query += string.Format("&aid={0}", aid);
       }

       if (!string.IsNullOrEmpty(aip)) {
         query += string.Format("&aip={0}", aip );
       }

      query += "&platform_game=android";

      return query;
    }
    #endregion
    
    #region Payment

    /// <summary>
    /// Coroutine that posts the receipt as a form field to the payment path and reports true to
    /// OnValidate when the request ended with no error; the caller must start it.
    /// </summary>
    public IEnumerator ValidateReceipt(string code, string store, string receipt, string signature, Action<bool> OnValidate) {
      string query = string.Format("{0}://{1}:{2}{3}?code={4}&store={5}", serverConfig.auth.protocol, serverConfig.auth.ip, serverConfig.auth.port, "/payment", code, store);
      if (!string.IsNullOrEmpty(signature)) {
        query += string.Format("&signature={0}", WWW.EscapeURL(signature));
      }

      var form = new WWWForm();
      form.AddField("receipt", receipt);

      var request = new WWW(query, form);

      yield return request;

      OnValidate(string.IsNullOrEmpty(request.error));
    }

    #endregion

    #region Callbacks

    void AuthentificationFailed(string reason = "unknown", bool wasCanceled = false) {
      HogLog.LogWarning("Authentification failed. Reason: " + reason);
      EventStream.Instance.Track(new Net.Zenlevel.HOGEventDebugBatman("OAuth Authentication Failed: " + reason));

      if (wasCanceled) {
        Signals.Get<LoginCancelledSignal>().Dispatch(this.AuthenticationProvider);
      } else {
        Signals.Get<LoginFailedSignal>().Dispatch(this.AuthenticationProvider);
      }

      // User clicked to bind Facebook
      if (lastAuthenticationProvider == AuthenticationProvider.Guest && this.AuthenticationProvider == AuthenticationProvider.Facebook) {
        HogLog.Log("First time Facebook binding trial has failed! Falling back to Guest Auth.");

        Login = LoginStatus.Succeded;
        ASingleton<ModelManager>.Instance.Player.AuthenticationProvider = AuthenticationProvider.Guest;

        // Login was just set to Succeded, so this only tests whether the socket is open.
        if (!IsSocketConnected()) {
          Reconnect();
        }
      } else {
        Login = LoginStatus.Failed;
        Reconnect();
      }
    }

    void OAuthLoginRequestFinished(HTTPRequest originalrequest, HTTPResponse response) {
      // A null response means the request got no answer; it counts as a failed login and is
      // retried through Reconnect.
      if (response == null) {
        AuthentificationFailed("OAuth Response is null");
        return;
      }
        
      HogLog.Log("Response Status:" + response.StatusCode + ":" + response.Message);

      LoginJsonPayload loginData;
        
      try {
        // Malformed JSON throws into the catch below and also counts as a failed login.
        loginData = JsonUtility.FromJson<LoginJsonPayload>(Encoding.UTF8.GetString(response.Data));

        if (loginData.login_id == null) {
          AuthentificationFailed("OAuth Login ID is null");
          return;
        }
      } catch(Exception e) {
        AuthentificationFailed(e.Message);
        return;
      }
      
      HogLog.Log("Platform Id: " + loginData.login_id);

      // Check the response (this handles the case where the local playerID wasn't correctly updated from the server.
      // It has to happen once, after the user clicked to bind Facebook in the first place.
      if (!string.IsNullOrEmpty(loginData.original_login_id) && !ASingleton<ModelManager>.Instance.Player.HasBoundFacebook) {
        if (loginData.original_login_id == ASingleton<ModelManager>.Instance.Player.PlayerId || loginData.login_id == ASingleton<ModelManager>.Instance.Player.PlayerId) {
          ASingleton<ModelManager>.Instance.Player.HasBoundFacebook = true;
          HogLog.LogRelease("[OAuthLoginRequestFinished] FB Binding response succesful. Setting PlayerProfile flag.", LogChannel.Network);
          EventStream.Instance.Track(new Net.Zenlevel.HOGEventMapPlatformId(true, ASingleton<ModelManager>.Instance.Player.PlayerId, ASingleton<ModelManager>.Instance.Player.PreviousPlayerId, loginData.login_id, loginData.original_login_id));
        } else {
          HogLog.LogRelease(string.Format("[OAuthLoginRequestFinished] FB Binding response failed. Original Remote Login Id ({0}) different than stored local login id ({1}).", loginData.original_login_id, ASingleton<ModelManager>.Instance.Player.PlayerId), LogChannel.Network);
          EventStream.Instance.Track(new Net.Zenlevel.HOGEventMapPlatformId(false, ASingleton<ModelManager>.Instance.Player.PlayerId, ASingleton<ModelManager>.Instance.Player.PreviousPlayerId, loginData.login_id, loginData.original_login_id));
        }
      }

      // The platform id becomes the PlayerId whether or not the bind check matched.
      ASingleton<ModelManager>.Instance.Player.PlayerId = loginData.login_id;

      Signals.Get<PlatformLoginSuccessfulSignal>().Dispatch(loginData);

      EventStream.Instance.Track(new Net.Zenlevel.HOGEventDebugBatman("OAuth Authentication Successful"));

      // apiToken is the login token that was sent in the HTTP query, which ties this socket login
      // to that HTTP login.
      SocketWrite(new LoginModule{ zenlevelId = loginData.login_id, apiToken = loginToken, avatarId = "The_HOG" });
    }
    #endregion
    
    #region Application State

    void OnApplicationPause(bool pauseStatus) {
      // Runs on resume only, after Initialize; if the socket is down, SocketWrite starts a
      // reconnect instead.
      if (!pauseStatus && Initialized) {
        SocketWrite(new net.zenlevel.batman.hog.com.module.inventory.HogInventoryTimestampModule());
      }
    }
    #endregion
  }
}
