/*
 * Runs the loading screen from global signals. Awake subscribes and creates a splash screen and a
 * scene screen as children, and Start puts the splash into FirstLoading. The first
 * GameReadyToBeginSignal picks the splash's next state and sets firstLoadingFinished. Every later
 * GameReadyToBeginSignal marks the scene screen as finished. Location changes go to the scene
 * screen only after that first load. Fading out the black fader and closing the splash are also
 * signal-driven.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.Scenes;
using Zenlevel.Loca;
using DG.Tweening;
using Location = Zenlevel.HOG.Inventory.Items.Location;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Zenlevel.HOG.UI.Loading
{
    public class LoadingScreenController : MonoBehaviour
    {
        [SerializeField]
        private Image faderImage;

        [SerializeField]
        private SplashLoadingContents splashScreenPrefab;

        [SerializeField]
        private SceneLoadingContents sceneScreenPrefab;

        private SplashLoadingContents splashScreen;
        private SceneLoadingContents sceneScreen;

        private StoryBeat latestUnlockedStoryBeat;
        private Location currentLocation;

        /// <summary>
        /// False until the first GameReadyToBeginSignal. It decides whether signals go to the
        /// splash or the scene screen.
        /// </summary>
        private bool firstLoadingFinished;

        private bool canAutoPlay
        {
            // True only when a story beat has been recorded and playing from the welcome screen is
            // not restricted.
            get { return latestUnlockedStoryBeat != null && !ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.PlayFromWelcomeScreen); }
        }

        private void Awake()
        {
            Signals.Get<LocationSetForSessionSignal>().AddListener(SetLocation);
            Signals.Get<SceneLoadProgressSignal>().AddListener(ShowProgress);
            Signals.Get<GameReadyToBeginSignal>().AddListener(OnLoadingCompleted);
            Signals.Get<RevealSplashLoadingSignal>().AddListener(DoFadeFromBlack);
            Signals.Get<RestorePlayerProfileSignal>().AddListener(FlushSplash);
            // The splash is created second, so it becomes the later sibling and draws above the
            // scene screen. Passing false to SetParent keeps the prefabs' local layout instead of
            // their world position.
            sceneScreen = Instantiate(sceneScreenPrefab);
            sceneScreen.transform.SetParent(transform,false);
            splashScreen = Instantiate(splashScreenPrefab);
            splashScreen.transform.SetParent(transform,false);

        }

        private void OnDestroy()
        {
            // Removes the same handlers added in Awake, so the signals do not call back into a
            // destroyed controller.
            Signals.Get<LocationSetForSessionSignal>().RemoveListener(SetLocation);
            Signals.Get<SceneLoadProgressSignal>().RemoveListener(ShowProgress);
            Signals.Get<GameReadyToBeginSignal>().RemoveListener(OnLoadingCompleted);
            Signals.Get<RevealSplashLoadingSignal>().RemoveListener(DoFadeFromBlack);
            Signals.Get<RestorePlayerProfileSignal>().RemoveListener(FlushSplash);
        }

        private void Start()
        {

            splashScreen.SetLoadingState(LoadingScreenState.FirstLoading);
          
        }

        

        /// <summary>
        /// When the splash exists, it takes the progress and the scene screen gets nothing.
        /// </summary>
        private void ShowProgress(string sceneName, float progress)
        {
           
            if (splashScreen != null)
            {
                splashScreen.SetProgress(progress);
                
            }
            else if (sceneScreen != null)
            {
                sceneScreen.SetProgress(progress);
            }
        }

        private void OnLoadingCompleted()
        {
            if (!firstLoadingFinished)
            {

                // When ProgressStoryBeat is restricted, both the story-beat lookup and the branch
                // below lead to FirstTime. Otherwise FirstTime needs canAutoPlay; with no recorded
                // beat, or with welcome-screen play restricted, the splash shows WelcomeBack.
                GetActiveStoryBeat();
                if (ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.ProgressStoryBeat))
                {
                    
                    splashScreen.SetLoadingState(LoadingScreenState.FirstTime);
                }
                else
                {
                    

                    splashScreen.SetLoadingState(canAutoPlay
                        ? LoadingScreenState.FirstTime
                        : LoadingScreenState.WelcomeBack);
                }
                firstLoadingFinished = true;
            }
            else
            {
            
                sceneScreen.SetLoadingState(LoadingScreenState.InGameLoadingFinished);
            }


           

        }
        

        private void SetLocation(int locationId)
        {
           
            // Locations set before the first load finishes are dropped, not queued.
            if (!firstLoadingFinished)
            {
                return;
            }

            sceneScreen.SetLocation(locationId);
            

            
        }

        private void GetActiveStoryBeat()
        {
            if (ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.ProgressStoryBeat))
            {
                latestUnlockedStoryBeat = ASingleton<ConfigManager>.Instance.TutorialConfig.FirstStorybeat;
            }

        }

        private void DoFadeFromBlack()
        {
            // Fades the fader to clear black over 0.5s. It is then deactivated so it no longer
            // covers the screen.
            faderImage.DOColor(new Color(0,0,0,0), 0.5f).OnComplete(() =>
            {
                faderImage.gameObject.SetActive(false);


            });

        }

        public void FlushSplash()
        {

            splashScreen.Flush();

        }
    }
}
