/*
 * Cheat menu item that lets a tester choose a game mode, a hidden-object variation, a location and
 * an inspectable prefab, then start a session directly. Each setter stores its choice and updates
 * the label on the matching menu control, found by name in GameObjects. Initialize must run first,
 * because it loads the location list and sizes the sliders. Hidden-object and photo sessions go
 * through GameSessionController's non-public StartGame. Inspectable sessions set the controller's
 * session info, load the scene and build the inspectable under the main camera.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI;
using UnityEngine;
using Zenlevel.HOG.GameSession;
using Zenlevel.Logging;
using UnityEngine.UI;

namespace Zenlevel.HOG.GameMode
{
	public class GameModeCreatorCheat : CheatMenu.CheatMenu.Item
	{
		private int locationIndex;
		HOGGameModeType HOGGameModeType = HOGGameModeType.Classic;

		#region Action Buttons
		[CheatMenu.CheatMenu.Slider( "GameMode" , 0, 2 , 0, true)]
		public void SetGameMode( float value)
		{
			// Value 0 selects HiddenObject, 1 selects Photo and 2 selects Inspectable. The
			// variation and location controls apply only to the first two, so the Inspectable case
			// swaps them for the prefab field. Any other value leaves the mode unchanged but still
			// refreshes the label.
			switch((int)value)
			{
			case 0:
				GameModeType = GameModeType.HiddenObject;
				GameObjects.Find(e => e.name.Equals("SetGameModeVariation")).SetActive(true);
				GameObjects.Find(e => e.name.Equals("SetLocation")).SetActive(true);
				GameObjects.Find(e => e.name.Equals("SetInspectable")).SetActive(false);
				break;
			case 1:
				GameModeType = GameModeType.Photo;
				GameObjects.Find(e => e.name.Equals("SetGameModeVariation")).SetActive(true);
				GameObjects.Find(e => e.name.Equals("SetLocation")).SetActive(true);
				GameObjects.Find(e => e.name.Equals("SetInspectable")).SetActive(false);
				break;
			case 2:
				GameModeType = GameModeType.Inspectable;
				GameObjects.Find(e => e.name.Equals("SetGameModeVariation")).SetActive(false);
				GameObjects.Find(e => e.name.Equals("SetLocation")).SetActive(false);
				GameObjects.Find(e => e.name.Equals("SetInspectable")).SetActive(true);
				break;
			}
			GameObject go = GameObjects.Find( e => e.name.Equals("SetGameMode"));
				
			if(go != null)
			{
				go.GetComponentInChildren<Text>().text = string.Format("GameMode [{0}]",GameModeType) ;
			}

			
		}


		[CheatMenu.CheatMenu.Slider( "HOGVariation" , 0, 1 , 0, true)]
		public void SetGameModeVariation( float value)
		{
			// The slider value becomes a single-bit flag, so 0 gives 1 and 1 gives 2, cast to
			// HOGGameModeType.
			HOGGameModeType = (HOGGameModeType)(1 << ((int)value));
			GameObject go = GameObjects.Find( e => e.name.Equals("SetGameModeVariation"));
					
			if(go != null)
			{
				go.GetComponentInChildren<Text>().text = string.Format("HOGVariation [{0}]",HOGGameModeType) ;
			}
		}

		List<Location> locations;
		[CheatMenu.CheatMenu.Slider( "Location" , 0, 1 , 0, true)]
		public void SetLocation( float value)
		{
			// Out-of-range values are ignored and the previous index is kept; a fractional value
			// such as 1.7 is truncated to 1.
			if(value < 0 ||value >= locations.Count)
			{
				return;
			}

			locationIndex = (int)value;

			GameObject go = GameObjects.Find( e => e.name.Equals("SetLocation"));
			if(go == null)
			{
				return;
			}
			go.GetComponentInChildren<Text>().text = string.Format("Location [{0}]",locations[locationIndex].ItemName) ;
		}
			
		string prefabName = "keyChain 1";
		[CheatMenu.CheatMenu.InputField("Prefab","prefabName")]
		public void SetInspectable(string value)
		{
			prefabName = value;
		}
		#endregion
		GameModeType GameModeType = GameModeType.HiddenObject;
		[CheatMenu.CheatMenu.Button("Start Game Session")]
		public void StartGameSession()
		{
			switch(GameModeType)
			{
			case GameModeType.Photo:
			case GameModeType.HiddenObject:
				StartHOGMode();
				break;
			case GameModeType.Inspectable:
				StartInspectableMode();
				break;
			default:
				break;
			}
		}

		void StartInspectableMode()
		{
			Location location = locations[locationIndex];
			GameSessionVO gameSession = new GameSessionVO( location.Id, location.GetSceneName(), -1, GameModeType, true , null);
			GameSessionInfo gmi = new GameSessionInfo(gameSession);
			gmi.ScoreBreakdownVO = new ScoreBreakdownVO();
			// The session info, with an empty score breakdown, is placed on the controller through
			// reflection before the scene load begins.
			var prop = GameSessionController.Instance.GetType().GetProperty("GameSessionInfo");
			prop.SetValue(GameSessionController.Instance, gmi, null);

			HOGSceneManager.Instance.Load(	location.GetSceneName(),
				delegate(){
					UIManager.Instance.HideAll();

					// After the scene loads, the chosen prefab is loaded first and the Inspectable
					// parent second. The parent is then created under the main camera and the
					// inspectable under the parent, and only after that is the Inspectable mode
					// started.
					AssetBundleManager.LoadAssetPrefab<GameObject>( prefabName, delegate( string finishedName, GameObject inspectablePrefab ) 
						{
				
							AssetBundleManager.LoadAssetPrefab<GameObject>( "Inspectable", delegate( string nafa, GameObject parentPrefab ) 
								{
									GameObject Parent = GameObject.Instantiate(parentPrefab);
									// Passing false to SetParent keeps the prefab's local
									// position, rotation and scale, so it is placed relative to
									// the camera.
									Parent.transform.SetParent(Camera.main.transform, false);

									GameObject ActualInspectable = GameObject.Instantiate(inspectablePrefab.gameObject);
									ActualInspectable.transform.SetParent(Parent.transform, false);

									Signals.Get<StartGameModeSignal>().Dispatch( GameModeType.Inspectable, new InspectablesGameModeData() );
								});
						});
				},
				new ISceneLoaderAsyncOp[]{
					new UILoaderAsyncOp( true, false, true, true ),
					new StoryplayFSMLoaderAsyncOp( gameSession )
				} );

		}

		void StartHOGMode()
		{
			Location location = locations[locationIndex];
			GameSessionVO gameSession = new GameSessionVO( location.Id, location.GetSceneName(), -1, GameModeType, false, null );
			gameSession.HOGGameModeType = HOGGameModeType;
			// StartGame is non-public, so it is looked up with NonPublic | Instance flags; the
			// chosen HOG variation is copied onto the session first.
			typeof(GameSessionController).GetMethod("StartGame", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GameSessionController.Instance, new object[]{gameSession});
			CheatMenu.CheatMenu.Instance.ToggleShow();
		}

		public override void Initialize()
		{
			base.Initialize();

			GameObject go = GameObjects.Find( e => e.name.Equals("SetGameMode"));

			if(go != null)
			{
				go.GetComponentInChildren<Text>().text = string.Format("GameMode [{0}]",GameModeType) ;
			}

			// Locations are loaded here, so SetLocation and both start methods need Initialize to
			// have run. The location slider range becomes 0 to Count-1; with no locations, that
			// range is left as declared.
			locations = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<Location>( ItemType.Location );
			go = GameObjects.Find( e => e.name.Equals("SetLocation"));

			if(go != null)
			{
				if(locations.Count>0)
				{
					var slider = go.GetComponentInChildren<Slider>();
					slider.minValue = 0;
					slider.maxValue = locations.Count-1;

					go.GetComponentInChildren<Text>().text = string.Format("Location [{0}]",locations[0].ItemName) ;
				}
			}

			go = GameObjects.Find( e => e.name.Equals("SetGameModeVariation"));
			if(go != null)
			{
				go.GetComponentInChildren<Text>().text = string.Format("HOGVariation [{0}]",HOGGameModeType) ;

				Slider slider = go.GetComponentInChildren<Slider>();
				slider.minValue = 0;
				slider.value = 0;
				slider.wholeNumbers = true;
				slider.maxValue = (Enum.GetValues(typeof(HOGGameModeType)).Length-3);
			}

			// The default mode is HiddenObject, so the prefab field starts hidden.
			GameObjects.Find(e => e.name.Equals("SetInspectable")).SetActive(false);
				
		}
	}
}
