/*
 * Serializable snapshot entry that pairs an identifier with a raw profile dump string, plus a
 * reorderable list type so snapshots can be edited as a list.
 */
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;


[System.SerializableAttribute]
public class PlayerProfileSnapshot : AReorderableListEntry
{
	[SerializeField] private string id;
	[SerializeField] private string dump;

	public string Dump
	{
		get { return this.dump; }
	}

	public string Id
	{
		get { return this.id; }
	}
}


[System.SerializableAttribute]
public class PlayerProfileSnapshotList : ReorderableList<PlayerProfileSnapshot>
{
}
