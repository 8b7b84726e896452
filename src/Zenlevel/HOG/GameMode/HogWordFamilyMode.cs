/*
 * Runs a competitive round as a series of object families. Setup shuffles the scene's objects and
 * the family types, then builds a shuffled group for each type other than None and Excluded,
 * capped at a per-mastery count. It disables the family objects left out and loads the first group
 * as the round's set. StartGameMode reloads that group and announces its family and size. Each
 * correct tap then either moves to the next group or, once the clamped number of requested
 * families is cleared, adds the time bonus and succeeds; familyIndex is the shared cursor into the
 * groups.
 */
using Zenlevel.HOG.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenlevel.Logging;
using Zenlevel.Loca;

namespace Zenlevel.HOG.GameMode
{
    public class HOGWordFamilyMode : HOGCompetitiveMode
    {
        private int familyIndex;
        private int masteryLevel;
        /// <summary>
        /// Holds the groups in the order they will be asked for; only types that had at least one
        /// object get a group.
        /// </summary>
        private List<FamilyGroup> requestedFamilyLists = new List<FamilyGroup>();
        private List<HiddenObject> hiddenObjects;

        public HOGWordFamilyMode(int masteryLevel, HiddenObject[] hiddenObjects)
        {
            this.masteryLevel = masteryLevel;
            this.hiddenObjects = new List<HiddenObject>(hiddenObjects);
        }

        public override GameModeUIConfig GameModeUiConfig()
        {
            return hogModeConfig.WordFamilyModeScreens;
        }

        public override void Setup(HOGameModeData gameModeData)
        {
            base.Setup(gameModeData);

            familyIndex = 0;
            hiddenObjects.Shuffle();

            // The cap on how many objects of one family can be asked for, taken at the clamped
            // mastery level.
            int maxFamilyCount = hogModeConfig.RequestedFamiliesObjects[Mathf.Clamp(masteryLevel, 0, hogModeConfig.RequestedFamiliesObjects.Length - 1)];
            List<ObjectFamilyType> familyTypes = new List<ObjectFamilyType>((ObjectFamilyType[])Enum.GetValues(typeof(ObjectFamilyType)));
            familyTypes.Remove(ObjectFamilyType.Excluded);
            familyTypes.Shuffle();

            for (int i = 0; i < familyTypes.Count; i++)
            {
                if (familyTypes[i] == ObjectFamilyType.None)
                {
                    continue;
                }

                List<HiddenObject> typedObjects = new List<HiddenObject>();

                int typeCount = 0;

                for (int j = 0; j < hiddenObjects.Count; j++)
                {
                    var hiddenObject = hiddenObjects[j];

                    // Every pass over a family type resets each object's active state. Excluded
                    // objects are hidden and caps set for earlier types are undone; the pass below
                    // reapplies them.
                    hiddenObject.gameObject.SetActive(hiddenObject.ObjectFamilyType != ObjectFamilyType.Excluded);

                    if (hiddenObject.ObjectFamilyType == familyTypes[i])
                    {
                        typeCount++;

                        // Objects are taken in shuffled order; with a cap of 3 and five objects of
                        // a type, the first three join the group and the other two are disabled.
                        if (typeCount <= maxFamilyCount)
                        {
                            typedObjects.Add(hiddenObject);
                        }
                        else
                        {
                            hiddenObject.gameObject.SetActive(false);
                        }
                    }
                }

                typedObjects.Shuffle();
                if (typedObjects.Count > 0)
                    requestedFamilyLists.Add(new FamilyGroup(familyTypes[i], typedObjects));
                else
                    HogLog.LogWarning(string.Format("No Object with family type found for family [{0}], check your configuration!", familyTypes[i]));
            }

            requestedFamilyLists.Shuffle();

            //Disable all objects that is not involved in this gamemode
            for (int j = 0; j < requestedFamilyLists.Count; j++)
            {
                // Re-disables every object of a grouped family that is not in its group, undoing
                // the reactivation done by later passes above.
                var nonFamilyObjects = hiddenObjects.FindAll((e) => e.ObjectFamilyType == requestedFamilyLists[j].ObjectFamilyType && !requestedFamilyLists[j].HiddenObjects.Contains(e));

                for (int i = 0; i < nonFamilyObjects.Count; i++)
                {
                    nonFamilyObjects[i].gameObject.SetActive(false);
                }
            }

            if (requestedFamilyLists.Count > 0)
            {
                currentGameModeData.InitialSetSize = requestedFamilyLists[familyIndex].HiddenObjects.Count;
                currentGameModeData.PopulateItems(requestedFamilyLists[familyIndex].HiddenObjects.ToArray());
            }
            else
            {
                HogLog.LogWarning(string.Format("No Object with found for family mode, check your configuration!"));
                // With no group at all, the mode fails during Setup.
                Failed();
            }
        }

