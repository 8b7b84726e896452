/*
 * Drives the splash loading screen. It shows itself in the first-loading state on Start, keeps the
 * Facebook button's visibility in step with login signals and the current loading state, and
 * routes the play and storymap buttons to a game session, the PlayerStartedGameSignal or the
 * storymap panels. Both the play press and the storymap press end in Flush, which fades the canvas
 * group out over one second and then destroys this object. Login listeners are added in Awake and
 * removed in OnDestroy, so the signal hub keeps no callbacks to a destroyed screen.
 */
using Zenlevel.HOG.Config;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.RestrictionSystem;
using DG.Tweening;
using Zenlevel.HOG.Audio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Loading
{
    public class SplashLoadingContents : ALoadingContentsComponent
    {
        [SerializeField]
        private CommonPriceButton playButton;
        [SerializeField]
        private Button facebookButton;

        /// <summary>
        /// Filled by GetActiveStoryBeat on each play press. When ProgressStoryBeat is restricted,
        /// these hold the first configured chapter and the tutorial's first story beat instead of
        /// the latest unlocked ones.
        /// </summary>
        private int latestUnlockedChapterId;
        private StoryBeat latestUnlockedStoryBeat;

        /// <summary>
        /// Auto-play needs a resolved story beat, set by GetActiveStoryBeat when play is pressed.
        /// </summary>
        private bool canAutoPlay
        {
            get
            {
                return latestUnlockedStoryBeat != null
                    && !ASingleton<RestrictionManager>.Instance.IsFeatureRestricted (RestrictableFeature.PlayFromWelcomeScreen);
            }
        }

        /// <summary>
        /// Only the ConnectToFacebook restriction is checked here; each call site combines it with
        /// the Facebook SDK state.
        /// </summary>
        private bool canConnectToFBFromHomeScreen
        {
            get
            {
                return !ASingleton<RestrictionManager>.Instance.IsFeatureRestricted (RestrictableFeature.ConnectToFacebook);
            }
        }

        /// <summary>
        /// Listeners are registered in Awake so they are in place before Start sets the first
        /// state. A cancelled login shares the failure handler.
        /// </summary>
        private void Awake()
        {
            Signals.Get<LoginSuccessfulSignal>().AddListener(OnLoginSuccessful);
            Signals.Get<LoginFailedSignal>().AddListener(OnLoginFailed);
            Signals.Get<LoginCancelledSignal>().AddListener(OnLoginFailed);
        }

        private void Start()
        {
            SetLoadingState(LoadingScreenState.FirstLoading);
        }

        private void OnDestroy()
        {
            Signals.Get<LoginSuccessfulSignal>().RemoveListener(OnLoginSuccessful);
            Signals.Get<LoginFailedSignal>().RemoveListener(OnLoginFailed);
            Signals.Get<LoginCancelledSignal>().RemoveListener(OnLoginFailed);
        }

        /// <summary>
        /// After a failed or cancelled login the button is re-enabled. It is shown only if the SDK
        /// is initialized, the player is still logged out and Facebook connect is not restricted.
        /// Unlike OnLoginSuccessful, this ignores the current loading state.
        /// </summary>
        private void OnLoginFailed(AuthenticationProvider arg1)
        {
            facebookButton.interactable = true;
            facebookButton.gameObject.SetActive(global::Facebook.Unity.FB.IsInitialized
                && !global::Facebook.Unity.FB.IsLoggedIn
                && canConnectToFBFromHomeScreen);
        }

        private void OnLoginSuccessful(AuthenticationProvider arg1)
        {
            facebookButton.interactable = true;
            // During FirstLoading and FirstPlayLoading the button's visibility is left as it is;
            // only the interactable flag is restored.
            if (currentState != LoadingScreenState.FirstLoading
                && currentState != LoadingScreenState.FirstPlayLoading)
            {
                facebookButton.gameObject.SetActive(global::Facebook.Unity.FB.IsInitialized
                    && !global::Facebook.Unity.FB.IsLoggedIn
                    && canConnectToFBFromHomeScreen);
            }
        }

        /// <summary>
        /// The object is activated before the state is applied, so a hidden screen can be shown
        /// again. The Facebook button's visibility is recomputed only outside the two first-loading
        /// states.
        /// </summary>
        public override void SetLoadingState(LoadingScreenState state)
        {
            gameObject.SetActive(true);
            SetState(state);
            facebookButton.interactable = true;
            if (state != LoadingScreenState.FirstLoading
                && state != LoadingScreenState.FirstPlayLoading)
            {
                facebookButton.gameObject.SetActive(global::Facebook.Unity.FB.IsInitialized
                    && !global::Facebook.Unity.FB.IsLoggedIn
                    && canConnectToFBFromHomeScreen);
            }
        }

        /// <summary>
        /// When ProgressStoryBeat is restricted, the UI background is hidden before the fade
        /// starts. In both cases the object destroys itself once the one-second fade completes, so
        /// it cannot be reused after Flush.
        /// </summary>
        public override void Flush()
        {
            if (ASingleton<RestrictionManager>.Instance.IsFeatureRestricted (RestrictableFeature.ProgressStoryBeat))
            {
                ASingleton<UIManager>.Instance.HideBG();
            }

            group.DOFade(0f, 1f).OnComplete(OnFlushFinished);
        }

        private void OnFlushFinished()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// The button stays non-interactable until a login success, failure or cancel signal
        /// re-enables it, so repeated presses cannot start parallel logins.
        /// </summary>
        public void OnFacebookPressed()
        {
            facebookButton.interactable = false;
            ASingleton<NetworkLayerManager>.Instance.LoginWithFacebook (null);
        }

        private void GetActiveStoryBeat ()
        {
            if (ASingleton<RestrictionManager>.Instance.IsFeatureRestricted (RestrictableFeature.ProgressStoryBeat))
            {
                // Requires at least one chapter in the narrative config. The chapter comes from
                // config order, not from player progress.
                latestUnlockedChapterId = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items[0].ChapterId;
                latestUnlockedStoryBeat = ASingleton<ConfigManager>.Instance.TutorialConfig.FirstStorybeat;
            }
            else
            {
                // The chapter id is the return value and the story beat comes back through the out
                // parameter.
                latestUnlockedChapterId = ChaptersConfig.GetLatestUnlockedChapterId(out latestUnlockedStoryBeat);
            }
        }

        public void OnPlayPressed()
        {
            GetActiveStoryBeat ();
            // canAutoPlay depends on the story beat resolved just above, so GetActiveStoryBeat
            // must run first.
            if (canAutoPlay)
            {
                GameSessionVO gameSessionVo = new GameSessionVO(
                    latestUnlockedStoryBeat.LocationId,
                    latestUnlockedStoryBeat.SceneName,
                    latestUnlockedChapterId,
                    GameModeType.None,
                    true,
                    latestUnlockedStoryBeat.StoryFSMAssetName,
                    false,
                    -1);

                // With too little energy the storymap panels are shown first, and the same session
                // signal is still dispatched afterwards.
                if (ASingleton<EnergyManager>.Instance.HasEnoughEnergy (gameSessionVo.LocationItemId))
                {
                    Signals.Get<StartGameSessionSignal>().Dispatch (gameSessionVo);
                }
                else
                {
                    GoToStorymap ();
                    Signals.Get<StartGameSessionSignal>().Dispatch (gameSessionVo);
                }
            }
            else if (ASingleton<RestrictionManager>.Instance.IsFeatureRestricted (RestrictableFeature.ProgressStoryBeat))
            {
                // Reached when auto-play is off and story progression is restricted; no session
                // value object is used on this path.
                Signals.Get<PlayerStartedGameSignal>().Dispatch();
            }
            else
            {
                GoToStorymap ();
            }

            // Runs on every branch, so the splash fades and destroys itself whether or not a
            // session was started.
            Flush ();
        }

        public void OnStorymapPressed()
        {
            // The empty array plays the audio event with no parameters.
            ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ui/ui_storymap_button", true, new KeyValuePair<string, float>[0]);
            GoToStorymap ();
            Flush ();
        }

        /// <summary>
        /// Going to the storymap here means showing the main navigation panel and the resources
        /// panel.
        /// </summary>
        private void GoToStorymap()
        {
            ASingleton<UIManager>.Instance.ShowPanel("PanelMainNavi");
            ASingleton<UIManager>.Instance.ShowPanel("PanelResources");
        }
    }
}
