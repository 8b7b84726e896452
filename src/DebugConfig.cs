/*
 * Editor-created settings asset that holds the player profile snapshot list and the recipient
 * address for the console dump email, both exposed read-only.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "DebugConfig", menuName = "Configuration/Debug Config")]
public class DebugConfig : ScriptableObject
{
	[SerializeField] private PlayerProfileSnapshotList playerProfileSnapshots;

	public PlayerProfileSnapshotList PlayerProfileSnapshots
	{
		get { return this.playerProfileSnapshots; }
	}

	[SerializeField] private string debugEmail = "console-dump@mail.example";

	public string DebugEmail
	{
		get { return this.debugEmail; }
	}
}
