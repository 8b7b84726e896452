/*
 * Quest asset holding loot drop probability arrays set in the inspector, one for default quests
 * and one for LTQ quests, plus extra loots. The getters return the arrays themselves, so callers
 * share them and can change their contents.
 */
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.Config
{
	[CreateAssetMenu(menuName = "Quests/Config")]
	public class QuestsConfig : ScriptableObject
	{
		public const uint MAX_LOOTS_PER_SESSION = 3;

		[Header("Standard Quest Loot Drop Probabilities")]
		[SerializeField]
		private float[] defaultLootProbabilities;
		public float[] DefaultLootProbabilities { get { return this.defaultLootProbabilities; } }

		[SerializeField]
		private float[] ltqLootProbabilities;
		public float[] LTQLootProbabilities { get { return this.ltqLootProbabilities; } }

		[Header("Extra LootsFound")]
		[SerializeField]
		private Loot[] extraLoots;
		public Loot[] ExtraLoots { get { return this.extraLoots; } }
	}
}
