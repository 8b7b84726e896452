/*
 * Concrete non-generic subclasses of the generic list, so Unity can serialize them as fields.
 */
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	[System.Serializable]
	public class SceneUIConfigList : ReorderableList<SceneUIConfigEntry>
	{
	}

	[System.Serializable]
	public class GameModeUIConfigList : ReorderableList<GameModeUIConfigEntry>
	{
	}
}
