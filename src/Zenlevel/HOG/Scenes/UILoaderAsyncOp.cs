/*
 * Scene-load dependency that instantiates and registers the UI screens a scene needs. Start
 * collects, from the chosen config lists, the screens not yet registered with UIManager and
 * requests their prefabs. Each loaded prefab is handled by ProcessScreen, which registers a copy
 * and removes the screen from the pending dictionary. IsDone waits until that dictionary is empty
 * and no audio bank is loading. Done then opens the screens marked to open on load.
 */
using System;
using System.Collections.Generic;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.UI;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.Scenes
{
    public class UILoaderAsyncOp : ISceneLoaderAsyncOp
    {
        /// <summary>
        /// Averages per-screen download progress. With nothing to load, it reports 1.
        /// </summary>
        public float Progress
        {
            get
            {
                if (bundlesProgresses == null || bundlesProgresses.Length == 0)
                {
                    return 1;
                }

                var sum = 0f;
                var count = bundlesProgresses.Length;
                for (int i = 0; i < count; i++)
                {
                    sum += bundlesProgresses[i];
                }

                return sum/count;
            }
        }

        /// <summary>
        /// Pending set: screens requested but not yet processed. When it is empty, loading is
        /// finished.
        /// </summary>
        private Dictionary<string, SceneUIConfigEntry> uiConfigByScreenName;
        private List<string> screenLoadList;
        private List<string> screensToOpen;
        private float[] bundlesProgresses;

        private bool loadGameUI;
        private bool loadMetagameUI;
        private bool loadCommonUI;
        private bool doAutoOpen;
        private bool preCacheSprites;

        public UILoaderAsyncOp(bool loadGameUI, bool loadMetagameUI, bool loadCommonUI = true,bool doAutoOpen = true, bool preCacheSprites = false)
        {
            this.loadGameUI = loadGameUI;
            this.loadMetagameUI = loadMetagameUI;
            this.loadCommonUI = loadCommonUI;
            this.doAutoOpen = doAutoOpen;
            this.preCacheSprites = preCacheSprites;
        }


        public void Start()
        {
            uiConfigByScreenName = new Dictionary<string, SceneUIConfigEntry>();
            screenLoadList = new List<string>();
            screensToOpen = new List<string>();

            if (loadGameUI)
            {
                CheckScreenList(ASingleton<ConfigManager>.Instance.UIConfig.IngameScreens);
            }

            if (loadMetagameUI)
            {
                CheckScreenList(ASingleton<ConfigManager>.Instance.UIConfig.MetagameScreens);
            }

            if (loadCommonUI)
            {
                CheckScreenList(ASingleton<ConfigManager>.Instance.UIConfig.CommonScreens);
            }

            if (preCacheSprites)
            {
                PreCacheSprites();
            }

            // Sized after all lists are checked, so each requested screen has its own progress
            // slot.
            bundlesProgresses = new float[screenLoadList.Count];

            for (int i = 0; i < screenLoadList.Count; i++)
            {
                var screen = screenLoadList[i];
                // Copies the loop index so each callback writes its own slot.
                var idx = i;
                AssetBundleManager.LoadAssetPrefab<GameObject>(
                    screen,
                    ProcessScreen,
                    (name, p) => { bundlesProgresses[idx] = p;},
                    AssetBundleManager.BundleUnloadMode.UnloadInactive);
            }

            // The requests are already issued; the pending dictionary tracks completion from here.
            screenLoadList.Clear();
        }

        private void PreCacheSprites()
        {
            List<string> spritesToPreCache = ASingleton<ConfigManager>.Instance.UIConfig.SpritesToPreCache;

            for (int i = 0 ; i < spritesToPreCache.Count ; ++i)
            {
                ASingleton<AsyncSpriteProvider>.Instance.PreCacheSprite(spritesToPreCache[i]);
            }
        }

        private void CheckScreenList(SceneUIConfigList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                CheckScreenForLoading(list[i]);
            }
        }

        /// <summary>
        /// Only unregistered screens are loaded. Screen names must be unique across the chosen
        /// lists, because Dictionary.Add throws on a repeat. Already registered screens can still
        /// be queued to open.
        /// </summary>
        private void CheckScreenForLoading(SceneUIConfigEntry entry)
        {
            var screenName = entry.Screen;
            Type type;
            if (!ASingleton<UIManager>.Instance.IsScreenRegistered(screenName, out type))
            {
                uiConfigByScreenName.Add(screenName, entry);
                screenLoadList.Add(screenName);
            }

            if (entry.OpenOnSceneLoaded)
            {
                screensToOpen.Add(screenName);
            }
        }

        private void ProcessScreen(string assetName, GameObject screenAsset)
        {
            IUIScreenController screenController = screenAsset.GetComponent<IUIScreenController>();
            if (screenController != null)
            {
                // Registers a new instance, not the prefab asset. The name is reset because
                // Instantiate appends "(Clone)".
                var go = UnityEngine.Object.Instantiate(screenAsset);
                go.name = screenAsset.name;
                screenController = go.GetComponent<IUIScreenController>();
                ASingleton<UIManager>.Instance.RegisterScreen(go.name, screenController, go.transform);
            }
            else
            {
                HogLog.LogError(string.Format("Loaded asset {0} does not contain a ScreenController!",screenAsset.name), LogChannel.UI);
            }

            // Removal uses the asset name, so a prefab must be named like its config Screen entry
            // for IsDone to become true. This happens even when no controller was found.
            uiConfigByScreenName.Remove(screenAsset.name);
        }

        public void Update()
        {
        }

        public bool IsDone()
        {
            return uiConfigByScreenName.Count == 0 && !ASingleton<HOGAudioManager>.Instance.IsAnyBankLoading();
        }

        /// <summary>
        /// Opening happens only here, after the scene has activated, and only if doAutoOpen is set.
        /// </summary>
        public void Done()
        {
            if (!doAutoOpen)
            {
                return;
            }

            for (int i = 0; i < screensToOpen.Count ; i++)
            {
                ASingleton<UIManager>.Instance.ShowScreen(screensToOpen[i]);
            }
        }
    }
}