        public override void StartGameMode()
        {
            base.StartGameMode();
            if (requestedFamilyLists.Count > 0)
            {
                // The set is loaded again here, because the base start only creates the timer.
                currentGameModeData.InitialSetSize = requestedFamilyLists[familyIndex].HiddenObjects.Count;
                currentGameModeData.PopulateItems(requestedFamilyLists[familyIndex].HiddenObjects.ToArray());
                Signals.Get<UpdateHiddenObjectFamilySignal>().Dispatch(requestedFamilyLists[familyIndex].ObjectFamilyType, currentGameModeData.CurrentObjects.Count);
            }
            else
            {
                HogLog.LogWarning(string.Format("No Object with found for family mode, check your configuration!"));
                Failed();
            }
        }

        protected override void OnObjectTapped(HiddenObject foundObject, bool pickObj)
        {
            if (!currentGameModeData.CurrentObjects.Contains(foundObject))
            {
                Signals.Get<WrongObjectTappedSignal>().Dispatch(foundObject);
                return;
            }

            var nextObject = currentGameModeData.ObjectFound(foundObject);

            Signals.Get<ObjectSetUpdatedSignal>().Dispatch(foundObject, nextObject);
            foundObject.Found(pickObj);
            Signals.Get<ObjectFoundSignal>().Dispatch(foundObject);

            // The number of families to clear before success, at the clamped mastery level.
            var familiesToFind = hogModeConfig.RequestedFamilies[Mathf.Clamp(masteryLevel, 0, hogModeConfig.RequestedFamilies.Length - 1)];

            if (currentGameModeData.FoundAllObjects)
            {
                familyIndex++;
                // The target is clamped to the groups that exist, so asking for 4 families with
                // only 2 groups ends the round after the second.
                if (familyIndex >= Mathf.Clamp(familiesToFind, 0, requestedFamilyLists.Count))
                {
                    CalculateBonus();
                    Succeeded();
                    return;
                }
                else
                {
                    currentGameModeData.InitialSetSize = requestedFamilyLists[familyIndex].HiddenObjects.Count;
                    currentGameModeData.PopulateItems(requestedFamilyLists[familyIndex].HiddenObjects.ToArray());
                    if (requestedFamilyLists[familyIndex].HiddenObjects.Count > 0)
                    {
                        // Announces the new group's first object as the next one, since the
                        // earlier signal carried what ObjectFound returned for the finished group.
                        Signals.Get<ObjectSetUpdatedSignal>().Dispatch(foundObject, requestedFamilyLists[familyIndex].HiddenObjects[0]);
                    }
                }
            }
            // Runs after every correct tap that did not end the round, sending the current family
            // and the size of the current object set.
            Signals.Get<UpdateHiddenObjectFamilySignal>().Dispatch(requestedFamilyLists[familyIndex].ObjectFamilyType, currentGameModeData.CurrentObjects.Count);
        }

        /// <summary>
        /// Pairs a family type with the objects asked for from it; both are fixed once the group is
        /// built.
        /// </summary>
        private struct FamilyGroup
        {
            private List<HiddenObject> hiddenObjects;
            private ObjectFamilyType objectFamilyType;

            public FamilyGroup(ObjectFamilyType objectFamilyType, List<HiddenObject> hiddenObjects)
            {
                this.objectFamilyType = objectFamilyType;
                this.hiddenObjects = hiddenObjects;
            }

            public List<HiddenObject> HiddenObjects
            {
                get
                {
                    return hiddenObjects;
                }
            }

            public ObjectFamilyType ObjectFamilyType
            {
                get
                {
                    return objectFamilyType;
                }
            }
        }
    }

    public class UpdateHiddenObjectFamilySignal : Zenlevel.HOG.Messaging.ASignal<ObjectFamilyType, int> { }
}
