using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// A scene name with the lists of all screens that should open automatically.
	/// </summary>
	[System.Serializable]
	public class SceneUIConfigEntry : AReorderableListEntry
	{
		/// <summary>
		/// Holds a GameObject name, which the ObjectName attribute lets the Inspector pick.
		/// </summary>
		[SerializeField]
		[ObjectName(typeof(GameObject))]
		private string screen;

		/// <summary>
		/// Only entries with this set are opened when their scene loads.
		/// </summary>
		[SerializeField]
		private bool openOnSceneLoaded = false;

		public bool OpenOnSceneLoaded
		{
			get {
				return this.openOnSceneLoaded;
			}
		}

		public string Screen
		{
			get {
				return this.screen;
			}
		}
	}
}
