/*
 * Asset holding UI settings: screen lists for common, metagame and in-game scenes, a
 * flush-on-scene-change flag, per-game-mode UI configs, flying element settings, camera response
 * curves, sprite names to pre-cache and a miss indicator cooldown. GetGameModeUIConfig builds a
 * lookup from the game mode list on its first call and answers later calls from that lookup.
 */
using System.Collections.Generic;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	[CreateAssetMenu(fileName = "UIConfig", menuName = "Configuration/UI/UI Configuration")]
	public class UIConfig : ScriptableObject
	{
		[Header("Screen settings")]
		[SerializeField]
		private SceneUIConfigList commonScreens;

		[SerializeField]
		private SceneUIConfigList metagameScreens;

		[SerializeField]
		private SceneUIConfigList ingameScreens;

		[SerializeField]
		private bool flushUIOnSceneChange;

		[Header("General Settings")]
		[SerializeField]
		private GameModeUIConfigList uiForGameModes;
				
		[SerializeField]
		private FlyingElementUIConfig flyingElementConfig;

		[SerializeField]
		public AnimationCurve CameraResponseX;

		[SerializeField]
		public AnimationCurve CameraResponseY;

		[SerializeField]
		private List<string> spritesToPreCache;

		/// <summary>
		/// Not serialized and built lazily; it is filled once from uiForGameModes, so later edits
		/// to that list are not seen.
		/// </summary>
		private Dictionary<GameModeType, GameModeUIConfigEntry> uiConfigByGameModeType;

		[SerializeField]
		private float missIndicatorCooldown = 2.0f;

		public bool FlushUIOnSceneChange
		{
			get
			{
				return this.flushUIOnSceneChange;
			}
		}

		public SceneUIConfigList IngameScreens
		{
			get
			{
				return this.ingameScreens;
			}
		}

		public SceneUIConfigList MetagameScreens
		{
			get
			{
				return this.metagameScreens;
			}
		}

		public SceneUIConfigList CommonScreens
		{
			get
			{
				return this.commonScreens;
			}
		}

		public FlyingElementUIConfig FlyingElementConfig
		{
			get 
			{
				return this.flyingElementConfig;
			}
		}

		public float MissIndicatorCooldown
		{
			get { return missIndicatorCooldown; }
		}

		public List<string> SpritesToPreCache {
			get {
				return spritesToPreCache;
			}
		}

		public GameModeUIConfig GetGameModeUIConfig(GameModeType gameModeType)
		{
			if (this.uiConfigByGameModeType == null)
			{
				this.uiConfigByGameModeType = new Dictionary<GameModeType, GameModeUIConfigEntry>();
				for (int i = 0; i  < this.uiForGameModes.Count; i++)
				{
					// Dictionary.Add throws ArgumentException on a duplicate GameModeType, leaving
					// the dictionary non-null and partly filled, so later calls look up only the
					// entries added before the duplicate.
					this.uiConfigByGameModeType.Add(this.uiForGameModes[i].GameModeType, this.uiForGameModes[i]);
				}
			}

			GameModeUIConfigEntry gameModeUIConfigEntry;
			if (this.uiConfigByGameModeType.TryGetValue(gameModeType, out gameModeUIConfigEntry))
			{
				return gameModeUIConfigEntry.GameModeConfig;
			}

			// A game mode with no entry logs an error and returns null rather than throwing, so
			// callers must check for null.
			HogLog.LogError(string.Format("No UI configured for GameMode {0}!", gameModeType), LogChannel.UI);
			return null;
		}
	}
}
