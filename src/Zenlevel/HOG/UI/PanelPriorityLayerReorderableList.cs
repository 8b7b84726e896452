/*
 * A serializable list that maps each panel priority to the transform that panels of that priority
 * are parented under. Each entry holds a priority and a target parent, and Lookup builds a
 * dictionary from the entries on first access and returns the same cached dictionary afterwards.
 */
namespace Zenlevel.HOG.UI
{
	using System.Collections.Generic;
	using Zenlevel.HOG.Inventory.Items;

	[System.Serializable]
	public class PanelPriorityLayerReorderableListEntry : AReorderableListEntry
	{
		[UnityEngine.SerializeField]
		private PanelPriority priority;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform targetParent;

		public UnityEngine.Transform TargetParent
		{
			get
			{
				return this.targetParent;
			}
			set
			{
				this.targetParent = value;
			}
		}

		public PanelPriority Priority
		{
			get
			{
				return this.priority;
			}
			set
			{
				this.priority = value;
			}
		}
	}

	[System.Serializable]
	public class PanelPriorityLayerReorderableList : ReorderableList<PanelPriorityLayerReorderableListEntry>
	{
		private Dictionary<PanelPriority, UnityEngine.Transform> dictionary;

		public Dictionary<PanelPriority, UnityEngine.Transform> Lookup
		{
			get
			{
				// Built once, lazily, so entries changed after the first access are not reflected.
				if (dictionary == null)
				{
					CacheDictionary();
				}

				return dictionary;
			}
		}

		private void CacheDictionary()
		{
			dictionary = new Dictionary<PanelPriority, UnityEngine.Transform>();
			for(int i = 0; i < Items.Count; i++)
			{
				// Dictionary.Add throws when two entries share a priority, so each priority may
				// appear only once.
				dictionary.Add(Items[i].Priority, Items[i].TargetParent);
			}
		}
	}
}
