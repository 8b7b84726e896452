/*
 * Scene-load dependency that loads the story state-machine prefab named in the game session and
 * stores its StateMachineComponent back into that session. When the session names no asset, it is
 * finished immediately. It also counts as not done while any audio bank is still loading. Progress
 * follows the prefab download.
 */
using System;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.StateMachine;
using UnityEngine;

namespace Zenlevel.HOG.Scenes
{
    public class StoryplayFSMLoaderAsyncOp : ISceneLoaderAsyncOp
    {
        public float Progress { get; private set; }

        private readonly GameSessionVO sessionVO;

        public StoryplayFSMLoaderAsyncOp(GameSessionVO sessionVO)
        {
            this.sessionVO = sessionVO;
        }

        private StateMachineComponent loadedFsm;
        private bool isDone = false;

        public void Start()
        {
            // An empty or null asset name skips loading, and Progress stays 0.
            isDone = string.IsNullOrEmpty(sessionVO.StoryFSMAssetName);

            if (isDone)
            {
                return;
            }

            AssetBundleManager.LoadAssetPrefab<GameObject>(sessionVO.StoryFSMAssetName,
                (name, prefab) =>
                {
                    // Stores the component from the prefab asset itself, not from an instance.
                    sessionVO.StoryFSM = prefab.GetComponent<StateMachineComponent>();
                    isDone = true;
                },
                (name, f) => Progress = f,
                AssetBundleManager.BundleUnloadMode.UnloadInactive);
        }

        public void Update()
        {
        }

        public bool IsDone()
        {
            return isDone && !ASingleton<HOGAudioManager>.Instance.IsAnyBankLoading();
        }

        public void Done()
        {
        }
    }
}
