/*
 * Cheat-menu item whose buttons call the Facebook Graph API and app-request endpoints and log the
 * raw responses. Every action checks FB.IsLoggedIn first; when logged out it starts Facebook
 * authentication through the NetworkLayerManager singleton and makes no call, so the button has to
 * be pressed again once login finishes. The requestId field is written only by the input field and
 * read by VerifyRequest and AcceptRequest, so the ID must be entered before either of those
 * buttons is used.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Network;
using Zenlevel.Logging;
using Facebook.Unity;
using UnityEngine;

namespace Zenlevel.HOG.Facebook
{
	public class FacebookDebug : CheatMenu.CheatMenu.Item
	{
		[CheatMenu.CheatMenu.Button("Get Friends")]
		public void GetFriends()
		{
			if (FB.IsLoggedIn)
			{
				FB.API("/me/friends", HttpMethod.GET, delegate(IGraphResult result)
				{
					// The callback reads "data" with no check for an error result, so a failed
					// call or a missing "data" key leaves friends null and the foreach below throws.
					IList friends = result.ResultDictionary["data"] as IList;
					net.zenlevel.batman.hog.com.module.ranking.RequestRankingModule requestRankingModule = new net.zenlevel.batman.hog.com.module.ranking.RequestRankingModule();
					List<long> friendIds = new List<long>();
					foreach (object item in friends)
					{
						HogLog.Log((item as IDictionary)["id"].ToString());
						HogLog.Log((item as IDictionary)["name"].ToString());
						// Each friend's "id" is parsed with long.Parse, so an ID that is not a
						// plain integer string throws a FormatException and stops the loop.
						friendIds.Add(long.Parse((item as IDictionary)["id"].ToString()));
					}
					requestRankingModule.friends = friendIds;
					requestRankingModule.location = 3;
				});
			}
			else
			{
				ASingleton<NetworkLayerManager>.Instance.Authenticate(AuthenticationProvider.Facebook);
			}
		}

		[CheatMenu.CheatMenu.Button("Send Gift to Alex")]
		public void SendGift()
		{
			if (FB.IsLoggedIn)
			{
				// One recipient is passed as a one-element array; only RawResult is logged, with
				// no check for cancellation or error.
				FB.AppRequest("Chupa esse", new string[1] { "YOUR_FRIEND_USER_ID" }, null, null, null, JsonUtility.ToJson((367L))	, "Canavial de Rola", delegate(IAppRequestResult e)
				{
					HogLog.Log(e.RawResult);
				});
			}
			else
			{
				ASingleton<NetworkLayerManager>.Instance.Authenticate(AuthenticationProvider.Facebook);
			}
		}

		/// <summary>
		/// Starts empty and stays empty until InputRequestId runs, so the request paths built from
		/// it depend on that input having been given.
		/// </summary>
		private string requestId = string.Empty;

		[CheatMenu.CheatMenu.InputField("Request ID", "")]
		public void InputRequestId(string value)
		{
			requestId = value;
		}

		[CheatMenu.CheatMenu.Button("Verify Request")]
		public void VerifyRequest()
		{
			if (FB.IsLoggedIn)
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				// The current session's token is sent again as an explicit access_token parameter
				// on top of the SDK's own session.
				dictionary.Add("access_token", AccessToken.CurrentAccessToken.TokenString);
				// The Graph path joins the request ID and the second argument with an underscore,
				// e.g. an entered ID of "123" yields "/123_" followed by that value.
				FB.API(string.Format("/{0}_{1}", requestId, "YOUR_APP_ID"), HttpMethod.GET, delegate(IGraphResult e)
				{
					HogLog.Log(e.RawResult);
				}, dictionary);
			}
			else
			{
				ASingleton<NetworkLayerManager>.Instance.Authenticate(AuthenticationProvider.Facebook);
			}
		}

		[CheatMenu.CheatMenu.Button("List All")]
		public void ListAll()
		{
			if (FB.IsLoggedIn)
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				// The same explicit access_token parameter is built as in VerifyRequest.
				dictionary.Add("access_token", AccessToken.CurrentAccessToken.TokenString);
				if (FB.IsLoggedIn)
				{
					FB.API("me/apprequests", HttpMethod.GET, delegate(IGraphResult e)
					{
						HogLog.Log(e.RawResult);
					}, dictionary);
				}
			}
			else
			{
				ASingleton<NetworkLayerManager>.Instance.Authenticate(AuthenticationProvider.Facebook);
			}
		}

		[CheatMenu.CheatMenu.Button("Accept Request")]
		public void AcceptRequest()
		{
			if (FB.IsLoggedIn)
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("access_token", AccessToken.CurrentAccessToken.TokenString);
				if (FB.IsLoggedIn)
				{
					// Issues an HTTP DELETE on the entered ID itself, without the underscore
					// suffix that VerifyRequest adds, so the request object is deleted rather than
					// just read.
					FB.API(requestId, HttpMethod.DELETE, delegate(IGraphResult e)
					{
						HogLog.Log(e.RawResult);
					}, dictionary);
				}
			}
			else
			{
				ASingleton<NetworkLayerManager>.Instance.Authenticate(AuthenticationProvider.Facebook);
			}
		}
	}
}
