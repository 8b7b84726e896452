using System;
using System.Collections.Generic;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.IO;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.UI.Tutorial;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
	/// <summary>
	/// Represents the actual game mode behavior, to be added to a scene and implement GameMode
	/// parent class. Abstract, must be derived by all game modes.
	/// </summary>
	public class HOGameMode : AGameMode<HOGameModeData>
	{
		/// <summary>
		/// List of available hidden objects. Used to populate main hidden object set list.
		/// </summary>
		private HiddenObjectPoolConfig hiddenObjectPoolconfig;

		/// <summary>
		/// Custom mode instance that encapsulates custom behavior for hidden objects
		/// </summary>
		protected IHOGModeVariation hogModeVariation;

		/// <summary>
		/// The provider for the ui to use in the HOG mode
		/// </summary>
		protected GameModeUIConfig hogModeVariationScreens;

		/// <summary>
		/// Registry of all present hidden objects
		/// </summary>
		protected HiddenObject[] childHiddenObjects;

		/// <summary>
		/// The current Location that is being played
		/// </summary>
		protected Location location;

		/// <summary>
		/// Size of picking dummy
		/// </summary>
		protected float thumbSize = 0f;

		/// <summary>
		/// Flag that says if the game mode should ignore any clicks received
		/// </summary>
		private bool isObjectPickingBlocked;

		protected override void Awake()
		{
			base.Awake();

			hiddenObjectPoolconfig = GetComponent<HiddenObjectPoolConfig>();
			if (hiddenObjectPoolconfig == null)
			{
				HogLog.LogError("Hidden Object Pool Config for this level is not in the same object as the " +
								"HOGameMode component and will be null!", LogChannel.Gameplay);
			}

			// GetComponentsInChildren skips inactive children by default, so a hidden object
			// disabled at Awake never enters this registry and can't be picked, shown by the scene
			// signals or drawn by PopulateObjectList.
			childHiddenObjects = gameObject.GetComponentsInChildren<HiddenObject>();
		}

		/// <summary>
		/// Triggers the game mode setup method, which by default asks persistence/db/save for a set of hidden objects for current level. Needs
		/// to be ran on every inheritor.
		/// </summary>
		public override void Setup(HOGameModeData gameModeData)
		{
			// When the data carries hidden object ids, the sets are built from the children here.
			// Otherwise they stay as given and StartGameMode fills them later.
			CurrentGameModeData = gameModeData;

			if (CurrentGameModeData != null)
			{
				CurrentGameModeData.TrySetupHiddenObjects(childHiddenObjects);
			}

			thumbSize = ConfigManager.Instance.HOGModeConfig.ThumbSize;
			// Cleared on every setup so a block left over from a previous run doesn't swallow the
			// clicks of this one.
			isObjectPickingBlocked = false;
		}

		private void DebugAskAllHiddenObjects()
		{
			if (CurrentGameModeData != null)
			{
				// Replaces the current set with every registered child in the array's current
				// order, then tells listeners the set changed.
				CurrentGameModeData.PopulateItems(childHiddenObjects);

				Signals.Get<ObjectSetResetedSignal>().Dispatch(CurrentGameModeData);
			}
		}

		protected override void SetAllListeners()
		{
			base.SetAllListeners();

			Signals.Get<AddSceneObjectsSignal>()
				.AddListener(OnAddSceneObjects);
			Signals.Get<SetSceneObjectsSignal>()
				.AddListener(OnSetSceneObjects);
			Signals.Get<DebugAskAllHiddenObjectsSignal>()
				.AddListener(DebugAskAllHiddenObjects);
			Signals.Get<PlaceTutorialArrowSignal>()
				.AddListener(OnPlaceTutorialArrow);
			Signals.Get<SetBlockStateForPickingObjects>()
				.AddListener(OnSetBlockStateForPickingObjects);

			// Paired with the unsubscribe in RemoveAllListeners; an extra subscription would
			// handle each click twice.
			InputManager.Instance.OnClick += OnClickHandler;
		}

		protected override void RemoveAllListeners()
		{
			base.RemoveAllListeners();

			// The variation exists only after StartGameMode, so listeners can be removed before
			// any mode was started.
			if (hogModeVariation != null)
			{
				hogModeVariation.ModeFailed -= GameModeFailed;
				hogModeVariation.ModeSucceeded -= GameModeSucceedded;
				hogModeVariation.RemoveListeners();
			}

			Signals.Get<AddSceneObjectsSignal>()
				.RemoveListener(OnAddSceneObjects);
			Signals.Get<SetSceneObjectsSignal>()
				.RemoveListener(OnSetSceneObjects);
			Signals.Get<DebugAskAllHiddenObjectsSignal>()
				.RemoveListener(DebugAskAllHiddenObjects);
			Signals.Get<PlaceTutorialArrowSignal>()
				.RemoveListener(OnPlaceTutorialArrow);
			Signals.Get<SetBlockStateForPickingObjects>()
				.RemoveListener(OnSetBlockStateForPickingObjects);

			InputManager.Instance.OnClick -= OnClickHandler;
		}

		private void OnPlaceTutorialArrow(TutorialArrowVO vo)
		{
			// First child whose Id matches wins; duplicate ids would resolve to the earliest in
			// the registry.
			HiddenObject searchObject = new List<HiddenObject>(childHiddenObjects).Find(
				(e) => { return e.Id == vo.HiddenObjectId; });
			if (searchObject != null)
			{
				AssetBundleManager.LoadAssetPrefab<GameObject>(
					"TutorialArrow",
					// Creating async before we parent the asset, otherwise we get a freeze!
					(string name, GameObject prefab) =>
					{
						GameObject instantiatedPrefab = Instantiate(prefab);
						WorldspaceArrowComponent arrowComponent = instantiatedPrefab.GetComponent<WorldspaceArrowComponent>();

						if (arrowComponent != null)
						{
							arrowComponent.Setup(searchObject, vo.Distance, vo.Speed, vo.Amplitude);
						}
					});
			}
			else
			{
				HogLog.LogWarning(vo.HiddenObjectId + "not found on the current requested objects set", LogChannel.Gameplay);
			}
		}

		/// <summary>
		/// Sets whether we should block future pickings of hidden objects
		/// </summary>
		/// <param name="newState">The flag to be set</param>
		private void OnSetBlockStateForPickingObjects(bool newState)
		{
			isObjectPickingBlocked = newState;
		}

		/// <summary>
		/// Handler for clicks, to been overriden by mode variations on case there => is a different target hidden
		/// object other that the actual one on top
		/// </summary>
		/// <param name="inputPos">Input position.</param>
		protected virtual void OnClickHandler(Vector3 inputPos)
		{
			// Clicks are dropped while the mode isn't running, while paused, or while a
			// SetBlockStateForPickingObjects signal has blocked picking.
			if (!GameModeRunning || TimerManager.Instance.IsGamePaused || isObjectPickingBlocked)
			{
				return;
			}

			// Only objects in the current set can be hit; thumbSize widens the pick area around
			// the input position.
			HiddenObject clickedObject = HOGInput.Cast<HiddenObject>(inputPos, thumbSize, CurrentGameModeData.CurrentObjects);

			if (null != clickedObject)
			{
				Signals.Get<ObjectTappedSignal>().Dispatch(clickedObject, true);
			}
			else
			{
				Signals.Get<NothingTappedSignal>().Dispatch(Input.mousePosition);
			}
		}

		/// <summary>
		/// Starts the game mode using received source mode data, by default incrementing completion index and asking persistence/db/save for
		/// item list
		/// </summary>
		public override void StartGameMode()
		{
			int masteryLevel = 0;
			// Mastery stays 0 when the location item isn't found; otherwise the fractional mastery
			// is floored, so 2.9 counts as level 2.
			if (GameSessionController.Instance.GameSessionInfo != null &&
				ModelManager.Instance.ItemDatabase.TryGetItemById(GameSessionController.Instance.GameSessionInfo.SessionVO.LocationItemId, out location))
			{
				masteryLevel = Mathf.FloorToInt(location.CalculateMasteryLevel(ModelManager.Instance.Player.GetItemValue(location.Id, PlayerInventoryType.Inventory)));
			}

			// With a pool config and a session, objects are chosen by mastery. Without them, the
			// scene's own children are used as they are, and with no children at all no mode is
			// started.
			if (hiddenObjectPoolconfig != null && GameSessionController.Instance.GameSessionInfo != null)
			{
				if (CurrentGameModeData == null)
				{
					CurrentGameModeData = new HOGameModeData(PopulateObjectList(masteryLevel), HOGGameModeType.Classic);
				}
			}
			else
			{
				if (childHiddenObjects == null || childHiddenObjects.Length == 0)
				{
					return;
				}

				// Ok, so we are in scene mode, and probably referenced the child transform objects as HiddenObject
				if (CurrentGameModeData == null)
				{
					CurrentGameModeData = new HOGameModeData(childHiddenObjects, HOGGameModeType.Classic);
				}
			}

			// We don't select the objects on random, we wait until we instantiate our game mode but a type is null
			// This ensures that we can have custom objects for random modes in our dev scenes heh
			while (CurrentGameModeData.HOGGameModeType == HOGGameModeType.Random)
			{
				// Re-rolls until a concrete type comes out, because Random is itself a member of
				// the enum.
				CurrentGameModeData.HOGGameModeType = Utils.PickRandom(
														Enum.GetValues(typeof(HOGGameModeType)) as HOGGameModeType[]);
			}

			// Most branches fill the set only when the data has none, so a set built in Setup from
			// saved ids is kept as is.
			switch (CurrentGameModeData.HOGGameModeType)
			{
				case HOGGameModeType.Classic:
					hogModeVariation = new HOGCompetitiveMode();

					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						CurrentGameModeData.PopulateItems(PopulateObjectList(masteryLevel));
					}
					break;

				case HOGGameModeType.ReverseLetters:
					hogModeVariation = new HOGReverseLettersMode();

					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						CurrentGameModeData.PopulateItems(PopulateObjectList(masteryLevel));
					}
					break;

				case HOGGameModeType.ScrambleLetters:
					hogModeVariation = new HOGScrambleLettersMode();

					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						CurrentGameModeData.PopulateItems(PopulateObjectList(masteryLevel));
					}
					break;

				case HOGGameModeType.TimeLimit:
					// TimeLimit ignores the mastery pick and uses every usable child, shuffled.
					hogModeVariation = new HOGTimerMode(masteryLevel);

					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						CurrentGameModeData.PopulateItems(PopulateObjectList(masteryLevel, true));
					}
					break;

				case HOGGameModeType.Chain:
					hogModeVariation = new HOGChainMode();

					// If this is withOUT any data, we use the MasteryLevel to define the location mode rules
					CurrentGameModeData.InitialSetSize = ConfigManager.Instance.HOGModeConfig.ChainModeRequestedObjects;

					// InitialSetSize must be set before PopulateItems, which reads it to decide
					// how many objects start active.
					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						CurrentGameModeData.PopulateItems(PopulateObjectList(masteryLevel));
					}
					else // Ok, we have the data ready, so we just unpack, and show accordingly
					{
						CurrentGameModeData.InitialSetSize = ConfigManager.Instance.HOGModeConfig.ChainModeRequestedObjects;
						// Repopulating the existing list re-applies the chain set size to data
						// that was filled with the default size.
						CurrentGameModeData.PopulateItems(CurrentGameModeData.HiddenObjects.ToArray());
					}
					break;

				case HOGGameModeType.WordFamily:
					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						hogModeVariation = new HOGWordFamilyMode(masteryLevel, childHiddenObjects);
					}
					else
					{
						hogModeVariation = new HOGWordFamilyMode(masteryLevel, CurrentGameModeData.HiddenObjects.ToArray());
					}
					break;

				case HOGGameModeType.Hangman:
					hogModeVariation = new HOGHangmanMode(masteryLevel);
					// Set before populating so that SimultaneousWords objects start active instead
					// of the default 4.
					CurrentGameModeData.InitialSetSize = ConfigManager.Instance.HOGModeConfig.SimultaneousWords;

					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						CurrentGameModeData.PopulateItems(PopulateObjectList(masteryLevel));
					}
					break;

				case HOGGameModeType.Memory:
					// If this is withOUT any data, we use the MasteryLevel to define the location mode rules
					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						hogModeVariation = new HOGMemoryMode(masteryLevel, childHiddenObjects);
					}
					else // Ok, we have the data ready, so we just unpack, and show accordingly
					{
						// With saved data the mastery level is passed as 0, not the player's
						// level.
						hogModeVariation = new HOGMemoryMode(0, CurrentGameModeData.HiddenObjects.ToArray());
					}
					break;

				default:
					hogModeVariation = new HOGCompetitiveMode();

					if (CurrentGameModeData.HiddenObjects == null ||
						CurrentGameModeData.HiddenObjects.Count == 0)
					{
						CurrentGameModeData.PopulateItems(PopulateObjectList(masteryLevel));
					}
					break;
			}

			// Subscribed before Setup and start so that an end raised at any later point reaches
			// this mode.
			hogModeVariation.ModeFailed += GameModeFailed;
			hogModeVariation.ModeSucceeded += GameModeSucceedded;

			// Keep the call order !! (Listen abstract methods are called )
			hogModeVariation.AddListeners();
			hogModeVariation.Setup(CurrentGameModeData);

			// Begin
			Signals.Get<PlayerStartedGameSignal>().AddListener(OnPlayerStartedGame);

			hogModeVariationScreens = hogModeVariation.GameModeUiConfig();

			base.StartGameMode();
		}

		private void OnPlayerStartedGame()
		{
			hogModeVariation.StartGameMode();
			Signals.Get<PlayerStartedGameSignal>().RemoveListener(OnPlayerStartedGame);
		}

		/// <summary>
		/// Shows all needed Panels for the mode. If the specific gamemode, has a different ui panel we also add that to the active panels
		/// </summary>
		protected override void ShowUIScreens()
		{
			base.ShowUIScreens();

			if (hogModeVariationScreens == null)
			{
				return;
			}

			// Panels listed in both configs are left to the base class, so each panel is shown
			// once.
			for (int i = 0; i < hogModeVariationScreens.PanelIds.Length; i++)
			{
				if (gameModeScreens == null || Array.IndexOf(gameModeScreens.PanelIds, hogModeVariationScreens.PanelIds[i]) < 0)
				{
					UIManager.Instance.ShowPanel(hogModeVariationScreens.PanelIds[i]);
				}
			}
		}

		/// <summary>
		/// Hides the panels that are open at the moment including the ones spawned due to different gamemode
		/// </summary>
		protected override void HideUIScreens()
		{
			base.HideUIScreens();

			if (hogModeVariationScreens == null)
			{
				return;
			}

			for (int i = 0; i < hogModeVariationScreens.PanelIds.Length; i++)
			{
				// This is because we will have the album widget that comes from the base game mode, and we just dont want to close it
				if (gameModeScreens == null || Array.IndexOf(gameModeScreens.PanelIds, hogModeVariationScreens.PanelIds[i]) < 0)
				{
					UIManager.Instance.HidePanel(hogModeVariationScreens.PanelIds[i]);
				}
			}
		}

		private void OnSetSceneObjects(HiddenObjectListConfig hiddenObjectList)
		{
			if (IsSetup)
			{
				// Only logs; the objects are still toggled below.
				HogLog.LogError("Cannot AddSceneObjects on a scene that has started", -1);
			}

			// Everything is hidden first, so afterwards exactly the listed ids are active; ids
			// with no matching child are ignored.
			for (int i = 0; i < childHiddenObjects.Length; ++i)
			{
				childHiddenObjects[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < childHiddenObjects.Length; ++i)
			{
				for (int j = 0; j < hiddenObjectList.HiddenObjectIds.Count; ++j)
				{
					if (childHiddenObjects[i].Id == hiddenObjectList.HiddenObjectIds[j])
					{
						childHiddenObjects[i].gameObject.SetActive(true);
					}
				}
			}
		}

		private void OnAddSceneObjects(string[] hiddenObjectIds)
		{
			// Only logs; the objects are still enabled below.
			if (IsSetup)
			{
				HogLog.LogError("Cannot AddSceneObjects on a scene that has started", -1);
			}

			// Additive: objects already active stay active and nothing is hidden.
			for (int i = 0; i < childHiddenObjects.Length; ++i)
			{
				for (int j = 0; j < hiddenObjectIds.Length; ++j)
				{
					if (childHiddenObjects[i].Id == hiddenObjectIds[j])
					{
						childHiddenObjects[i].gameObject.SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// To be ran on every inheritor, so we don't care about it here
		/// </summary>
		public virtual void Update()
		{
			if (!GameModeRunning)
			{
				return;
			}

			if (hogModeVariation != null)
			{
				hogModeVariation.Update();
			}
		}

		private void OnDrawGizmos()
		{
			HOGInput.DrawGizmos();
		}

		/// <summary>
		/// This is called by any of the mode's comparison methods, when the game is over, formalizing end, with succeed success
		/// </summary>
		public void GameModeSucceedded()
		{
			// The variation's listeners are removed before it ends, so it raises no further events
			// while the mode closes.
			hogModeVariation.RemoveListeners();
			hogModeVariation.EndGameMode();
			EndGameMode(new GameModeEndedVO(true));
		}

		/// <summary>
		/// This is called by any of the mode's comparison methods, when the game is over, formalizing end, with failure
		/// </summary>
		public void GameModeFailed()
		{
			hogModeVariation.RemoveListeners();
			hogModeVariation.EndGameMode();
			EndGameMode(new GameModeEndedVO(false));
		}

		/// <summary>
		/// Pick out and organize objects to show based on mastery level param
		/// </summary>
		/// <param name="level">The mastery level this location is at</param>
		/// <param name="ignoreMastery">If true, will not parse config mastery levels, and just populate with all available hidden objects.</param>
		/// <returns>An array with all picked out hidden objects</returns>
		private HiddenObject[] PopulateObjectList(int level, bool ignoreMastery = false)
		{
			// Keeps the index inside the mastery table; with 5 configs a level of 7 becomes 4 and
			// -1 becomes 0.
			level = Mathf.Clamp(level, 0, ConfigManager.Instance.MasteryConfig.MasteryConfigs.Count - 1);

			List<HiddenObject> picked = new List<HiddenObject>();

			if (!ignoreMastery)
			{
				picked = hiddenObjectPoolconfig.GenerateRequestedHiddenObjectsList(level);
			}
			else
			{
				// just to keep working the objects we have in the scene. Keep in mind that dont use this unless you need a development thing!
				picked.AddRange(childHiddenObjects);

				// So we dont include blacklisted, if any
				List<HiddenObject> markedForRemove = picked.FindAll(e => e.Blacklisted);

				// Blacklisted objects are hidden as well as dropped from the list.
				for (int i = 0; i < markedForRemove.Count; i++)
				{
					markedForRemove[i].gameObject.SetActive(false);
					picked.Remove(markedForRemove[i]);
				}

				// and the camera filter
				List<HiddenObject> cameraFilter = picked.FindAll(e => e.GetComponent<CameraFilter>() != null);
				// Objects with a CameraFilter are hidden as well as dropped from the list.
				for (int i = 0; i < cameraFilter.Count; i++)
				{
					cameraFilter[i].gameObject.SetActive(false);
					picked.Remove(cameraFilter[i]);
				}

				Utils.Shuffle(picked);

				// Ok, so we wont organize by levels of complexity, since its not a location mastery
				return picked.ToArray();
			}

			// this is kinda confusing, since we have the method here, asking the config for the hidden objects to use,
			// then we must sort that out, and return the orderly thing
			int objectCount = 0;
			// Shuffles the shared registry in place, so later users of childHiddenObjects see the
			// new order. The loop keeps every picked object visible. Among the rest, the first
			// Pick non-blacklisted ones stay visible as decoys and all others are hidden; with
			// Pick = 3, three unrequested objects remain on screen.
			Utils.Shuffle(childHiddenObjects);
			for (int i = 0; i < childHiddenObjects.Length; i++)
			{
				if (!picked.Contains(childHiddenObjects[i]))
				{
					if (objectCount < ConfigManager.Instance.MasteryConfig.MasteryConfigs[level].Pick)
					{
						if (childHiddenObjects[i].Blacklisted)
						{
							childHiddenObjects[i].gameObject.SetActive(false);
						}
						else
						{
							childHiddenObjects[i].gameObject.SetActive(true);
							objectCount++;
						}
					}
					else
					{
						childHiddenObjects[i].gameObject.SetActive(false);
					}
				}
				else
				{
					childHiddenObjects[i].gameObject.SetActive(true);
				}
			}

			// Only the requested objects are returned; the decoys stay visible but are never
			// targets.
			return picked.ToArray();
		}
	}
}
