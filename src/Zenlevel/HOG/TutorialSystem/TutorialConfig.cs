/*
 * Holds the ordered tutorial steps and the first story beat as an editor-created asset.
 * TutorialsById is built lazily on first access by mapping each step's item id to the Tutorial
 * found in the player's inventory at that moment, and it is not rebuilt afterwards. Each step
 * entry resolves its Tutorial and FSM path through the player inventory on every access.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlevel.Logging;
using System;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;


namespace Zenlevel.HOG.TutorialSystem
{
    [CreateAssetMenu(fileName = "TutorialConfig", menuName = "Configuration/Tutorial/TutorialConfig")]
    public class TutorialConfig : ScriptableObject
    {
        [SerializeField] TutorialStepReorderableList tutorialSteps;
        [Header("First storybeat:")]
        [SerializeField] StoryBeat firstStorybeat;

        Dictionary<int, Tutorial> tutorialsById;


        public TutorialStepReorderableList TutorialSteps { get { return tutorialSteps; } }
        public StoryBeat FirstStorybeat { get { return firstStorybeat; } }

        public Dictionary<int, Tutorial> TutorialsById
        {
            get
            {
                if (tutorialsById == null)
                {
                    CacheTutorialsById();
                }

                return tutorialsById;
            }
        }
        void CacheTutorialsById()
        {
            tutorialsById = new Dictionary<int, Tutorial>();
            for (var i = 0; i < tutorialSteps.Count; i++)
            {
                // Dictionary.Add throws if two steps share a tutorial item id; a step whose
                // tutorial is missing from the inventory adds whatever TryGetItem returned.
                tutorialsById.Add(tutorialSteps[i].TutorialItemId, tutorialSteps[i].Tutorial);
            }
        }
    }
    [System.Serializable]
    public class TutorialStepReorderableList : ReorderableList<TutorialStepEntry> { }

    [Serializable]
    public class TutorialStepEntry : AReorderableListEntry
    {
        [SerializeField, ForeignKey(typeof(Tutorial))] int tutorialItemId;
        [SerializeField] bool suppressFSM;

        public bool SuppressFsm { get { return suppressFSM; } }
        public int TutorialItemId
        {
            get { return tutorialItemId; }
            set { tutorialItemId = value; }
        }
        public Tutorial Tutorial
        {
            get
            {
                Tutorial tuto;
                // A missing tutorial is logged as an error rather than thrown, and the out value
                // from TryGetItem is returned unchanged.
                if (!ModelManager.Instance.Player.TryGetItem(tutorialItemId, out tuto))
                {
                    HogLog.LogError("Tutorial id " + tutorialItemId + " doesnt exist in PlayerInventory!");
                }
                return tuto;
            }
        }
        public string TutorialFsm
        {
            get
            {
                //check if FSM is intentionally suppressed
                if (suppressFSM)
                {
                    // The warning reads Tutorial.TutorialFsm, so the inventory lookup still runs
                    // when the FSM is suppressed; callers get null instead of a path.
                    HogLog.LogWarning($"Suppressing FSM {System.IO.Path.GetFileNameWithoutExtension(Tutorial.TutorialFsm)} because of configuration.", LogChannel.Tutorial);
                    return null;
                }
                else return Tutorial.TutorialFsm;
            }
        }
    }
}
