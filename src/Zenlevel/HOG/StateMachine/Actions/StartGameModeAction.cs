/*
 * Starts the game mode chosen by GameMode when the state is entered. Photo and HiddenObject pack
 * Objects, Variation and CameraHints into one HOGameModeData, switch hints off or on, and
 * broadcast StartGameModeSignal in the same frame. Inspectable first loads a rig prefab from an
 * asset bundle, builds the level rig under it and sends its own data type. In that case the action
 * finishes only from the load callback, so the state waits for the load. Any other mode logs a
 * warning and finishes.
 */
using Zenlevel.AssetBundle;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.Loca;
using Zenlevel.Logging;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenlevel.HOG.StateMachine.Actions
{
    [ActionCategory("Deadline")]
    public class StartGameModeAction : FsmStateAction
    {
        public GameModeType GameMode;

        public HOGGameModeType Variation = HOGGameModeType.Classic;
        public HiddenObjectListConfig Objects;

        /// <summary>
        /// Range limits the inspector value to 1 through 4. It becomes InitialSetSize of the mode
        /// data.
        /// </summary>
        [Range(1, 4)] public int RequestedObjectSize = 4;
        
        public CameraHintsListConfig CameraHints;
        public InspectablesGameMode InspectablePrefab;
        public string InstructionLocaId;
        public bool FindHotSpotsInOrder;

        public bool FadeToBlackAtTheEnd;
        public float FadeDurationSecs;
        public float DarknessDurationSecs;
        public bool BlockInteraction;

        /// <summary>
        /// Code that runs on entering the state.
        /// </summary>
        public override void OnEnter()
        {
            HOGameModeData data = new HOGameModeData(Objects, Variation, CameraHints);
            data.InitialSetSize = RequestedObjectSize;

            switch (GameMode)
            {
                case GameModeType.Photo:
                    // Hints are switched off before the start signal is sent. The HiddenObject
                    // case below switches them on instead.
                    Signals.Get<DisableHintsSignal>().Dispatch();
                    Signals.Get<StartGameModeSignal>().Dispatch(GameMode, data);
                    break;
                case GameModeType.HiddenObject:
                    Signals.Get<EnableHintsSignal>().Dispatch();
                    Signals.Get<StartGameModeSignal>().Dispatch(GameMode, data);
                    break;
                case GameModeType.Inspectable:
                    StartInspectable();
                    return;
                default:
                    HogLog.LogWarning(string.Format("Gamemode type {0} is not supported at the moment in code. Please add support if you need it.", GameMode), LogChannel.StateMachine);
                    break;
            }

            // Inspectable returns above; its load callback calls Finish once loading is done.
            Finish();
        }

        private void StartInspectable()
        {
            // The lambda runs when the bundle asset is ready, which can be a later frame. All
            // inspector fields are read at that time, not when the state was entered.
            AssetBundleManager.LoadAssetPrefab<GameObject>("InspectableRig", (name, parentPrefab) =>
            {
                GameObject storyInspectableRig = Object.Instantiate(parentPrefab);
                // The loaded rig is parented to the main camera with worldPositionStays set to
                // false, so it keeps its local offset relative to the camera. The copy of
                // InspectablePrefab is then nested inside that rig.
                storyInspectableRig.transform.SetParent(Camera.main.transform, false);

                GameObject levelInspectableRig = Object.Instantiate(InspectablePrefab.gameObject);
                levelInspectableRig.transform.SetParent(storyInspectableRig.transform, false);

                InspectablesGameModeData inspectVO = new InspectablesGameModeData();
                inspectVO.InstructionText = Localization.GetLocaText(InstructionLocaId);
                inspectVO.FindHotSpotsInorder = FindHotSpotsInOrder;
                inspectVO.FadeToBlackAtTheEnd = FadeToBlackAtTheEnd;
                inspectVO.FadeDurationSecs = FadeDurationSecs;
                inspectVO.DarknessDurationSecs = DarknessDurationSecs;
                inspectVO.BlockInteraction = BlockInteraction;


                Signals.Get<StartGameModeSignal>().Dispatch(GameModeType.Inspectable, inspectVO);

                Finish();
            }, AssetBundleManager.BundleUnloadMode.UnloadInactive);
        }
    }
}
