/*
 * Shows the reward popup for a character's current trust level. When properties are set, it clears
 * earlier entries and resolves the character and its level package through the item database. It
 * then fills the labels and adds one TrustRewardComponent per package entry. CollectRewards closes
 * the popup and then runs CallOnClaimed.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.Loca;
using Zenlevel.Logging;
using UnityEngine;
using UnityEngine.UI;
using Component = UnityEngine.Component;

namespace Zenlevel.HOG.UI.Metagame
{
	using System;

	[Serializable]
	public class TrustPopupProperties : DialogProperties
	{
		public Action CallOnClaimed = null ;
		public int CharacterId { get; set; }
		public TrustPopupProperties() : base(false)
		{}
	}

	public class TrustPopupController : ADialogScreenController<TrustPopupProperties>
	{
		[SerializeField] private Text newStatusLabel;
		[SerializeField] private Text dialogueBox;
		[SerializeField] private Text trustLevelLabel;
		[SerializeField] private TrustRewardComponent templateReward;
		[SerializeField] private RectTransform prizeContainer;

		/// <summary>
		/// Tracked so that a reused popup can destroy the entries from a previous showing before
		/// adding new ones.
		/// </summary>
		private List<TrustRewardComponent> allRewards = new List<TrustRewardComponent>();

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			ClearRewards();
			Character character;
			if (!ModelManager.Instance.ItemDatabase.TryGetItemById(Properties.CharacterId, out character))
			{
				HogLog.LogError(string.Format("Couldn't find Char id {0}", properties.CharacterId), LogChannel.ItemDatabase);
				// Either failed lookup logs an error and returns, leaving the popup with no reward
				// entries.
				return;
			}

			// The fractional level is floored to index TrustLevelList, and the label shows it
			// one-based, so index 1 reads "2".
			float characterLevel = character.CalculateTrustLevel(0);
			int levelIndex = Mathf.FloorToInt(characterLevel);
			TrustLevel trustLevel;
			if (!ModelManager.Instance.ItemDatabase.TryGetItemById(character.TrustLevelList[levelIndex].Reward, out trustLevel))
			{
				HogLog.LogError(string.Format("Couldn't find Char trust level id {0}", properties.CharacterId), LogChannel.ItemDatabase); 
				return;
			}

			newStatusLabel.text = Localization.GetLocaText(Utils.GetLocaId(trustLevel));
			dialogueBox.text = Localization.GetLocaText(Utils.GetLocaId(trustLevel, "dialogue"));
			trustLevelLabel.text = (levelIndex + 1).ToString();
			
			for (var index = 0; index < trustLevel.PackageContents.Count; index++)
			{
				Item item;
				// Only entries whose item resolves and has type Unlock are skipped. An entry whose
				// item cannot be found is still passed to Setup.
				if (ModelManager.Instance.ItemDatabase.TryGetItemById(trustLevel.PackageContents[index].Item, out item) && item.Type == ItemType.Unlock)
				{
					continue;
				}
				var reward = Instantiate(templateReward);
				reward.transform.SetParent(prizeContainer, false);
				reward.Setup(trustLevel.PackageContents[index]);
				reward.gameObject.SetActive(true);
				allRewards.Add(reward);
			}
		}

		private void ClearRewards()
		{
			if (allRewards != null && allRewards.Count > 0)
			{
				for (int i = 0; i < allRewards.Count; i++)
				{
					// Entries already destroyed elsewhere are skipped, and the list is emptied
					// afterwards either way.
					if (allRewards[i] != null)
					{
						Destroy(allRewards[i].gameObject);
					}
				}
				allRewards.Clear();
			}
		}

		private void DoMaxLevel()
		{
		}

		public void CollectRewards()
		{
			Close();
			if (properties.CallOnClaimed != null)
			{
				properties.CallOnClaimed();
			}
		}
	}
}
