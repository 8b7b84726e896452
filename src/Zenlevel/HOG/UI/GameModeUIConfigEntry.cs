using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// A reorderable list entry containing the GameModeUIConfig for a specific GameModeType.
	/// </summary>
	[System.Serializable]
	public class GameModeUIConfigEntry : AReorderableListEntry
	{
		/// <summary>
		/// Key for the lookup in UIConfig.GetGameModeUIConfig; each mode should appear only once.
		/// </summary>
		[SerializeField]
		private GameModeType gameModeType;

		[SerializeField]
		private GameModeUIConfig gameModeConfig;

		public GameModeUIConfig GameModeConfig 
		{
			get
			{
				return this.gameModeConfig;
			}
		}

		public GameModeType GameModeType
		{
			get { return this.gameModeType; }
		}
	}
}
