/*
 * Loads one state-machine prefab for each configured tutorial step still pending, keeps the
 * instances as inactive children indexed by Id, and starts the first unsuppressed unfinished step
 * in config order. Initialize filters steps through MarkForLoading into a name list and a
 * name-to-item map, LoadAllTutorialFsms requests each prefab with OnFSMLoaded as callback, and
 * once the callback count matches the name count AllTutorialsLoaded sets IsInitialized and calls
 * StartLatestTutorial. CurrentTutorialId holds -1 while nothing runs; StartTutorial sets it and
 * FinishTutorial clears it before the next step is picked. State changes go through
 * TransactionManager. A FlushTutorialSystemSignal destroys every instance and optionally
 * reinitializes.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenlevel.AssetBundle;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.StateMachine;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;

namespace Zenlevel.HOG.TutorialSystem
{
    public class TutorialManager : ASingleton<TutorialManager>, IHOGInitializable
    {
        public const int INTRO_TUTORIAL_ID = 338;

        /// <summary>
        /// Prefab names requested in this load pass; OnFSMLoaded compares its Count with
        /// numFsmsLoaded, and AllTutorialsLoaded clears it.
        /// </summary>
        List<string> tutorialFSMNames = new List<string>();
        /// <summary>
        /// Maps each requested prefab name to its Tutorial so the loaded instance gets its item;
        /// Add throws if two steps share a TutorialFsm.
        /// </summary>
        Dictionary<string, Tutorial> tutorialsBeingLoaded = new Dictionary<string, Tutorial>();

        /// <summary>
        /// FSM instances keyed by Id; an id is absent if its step had no FSM, was skipped or
        /// finished, or its prefab lacked the component.
        /// </summary>
        Dictionary<int, TutorialStateMachineComponent> tutorialsById = new Dictionary<int, TutorialStateMachineComponent>();

        /// <summary>
        /// Counts every callback, even for prefabs destroyed for lacking the component, so one bad
        /// prefab cannot stall initialization.
        /// </summary>
        int numFsmsLoaded;

        public bool IsInitialized { get; private set; }
        public int CurrentTutorialId { get; private set; }
        public bool IsTutorialRunning { get { return CurrentTutorialId != -1; } }

        TutorialConfig tutorialConfig { get { return ConfigManager.Instance.TutorialConfig; } }


        protected override void Awake()
        {
            base.Awake();
            Signals.Get<FlushTutorialSystemSignal>().AddListener(OnFlushTutorial);
        }

        void OnDestroy()
        {
            Signals.Get<FlushTutorialSystemSignal>().RemoveListener(OnFlushTutorial);
        }

        public void Initialize()
        {
            HogLog.LogRelease(string.Format("Initializing Tutorial System"), LogChannel.Tutorial);
            tutorialsById = new Dictionary<int, TutorialStateMachineComponent>();
            tutorialsBeingLoaded = new Dictionary<string, Tutorial>();
            tutorialFSMNames = new List<string>();

            for (int i = 0; i < tutorialConfig.TutorialSteps.Count; i++)
            {
                MarkForLoading(tutorialConfig.TutorialSteps[i]);
            }

            // Must precede LoadAllTutorialFsms: with nothing to load it calls AllTutorialsLoaded
            // at once, which may start a tutorial, and resetting afterwards would erase that id.
            CurrentTutorialId = -1;
            LoadAllTutorialFsms();
        }

        /// <summary>
        /// Steps with no item, a finished item or an empty TutorialFsm are skipped; an outdated
        /// item is marked Finished and skipped.
        /// </summary>
        void MarkForLoading(TutorialStepEntry tutorialEntry)
        {
            Tutorial tutItem = tutorialEntry.Tutorial;

            if (tutItem == null)
            {
                HogLog.LogWarning(string.Format("Tutorial {0} not in ItemDatabase! No instancing made.", tutorialEntry.TutorialFsm), LogChannel.Tutorial);
                return;
            }

            if (tutItem.State == TutorialState.Finished)
            {
                return;
            }

            // Such a step can still be started; StartTutorial(int) finds no FSM and falls back to
            // the item database.
            if (string.IsNullOrEmpty(tutorialEntry.TutorialFsm))
            {
                return;
            }

            // Check if tutorial is outdated before loading it. If no longer required, outdate it.
            if (tutItem.IsOutdated && tutItem.State != TutorialState.Finished)
            {
                OutdateTutorial(tutItem);
                return;
            }

            tutorialFSMNames.Add(tutorialEntry.TutorialFsm);
            tutorialsBeingLoaded.Add(tutorialEntry.TutorialFsm, tutItem);
        }

        /// <summary>
        /// With an empty map no callback would come, so completion runs directly; otherwise one
        /// load request per name uses OnFSMLoaded as callback.
        /// </summary>
        void LoadAllTutorialFsms()
        {
            if (tutorialsBeingLoaded.Count == 0)
            {
                AllTutorialsLoaded();
                return;
            }

            for (int i = 0; i < tutorialFSMNames.Count; i++)
            {
                AssetBundleManager.LoadAssetPrefab<GameObject>(tutorialFSMNames[i], OnFSMLoaded, AssetBundleManager.BundleUnloadMode.UnloadInactive);
            }
        }

        void OnFSMLoaded(string name, GameObject fsmPrefab)
        {
            GameObject fsmGO = (GameObject)Instantiate(fsmPrefab);
            // Drops the (Clone) suffix Unity adds to instantiated objects.
            fsmGO.name = fsmPrefab.name;
            fsmGO.transform.parent = transform;

            TutorialStateMachineComponent newTut = fsmGO.GetComponent<TutorialStateMachineComponent>();
            // Instances stay inactive here; StartTutorial later calls Initialize on the one it
            // starts.
            fsmGO.SetActive(false);

            if (newTut == null)
            {
                HogLog.LogError(string.Format("FSM prefab {0} has no TutorialStateMachineComponent! Destroying.", fsmPrefab.name), LogChannel.Tutorial);
                Destroy(fsmGO);
            }
            else
            {
                // The lookup uses the prefab's own name, so each prefab must be named exactly as
                // its TutorialFsm; Add throws if two prefabs share an Id.
                newTut.TutorialItem = tutorialsBeingLoaded[fsmPrefab.name];
                tutorialsById.Add(newTut.Id, newTut);
            }

            numFsmsLoaded++;

            // When all FSMs are loaded, the TutorialSystem is initialized
            if (tutorialFSMNames.Count == numFsmsLoaded)
            {
                AllTutorialsLoaded();
            }
        }

        /// <summary>
        /// tutorialsBeingLoaded is kept; IsInitialized is set before StartLatestTutorial runs.
        /// </summary>
        void AllTutorialsLoaded()
        {
            tutorialFSMNames.Clear();
            IsInitialized = true;
            StartLatestTutorial();
        }


        /// <summary>
        /// CurrentTutorialId is left as is here; only the reinitialize path resets it, through
        /// Initialize.
        /// </summary>
        void OnFlushTutorial(bool reinitialize)
        {
            foreach (KeyValuePair<int, TutorialStateMachineComponent> pair in tutorialsById)
            {
                Destroy(pair.Value.gameObject);
            }

            tutorialFSMNames.Clear();
            tutorialsBeingLoaded.Clear();
            tutorialsById.Clear();

            numFsmsLoaded = 0;
            IsInitialized = false;

            if (reinitialize)
            {
                Initialize();
            }
        }
        /// <summary>
        /// Called on tutorial system initialization, handles the start of the latest available tutorial
        /// </summary>
        public void StartLatestTutorial()
        {
            for (int i = 0; i < tutorialConfig.TutorialSteps.Count; i++)
            {
                if(tutorialConfig.TutorialSteps[i].SuppressFsm)
                {
                    continue;
                }

                // A step whose Tutorial is null is passed over, as MarkForLoading tolerates it.
                if (tutorialConfig.TutorialSteps[i].Tutorial != null && tutorialConfig.TutorialSteps[i].Tutorial.State != TutorialState.Finished)
                {
                    StartTutorial(tutorialConfig.TutorialSteps[i].Tutorial.Id);
                    break;
                }
            }
        }

        /// <summary>
        /// Begins all FSM related to an tutorial id and tries to run them. 
        /// If a tutorial FSM is not present, then it runs the tutorial script straight away.
        /// </summary>
        /// <param name="id">The id of the tutorial.</param>
        public void StartTutorial(int id)
        {
            if (IsTutorialRunning)
            {
                HogLog.LogWarning(string.Format("Tutorial Id #{0} is already running! Aborting.", CurrentTutorialId), LogChannel.Tutorial);
                return;
            }

            TutorialStateMachineComponent tutorialFSM;

            if (tutorialsById.TryGetValue(id, out tutorialFSM))
            {
                // A tutorial with this id has an FSM. Get the respective tutorial item, and run the args.
                StartTutorial(tutorialFSM.TutorialItem, tutorialFSM);
            }
            else
            {
                Tutorial tut;

                if (ModelManager.Instance.ItemDatabase.TryGetItemById<Tutorial>(id, out tut))
                {
                    StartTutorial(tut);
                }
                else
                {
                    HogLog.LogError(string.Format("Tutorial Id #{0} does not exist in the ItemDB! Aborting.", id), LogChannel.Tutorial);
                    return;
                }
            }
        }

        /// <summary>
        /// Finishes a tutorial based on an id. After finishing, starts the next tutorial.
        /// </summary>
        /// <param name="id">The Id of the tutorial to finish.</param>
        public void FinishTutorial(int id, bool force = false)
        {
            if (!IsTutorialRunning && !force)
            {
                HogLog.LogWarning("There are no tutorials running! Aborting. Do you maybe want to force finish?", LogChannel.Tutorial);
                return;
            }

            Tutorial tutorial;

            // Try to get the tutorial item from player inventory
            if (ModelManager.Instance.Player.TryGetItem(id, out tutorial))
            {
                FinishTutorial(tutorial);
                StartLatestTutorial();
            }
            else
            {
                HogLog.LogError(string.Format("Tried to finish an tutorial with invalid id (#{0})! Aborting.", id), LogChannel.Tutorial);
            }
        }

        /// <summary>
        /// A None item moves to Started by transaction; other unfinished states, such as Started,
        /// pass with no transaction. CurrentTutorialId is set on both paths; without an FSM it
        /// stays current until FinishTutorial runs.
        /// </summary>
        void StartTutorial(Tutorial tutorialItem, TutorialStateMachineComponent tutorialFSM = null)
        {
            // Start tutorial stops tutorials which are already finished
            switch (tutorialItem.State)
            {
                case TutorialState.Finished:
                    HogLog.LogWarning(string.Format("Tried to start a previously finished tutorial (Id #{0})! Aborting.", tutorialItem.Id), LogChannel.Tutorial);
                    return;

                case TutorialState.None:
                    HogLog.LogRelease(string.Format("Tutorial Id #{0} was never started before. Saving status as Started.", tutorialItem.Id), LogChannel.Tutorial);
                    TransactionManager.Instance.AttemptTransaction(tutorialItem.GetTransaction(TutorialState.Started));
                    break;
            }

            if (tutorialFSM != null)
            {
                HogLog.LogRelease(string.Format("Initializing tutorial {0} ({1})!", tutorialFSM.Id, tutorialFSM.gameObject.name), LogChannel.Tutorial);
                tutorialFSM.Initialize();
            }
            else
            {
                HogLog.LogRelease(string.Format("Initializing tutorial {0} (no custom FSM)!", tutorialItem.Id), LogChannel.Tutorial);
            }

            CurrentTutorialId = tutorialItem.Id;
        }

        /// <summary>
        /// Writes Finished without starting the item or touching CurrentTutorialId.
        /// </summary>
        void OutdateTutorial(Tutorial tutorialItem)
        {
            HogLog.LogRelease(string.Format("Outdating tutorial id {0}!", tutorialItem.Id), LogChannel.Tutorial);
            TransactionManager.Instance.AttemptTransaction(tutorialItem.GetTransaction(TutorialState.Finished));
        }

        /// <summary>
        /// Only items past None and not Finished proceed: Finished is written, the FSM instance is
        /// destroyed and dropped if present, and CurrentTutorialId returns to -1.
        /// </summary>
        void FinishTutorial(Tutorial tutorialItem)
        {
            switch (tutorialItem.State)
            {
                case TutorialState.Finished:
                    HogLog.LogWarning(string.Format("Tried to finish a previously finished tutorial (Id #{0})! Aborting.", tutorialItem.Id), LogChannel.Tutorial);
                    return;

                case TutorialState.None:
                    HogLog.LogWarning(string.Format("Tutorial Id #{0} was never started before! Aborting.", tutorialItem.Id), LogChannel.Tutorial);
                    return;

                // Update the tuto and keep going with the rest
                default:
                    HogLog.LogRelease(string.Format("Finishing tutorial id {0}!", tutorialItem.Id), LogChannel.Tutorial);

                    TransactionManager.Instance.AttemptTransaction(tutorialItem.GetTransaction(TutorialState.Finished));

                    // Disabling the script, but only if a tutorial with such script exists
                    TutorialStateMachineComponent tutorialFSM;

                    if(tutorialsById.TryGetValue(tutorialItem.Id, out tutorialFSM))
                    {
                        HogLog.LogRelease(string.Format("Destroying Tutorial FSM {0}!", tutorialFSM.gameObject.name), LogChannel.Tutorial);
                        Destroy(tutorialFSM.gameObject); // we destroy it now to release its asset bundle, also who would want to activate a tutorial twice?
                        tutorialsById.Remove(tutorialItem.Id);
                    }

                    CurrentTutorialId = -1;
                    break;
            }
        }

        /// <summary>
        /// Reads the player inventory, not the item database; a missing id logs an error and
        /// returns false, so false may also mean the item is not owned.
        /// </summary>
        public bool IsTutorialAtState(int tutorialId, TutorialState state)
        {
            Tutorial t;

            if (ModelManager.Instance.Player.TryGetItem(tutorialId, out t))
            {
                return t.State == state;
            }
            else
            {
                HogLog.LogError(string.Format("Tutorial id {0} doesnt exist in PlayerInventory!", tutorialId));
                return false;
            }
        }

        public bool IsTutorialFinished(int tutorialId)
        {
            return IsTutorialAtState(tutorialId, TutorialState.Finished);
        }
    }
}
