/*
 * Keeps the startup data for a hidden-object round: the full ordered list of objects and the
 * smaller set currently on show. PopulateItems fills the list and activates its first
 * InitialSetSize entries. Each ObjectFound call then drops the found object and activates the next
 * list entry, so the shown set slides forward through the list. currentObjectIndex is the cursor
 * the two methods share, and FoundAllObjects turns true once the shown set is empty.
 */
using System;
using System.Collections.Generic;

namespace Zenlevel.HOG.GameMode
{
	[Serializable]
	public class HOGameModeData : IGameModeStartupData
	{
		public Dictionary<HiddenObjectDifficulty, int> difficultySet;

		private List<HiddenObject> hiddenObjects;

		private HashSet<HiddenObject> currentObjects;

		private HiddenObjectListConfig hiddenObjectIds;

		private HOGGameModeType hogGameModeType;

		/// <summary>
		/// Cursor on the last list entry put into CurrentObjects; ObjectFound pre-increments it to
		/// reach the next one.
		/// </summary>
		private int currentObjectIndex = 0;

		private CameraHintsListConfig cameraHitsListConfig;

		public HOGameModeData(HiddenObjectListConfig hiddenObjectList)
		{
			Initialize();
			HiddenObjectIds = hiddenObjectList;
		}

		public HOGameModeData(HiddenObjectListConfig hiddenObjectList, HOGGameModeType variation, CameraHintsListConfig cameraHintsListConfig = null)
		{
			Initialize();
			HiddenObjectIds = hiddenObjectList;
			HOGGameModeType = variation;
			CameraHintsListConfig = cameraHintsListConfig;
		}

		public HOGameModeData(HOGGameModeType hogVariationType)
		{
			Initialize();
			HOGGameModeType = hogVariationType;
		}

		public HOGameModeData(HiddenObject[] hiddenObjs, HOGGameModeType hogVariationType = HOGGameModeType.Classic)
		{
			// Initialize must run first, as PopulateItems clears both collections.
			Initialize();
			HOGGameModeType = hogVariationType;
			// InitialSetSize is still its default of 4 at this point.
			PopulateItems(hiddenObjs);
		}

		public HOGGameModeType HOGGameModeType
		{
			get
			{
				return hogGameModeType;
			}

			set
			{
				hogGameModeType = value;
			}
		}

		public CameraHintsListConfig CameraHintsListConfig
		{
			get { return cameraHitsListConfig; }
			set { cameraHitsListConfig = value; }
		}

		private int initialSetSize = 4;

		public int InitialSetSize
		{
			get
			{
				return initialSetSize;
			}

			set
			{
				initialSetSize = value;
			}
		}

		public List<HiddenObject> HiddenObjects
		{
			get { return hiddenObjects; }
			set { hiddenObjects = value; }
		}

		public HashSet<HiddenObject> CurrentObjects
		{
			get
			{
				return currentObjects;
			}

			set
			{
				currentObjects = value;
			}
		}

		public HiddenObjectListConfig HiddenObjectIds
		{
			get
			{
				return hiddenObjectIds;
			}

			set
			{
				hiddenObjectIds = value;
			}
		}

		public bool FoundAllObjects
		{
			get { return CurrentObjects.Count == 0; }
		}

		private void Initialize()
		{
			hiddenObjects = new List<HiddenObject>();
			CurrentObjects = new HashSet<HiddenObject>();
		}

		public void PopulateItems(HiddenObject[] hiddenObjs)
		{
			hiddenObjects.Clear();
			CurrentObjects.Clear();

			hiddenObjects.AddRange(hiddenObjs);

			// With InitialSetSize 4, ten objects give limit 4 and two objects give limit 2.
			int limit = UnityEngine.Mathf.Clamp(this.InitialSetSize, 0, this.hiddenObjects.Count);

			for (this.currentObjectIndex = 0; this.currentObjectIndex < limit; ++this.currentObjectIndex)
			{
				HiddenObject current = this.hiddenObjects[this.currentObjectIndex];
				current.Activate();
				this.CurrentObjects.Add(current);
			}

			// Leaves the cursor on the last activated entry: limit 4 ends at 3 and limit 0 at -1,
			// so ObjectFound next shows entry 4 or entry 0.
			currentObjectIndex--;
		}

		public bool TrySetupHiddenObjects(HiddenObject[] allHiddenObjects)
		{
			// Without a non-empty id list this returns false and leaves both collections
			// untouched.
			bool foundIds = HiddenObjectIds != null && HiddenObjectIds.HiddenObjectIds != null &&
				HiddenObjectIds.HiddenObjectIds.Count > 0;

			if (foundIds)
			{
				PopulateItems(HiddenObjectIds.GetHiddenObjectsById(allHiddenObjects).ToArray());
			}

			return foundIds;
		}

		public HiddenObject ObjectFound(HiddenObject hiddenObj)
		{
			this.CurrentObjects.Remove(hiddenObj);

			currentObjectIndex++;
			// Past the list end nothing is added, so the shown set only shrinks until
			// FoundAllObjects is true.
			if (currentObjectIndex < this.hiddenObjects.Count)
			{
				HiddenObject candidate = this.hiddenObjects[currentObjectIndex];
				this.CurrentObjects.Add(candidate);
				candidate.Activate();

				return candidate;
			}
			else
			{
				// can't increment anymore
				return null;
			}
		}
	}
}
