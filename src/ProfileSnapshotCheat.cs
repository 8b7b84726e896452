/*
 * Cheat menu item that lets a tester pick one of the configured profile snapshots with a
 * whole-number slider and then load it. The slider sets an index and its label shows that
 * snapshot's id. The button parses the chosen dump as JSON profile data, overrides the player
 * model with it and quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Model;
using Zenlevel.Logging;
using Zenlevel.HOG.Profile;

public class ProfileSnapshotCheat : CheatMenu.Item
{
	int profileIndex;

	PlayerProfileSnapshotList profiles
	{
		get { return ConfigManager.Instance.DebugConfig.PlayerProfileSnapshots; }
	}

	public override void Initialize()
	{
		base.Initialize();

		GameObject ctrl =
			GameObjects.Find(e => e.name.Equals("SetProfileTemplate"));

		if (ctrl != null)
		{
			var slider = ctrl.GetComponentInChildren<Slider>();
			slider.minValue = 0;
			// The slider range is resized to the snapshot count, replacing the 0 to 1 range
			// declared on the attribute; for example, five snapshots give 0 to 4.
			slider.maxValue = Mathf.Clamp(profiles.Count - 1, 0, profiles.Count - 1);
		}
	}

	[CheatMenu.Slider("Profile Snapshot", 0, 1, 0, true)]
	public void SetProfileTemplate(float value)
	{
		profileIndex = Mathf.Clamp((int)value, 0, profiles.Count - 1);

		GameObject text = GameObjects.Find(e => e.name.Equals("SetProfileTemplate"));
		if (text != null && profiles != null)
		{
			text.GetComponentInChildren<Text>().text = this.profiles[profileIndex].Id;
		}
	}

	[CheatMenu.Button("Load Profile Snapshot")]
	public void LoadSnapshot()
	{
		LoadInventorySnapshot(this.profiles[this.profileIndex]);
	}

	private void LoadInventorySnapshot(PlayerProfileSnapshot snapshot)
	{
		if (string.IsNullOrEmpty(snapshot.Dump))
		{
			Debug.Log("Player profile snapshot id " + profiles[profileIndex] + " has no dump data!");
			return;
		}

		Debug.Log("Loading profile " + snapshot.Id);
		var pd = JsonUtility.FromJson<PlayerProfileData>(snapshot.Dump);

		ModelManager.Instance.Player.Override(pd);
		Application.Quit();
	}
}
