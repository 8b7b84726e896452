/*
 * Runs a competitive round in stages that must be memorized. Setup shuffles the scene's objects,
 * splits them into fixed-size steps from MemorySteps and loads the first step as the round's
 * object set. Each time a step's list is shown, a fade timer sized by the step's object count
 * runs. When that timer expires or a hide is requested, the list is hidden and a cooldown timer
 * starts. Finding every object in a step moves to the next step and shows its list, until the step
 * count reaches the mastery level and the bonus and success follow.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using UnityEngine;
using System.Linq;

namespace Zenlevel.HOG.GameMode
{
    public class HOGMemoryMode : HOGCompetitiveMode
    {
        /// <summary>
        /// Also serves as the number of steps to clear before the mode succeeds.
        /// </summary>
        private int masteryLevel;
        private HOGTimer memoryPanelFadeTimer;
        private HOGTimer memoryPanelCooldown;

        private int step;
        /// <summary>
        /// Holds one array per step, sized by the matching MemorySteps entry; the array at index
        /// step is the set in play.
        /// </summary>
        private List<HiddenObject[]> stepObjects;

        /// <summary>
        /// A copy of the array passed in, so shuffling it leaves the caller's array order as it
        /// was.
        /// </summary>
        private List<HiddenObject> hiddenObjects;

        public HOGMemoryMode(int masteryLevel, HiddenObject[] hiddenObjects)
        {
            this.masteryLevel = masteryLevel;
            this.hiddenObjects = new List<HiddenObject>(hiddenObjects);
        }

        public override GameModeUIConfig GameModeUiConfig()
        {
            return hogModeConfig.MemoryModeUIConfig;
        }

        public override void AddListeners()
        {
            base.AddListeners();

            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<RequestShowObjectListSignal>().AddListener(OnShowObjectListRequested);
            Signals.Get<RequestHideObjectListSignal>().AddListener(OnHideObjectListRequested);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();

            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<RequestShowObjectListSignal>().RemoveListener(OnShowObjectListRequested);
            Signals.Get<RequestHideObjectListSignal>().RemoveListener(OnHideObjectListRequested);
        }

        private void OnGameModeStarted(GameModeType arg1, IGameModeStartupData arg2)
        {
            ShowObjectsPanel();
        }

        private void OnShowObjectListRequested()
        {
            ShowObjectsPanel();
        }

        private void ShowObjectsPanel()
        {
            // The list stays visible for the per-object delay times the step size; 1.5 seconds per
            // object and a step of 4 gives 6 seconds.
            memoryPanelFadeTimer = new HOGTimer(hogModeConfig.MemoryUiFadeDelayPerObject * hogModeConfig.MemorySteps[step], true);
            memoryPanelFadeTimer.HOGTimerType = HOGTimerType.MemoryModeFadeTime;
            memoryPanelFadeTimer.Start();
            Signals.Get<ShowObjectListSignal>().Dispatch(stepObjects[step]);
        }

        private void OnHideObjectListRequested()
        {
            // Assumes the list was shown first, since the fade timer is only created in
            // ShowObjectsPanel.
            memoryPanelFadeTimer.Stop();

            memoryPanelCooldown = new HOGTimer(hogModeConfig.MemoryUiCooldown, true);
            memoryPanelCooldown.HOGTimerType = HOGTimerType.MemoryModeCooldown;
            memoryPanelCooldown.Start();
            Signals.Get<HideObjectListSignal>().Dispatch();
        }

        /// <summary>
        /// Builds the steps before the game mode starts, so the list shown at its start has them.
        /// </summary>
        public override void Setup(HOGameModeData gameModeData)
        {
            base.Setup(gameModeData);

            // Shuffling first makes each step a random pick of the scene's objects.
            hiddenObjects.Shuffle();

            int index = 0;
            int itemIndex = 0;

            //Create empty containers based on steps
            stepObjects = new List<HiddenObject[]>();

            for (int i = 0; i < hogModeConfig.MemorySteps.Length; i++)
            {
                stepObjects.Add(new HiddenObject[hogModeConfig.MemorySteps[i]]);
            }

            //Populate all containers
            for (int i = 0; i < hiddenObjects.Count; i++)
            {
                hiddenObjects[i].gameObject.SetActive(true);

                // Fills the steps in order and moves to the next array when one is full. With
                // MemorySteps {3, 4} and 10 objects, the first 3 go to step 0 and the next 4 to
                // step 1; the loop then stops, so the last 3 are not activated here. With fewer
                // objects than slots, the remaining slots stay null.
                stepObjects[index][itemIndex] = hiddenObjects[i];

                itemIndex++;

                if (itemIndex >= stepObjects[index].Length)
                {
                    itemIndex = 0;
                    index++;
                }

                if (index >= hogModeConfig.MemorySteps.Length)
                    break;
            }

            // InitialSetSize is the array length, so it counts any unfilled slots.
            currentGameModeData.InitialSetSize = stepObjects[0].Length;
            currentGameModeData.PopulateItems(stepObjects[0]);
        }

        public override void Update()
        {
            if (memoryPanelFadeTimer != null)
            {
                // The Running check makes the hide and cooldown fire once, on the first frame the
                // fade timer has run out.
                if (memoryPanelFadeTimer.CurrentTime() <= 0 && memoryPanelFadeTimer.Running)
                {
                    Signals.Get<HideObjectListSignal>().Dispatch();
                    memoryPanelFadeTimer.Stop();

                    memoryPanelCooldown = new HOGTimer(hogModeConfig.MemoryUiCooldown, true);
                    memoryPanelCooldown.HOGTimerType = HOGTimerType.MemoryModeCooldown;
                    memoryPanelCooldown.Start();
                }
            }

            if (memoryPanelCooldown != null)
            {
                // The cooldown is only stopped here once it runs out; nothing else in this class
                // reads it.
                if (memoryPanelCooldown.CurrentTime() <= 0 && memoryPanelCooldown.Running)
                {
                    memoryPanelCooldown.Stop();
                }
            }
        }

        /// <summary>
        /// Replaces the base handler. It has no photo-clue wait and sends no set-updated signal,
        /// and completion is judged per step.
        /// </summary>
        protected override void OnObjectTapped(HiddenObject foundObject, bool pickObj)
        {
            if (!currentGameModeData.CurrentObjects.Contains(foundObject))
            {
                Signals.Get<WrongObjectTappedSignal>().Dispatch(foundObject);
                return;
            }
            currentGameModeData.ObjectFound(foundObject);
            foundObject.Found(pickObj);
            Signals.Get<ObjectFoundSignal>().Dispatch(foundObject);

            if (currentGameModeData.FoundAllObjects)
            {
                step++;

                // With masteryLevel 2, the mode succeeds when the second step is cleared; before
                // that, the next step's set is loaded and its list shown.
                if (step >= masteryLevel)
                {
                    CalculateBonus();
                    Succeeded();
                    return;
                }
                else
                {
                    currentGameModeData.InitialSetSize = stepObjects[step].Length;
                    currentGameModeData.PopulateItems(stepObjects[step]);
                    ShowObjectsPanel();
                }
            }
        }
    }

    public class HideObjectListSignal : ASignal { }
    public class ShowObjectListSignal : ASignal<HiddenObject[]> { }
    public class RequestShowObjectListSignal : ASignal { }
    public class RequestHideObjectListSignal : ASignal { }
}
