/*
 * Keeps a list of UI entries, one for each hidden object in the current set, under a registered
 * container. When a HiddenObject or Photo mode starts, or when the set is reset, the entries are
 * destroyed and rebuilt from HOGameModeData. When the set is updated, the matching entry is
 * refilled in place. Panel properties choose reversed or scrambled letters for new entries. The
 * hangman variant hides the HiddenObjectHud panel, switches its entries into hangman mode after a
 * start and passes revealed letters to each entry.
 */
using System.Collections.Generic;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	public class HangmanObjectListPanelController : HiddenObjectListPanelController
	{
		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			ASingleton<UIManager>.Instance.HidePanel("HiddenObjectHud");
		}

		public override void AddListeners()
		{
			base.AddListeners();
			Signals.Get<AddNewHangmanLetterSignal>().AddListener(AddNewLetter);
		}

		public override void RemoveListeners()
		{
			base.RemoveListeners();
			Signals.Get<AddNewHangmanLetterSignal>().RemoveListener(AddNewLetter);
		}

		private void AddNewLetter(char[] letters)
		{
			// The same letters go to every entry.
			for (int i = 0; i < objEntries.Count; i++)
			{
				objEntries[i].AddLetters(letters);
			}
		}

		protected override void OnGameModeStarted(GameModeType type, IGameModeStartupData data)
		{
			// For HiddenObject and Photo modes the base rebuilds the entries first, so hangman
			// mode is set on the fresh ones.
			base.OnGameModeStarted(type, data);
			for (int i = 0; i < objEntries.Count; i++)
			{
				objEntries[i].HangmanMode = true;
				objEntries[i].UpdateUI();
			}
		}

		/// <summary>
		/// Repeats the base lookup without calling it.
		/// </summary>
		protected override void OnObjectSetUpdated(HiddenObject currentObj, HiddenObject newObj)
		{
			for (int i = 0; i < objEntries.Count; i++)
			{
				if (currentObj == objEntries[i].HiddenObject)
				{
					objEntries[i].SetInfo(newObj, false);
					break;
				}
			}
		}
	}
	public class HiddenObjectListPanelController : APanelScreenController<HiddenObjectListPanelProperties>
	{		
		[SerializeField]
		private HiddenObjectListEntry template;

		[SerializeField]
		protected Transform listContainer;

		public const string HIDDEN_OBJECT_LIST_ENTRY_CONTAINER_ID = "HiddenObjectList";

		protected List<HiddenObjectListEntry> objEntries;

		public override void AddListeners()
		{
			base.AddListeners();
			Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
			Signals.Get<ObjectSetUpdatedSignal>().AddListener(OnObjectSetUpdated);
			Signals.Get<ObjectSetResetedSignal>().AddListener(OnObjectSetReseted);
		}

		public override void RemoveListeners()
		{
			base.RemoveListeners();
			Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
			Signals.Get<ObjectSetUpdatedSignal>().RemoveListener(OnObjectSetUpdated);
			Signals.Get<ObjectSetResetedSignal>().RemoveListener(OnObjectSetReseted);
		}

		protected override void Awake()
		{
			base.Awake();
			objEntries = new List<HiddenObjectListEntry>();
			// Registers the list container under the id "HiddenObjectList", the same text as
			// HIDDEN_OBJECT_LIST_ENTRY_CONTAINER_ID.
			UIRegistryComponent registryComponent = listContainer.gameObject.AddComponent<UIRegistryComponent>();
			registryComponent.ElementId = "HiddenObjectList";
			registryComponent.Register();
		}

		protected virtual void OnGameModeStarted(GameModeType type, IGameModeStartupData data)
		{
			// Other mode types leave the current list as it is.
			switch (type)
			{
				case GameModeType.HiddenObject:
				case GameModeType.Photo:
					Cleanup();
					StartupHOG(data);
					break;
			}
		}

		private void OnObjectSetReseted(IGameModeStartupData data)
		{
			Cleanup();
			StartupHOG(data);
		}

		private void Cleanup()
		{
			for (int i = 0; i < objEntries.Count; i++)
			{
				Object.Destroy(objEntries[i].gameObject);
			}
			objEntries.Clear();
		}

		/// <summary>
		/// Entries are matched by reference; only the first match is refilled, and an object with
		/// no entry changes nothing.
		/// </summary>
		protected virtual void OnObjectSetUpdated(HiddenObject currentObj, HiddenObject newObj)
		{
			for (int i = 0; i < objEntries.Count; i++)
			{
				if (currentObj == objEntries[i].HiddenObject)
				{
					objEntries[i].SetInfo(newObj, false);
					break;
				}
			}
		}

		private void StartupHOG(IGameModeStartupData data)
		{
			// Data that is not HOG data logs an error and leaves the list empty, since both
			// callers clear it first.
			HOGameModeData gameModeData = data as HOGameModeData;
			if (gameModeData == null)
			{
				Debug.LogError("[HiddenObjectListPanel] The passed in game data is not for hidden object game mode!");
				return;
			}
			int index = 0;
			foreach (HiddenObject currentObject in gameModeData.CurrentObjects)
			{
				HiddenObjectListEntry hiddenObjectListEntry = AddObject(currentObject);
				// Every entry but the last shows a separator: with 4 objects, indexes 0 to 2 show
				// one.
				hiddenObjectListEntry.DisplaySeparator(index != gameModeData.CurrentObjects.Count - 1);
				index++;
			}
		}

		private HiddenObjectListEntry AddObject(HiddenObject obj)
		{
			HiddenObjectListEntry ent = Object.Instantiate(template);
			// Reversal wins when both flags are set, so scrambling applies only without it.
			if (properties.ReverseLetters)
			{
				ent.ReverseLetters = true;
			}
			else if (properties.ScrambleLetters)
			{
				ent.ScrambleLetters = true;
			}
			ent.SetInfo(obj, true);
			// Passing false keeps the template's local position, rotation and scale relative to
			// the container.
			ent.transform.SetParent(listContainer, false);
			ent.gameObject.SetActive(true);
			objEntries.Add(ent);
			return ent;
		}
	}
}
