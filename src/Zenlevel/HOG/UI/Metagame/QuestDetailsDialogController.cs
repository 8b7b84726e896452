/*
 * Shows one quest in full and runs its claim flow. OnPropertiesSet advances the quest's state by
 * signal and then fills the text, portrait, trust bar, requirement rows and both sets of reward
 * slots. Collect plays two chained flying animations: first the main reward, then the trust
 * reward. Only after the second animation finishes does it either open the trust popup on a
 * level-up or hand out rewards directly. GiveRewards is reached on either path; it closes the
 * dialog and dispatches the claim and collected signals.
 */
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.NotificationSystem;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using Source.Zenlevel.HOG.UI.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
	/// <summary>
	/// Properties for the details dialog. OpenQuestDialog sets Quest and Character before opening
	/// it.
	/// </summary>
	[System.Serializable]
	public class QuestPanelProperties : DialogProperties
	{
		public QuestPanelProperties() : base(false)
		{

		}
		public Quest Quest;
		public Character Character;
	}

	public class QuestDetailsDialogController : ADialogScreenController<QuestPanelProperties>
	{
		[SerializeField]
		private Text questText;
		[SerializeField]
		private Text questTitle;
		[SerializeField]
		private Text questStatus;
		[SerializeField]
		private Sprite completedQuestGradient;
		[SerializeField]
		private Sprite newQuestGradient;
		[SerializeField]
		private Sprite defaultQuestGradient;
		[SerializeField]
		private ImageFillAnimator trustSlider;
		[SerializeField]
		private Text trustLevel;
		[SerializeField]
		private Image characterPortrait;
		[SerializeField]
		private HorizontalLayoutGroup requirements;
		[SerializeField]
		private HorizontalLayoutGroup rewards;
		[SerializeField]
		private Button closeButton;

		[SerializeField]
		private LootItemComponent lootItemPrefab;

		[SerializeField]
		private Image[] rewardIcons;
		[SerializeField]
		private Text[] rewardAmmounts;

		[SerializeField]
		private Image[] claimRewardIcons;
		[SerializeField]
		private Text[] claimRewardAmmounts;

		[SerializeField]
		private Button claimButton;

		protected override void Awake()
		{
			base.Awake();

			closeButton.onClick.AddListener(HandleCloseButtonClicked);

			// The claim button is registered only when it carries a UIRegistryComponent.
			UIRegistryComponent registry = claimButton.GetComponent<UIRegistryComponent>();

			if(registry != null)
			{
				registry.Register();
			}
		}	

		private void HandleCloseButtonClicked()
		{
			Close();
		}

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();

			// Opening moves an unlocked quest to active or a completed quest to claimable. Because
			// of the else-if, at most one signal is sent per opening.
			if(properties.Quest.HasStateActive(QuestState.Unlocked) && !properties.Quest.HasStateActive(QuestState.Active))
			{
				Signals.Get<MarkQuestAsActiveSignal>().Dispatch(properties.Quest);
			}
			else if(properties.Quest.HasStateActive(QuestState.Completed) && !properties.Quest.HasStateActive(QuestState.Claimable))
			{
				Signals.Get<MarkQuestAsClaimableSignal>().Dispatch(properties.Quest);
			}

			questTitle.text = Localization.GetLocaText(properties.Quest.GetLocaId());
			questText.text = properties.Quest.GetNarrativeText();

			SpriteProviderUtils.LoadSprite(characterPortrait, properties.Character.GetSpriteName("portrait", null));
			CalculateTrustProgress(properties.Character);


			// Both containers are emptied before refilling because the dialog can be shown again
			// for another quest. Requirement items not found as Loot get no row.
			Utils.ClearListContent(requirements.transform);
			Utils.ClearListContent(rewards.transform);

			for (int i = 0; i < properties.Quest.LootItems.Count; i++)
			{
				Loot lootItem;

				if (ModelManager.Instance.ItemDatabase.TryGetItemById<Loot>(properties.Quest.LootItems[i].Item, out lootItem))
				{
					LootItemComponent tmp = Instantiate<LootItemComponent>(lootItemPrefab);
					tmp.transform.SetParent(requirements.transform, false);
					tmp.SetLoot(properties.Quest, lootItem, properties.Quest.LootItems[i].Value, properties.Quest.HOGGameMode);
				}
			}

			HackySetRewardValues();
		}

		private void CalculateTrustProgress(Character character)
		{
			float trustLevel = character.CalculateTrustLevel(0);
			// The bar shows progress inside the current level. A trust level of 2.75 gives a fill
			// of 0.75 and a label of "2".
			trustSlider.Image.fillAmount = trustLevel - (int)trustLevel;
			this.trustLevel.text = Mathf.FloorToInt(trustLevel).ToString();
		}

		private void HackySetRewardValues()
		{
			// Each reward index fills the same position in the header slots and in the claim-panel
			// slots.
			for(int i = 0; i < properties.Quest.Rewards.Count; i++)
			{
				if(i < rewardAmmounts.Length)
				{
					claimRewardAmmounts[i].text = properties.Quest.Rewards[i].Value.ToString();
					rewardAmmounts[i].text = properties.Quest.Rewards[i].Value.ToString();
				}

				Item o = null;
				if(ModelManager.Instance.ItemDatabase.TryGetItemById<Item>(properties.Quest.Rewards[i].Item, out o))
				{
					if(i < rewardIcons.Length && o.Type != ItemType.Character)
					{
						SpriteProviderUtils.LoadSprite(claimRewardIcons[i], o.GetSpriteName("icon", null));
						SpriteProviderUtils.LoadSprite(rewardIcons[i], o.GetSpriteName("icon", null));
					}
				}
			}

			// Only a claimable quest shows the claim button and status line. enabled is set back
			// to true here because Collect disables the button.
			if(properties.Quest.HasStateActive(QuestState.Claimable))
			{
				claimButton.gameObject.SetActive(true);
				questStatus.gameObject.SetActive(true);
				questStatus.text = Loca.Localization.GetLocaText("ui.quest.completed");
				claimButton.enabled = true;
			}
			else
			{
				claimButton.gameObject.SetActive(false);
				questStatus.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Rewards[0] is used as the main reward and Rewards[1] as the trust amount, so the quest
		/// needs at least two rewards. Input is blocked here and unblocked only in the trust
		/// animation's finish callback.
		/// </summary>
		public void Collect()
		{
			Signals.Get<PlayerClickedClaimQuestSignal>().Dispatch();
			Signals.Get<BlockSignal>().Dispatch(false);
			
			FlyingElementVO rewardVO = new FlyingElementVO();
			rewardVO.Origin = claimRewardIcons[0].rectTransform;
			claimButton.enabled = false;

			rewardVO.PingWhenFinished = true;
			rewardVO.ElementFinishedAnimating = (vo) => {
				FlyingElementVO trustVO = new FlyingElementVO();
				trustVO.Origin = claimRewardIcons[1].rectTransform;
				trustVO.PingWhenFinished = true;

				// Level-up is decided before the bar animates. On a level-up the bar fills to 1.
				// Otherwise it moves to the fractional level after adding Rewards[1]; for example,
				// a resulting level of 2.4 gives a fill of 0.4.
				bool levelUp = CheckTrustLevelUp();
				trustSlider.Duration = ConfigManager.Instance.UIConfig.FlyingElementConfig.FlyingCurrencyAnimDuration;

				if(levelUp)
				{
					trustSlider.SetValue(1, trustSlider.Image.fillAmount);
				}
				else
				{
					long charCurrentTrust = ModelManager.Instance.Player.GetItemValue(properties.Character.Id, PlayerInventoryType.Inventory);
					float finalTrustLevelCalc = properties.Character.CalculateTrustLevel(charCurrentTrust + properties.Quest.Rewards[1].Value);
					trustSlider.SetValue(finalTrustLevelCalc - (int)finalTrustLevelCalc, trustSlider.Image.fillAmount);
				}

				trustVO.ElementFinishedAnimating = (vo2) => {
					if(levelUp)
					{
						TrustPopupProperties trustPopup = new TrustPopupProperties();
						trustPopup.CallOnClaimed = GiveRewards;
						trustPopup.CharacterId = properties.Quest.Character.Id;
						// Input is unblocked on both paths. On a level-up, the popup's
						// CallOnClaimed defers GiveRewards until the popup is claimed.
						Signals.Get<UnblockSignal>().Dispatch();
						UIManager.Instance.OpenDialog<TrustPopupProperties>("TrustPopup", trustPopup);
					}
					else
					{
						Signals.Get<UnblockSignal>().Dispatch();
						GiveRewards();
					}
				};

				trustVO.Destination = trustLevel.rectTransform;
				trustVO.AmountDelta = properties.Quest.Rewards[1].Value;
				trustVO.SpriteName = "icon_trust";

				Signals.Get<AnimateFlyingElementSignal>().Dispatch(trustVO);
			};
			rewardVO.AmountDelta = properties.Quest.Rewards[0].Value;
			Item item = null;
			
			// A Wallet reward flies as currency, and any other item flies to this dialog with no
			// ping at the end. If the item isn't found, nothing is dispatched and the trust step
			// is not started from here.
			if (ModelManager.Instance.ItemDatabase.TryGetItemById(properties.Quest.Rewards[0].Item,out item))
			{
				if (item is Wallet)
				{
					rewardVO.Currency = (item as Wallet).CurrencyType;
					Signals.Get<AnimateCurrencyAddSignal>().Dispatch(rewardVO);
				}
				else
				{
					rewardVO.Item = item;
					rewardVO.PingWhenFinished = false;
					rewardVO.Destination = transform as RectTransform;
					Signals.Get<AnimateFlyingElementSignal>().Dispatch(rewardVO);
				}
			}
		}

		/// <summary>
		/// True when any Character-type reward reaches the next trust requirement. Example: current
		/// level 2, TrustLevelList[2].TrustRequirement 500, stored trust 450 and a reward of 60
		/// give 510 &gt;= 500, so the method returns true.
		/// </summary>
		private bool CheckTrustLevelUp()
		{
			for(int i = 0; i < properties.Quest.Rewards.Count; i++)
			{
				Item item;

				if(ModelManager.Instance.ItemDatabase.TryGetItemById(properties.Quest.Rewards[i].Item, out item))
				{
					if(item.Type == ItemType.Character)
					{
						Character character = item as Character;
						long charCurrentTrust = ModelManager.Instance.Player.GetItemValue(character.Id, PlayerInventoryType.Inventory);
						int trustLevel = Mathf.FloorToInt(character.CalculateTrustLevel(0));
						// A character past its last trust level has none left to reach.
						if(trustLevel >= character.TrustLevelList.Count)
						{
							continue;
						}
						long nextTrustLevel = character.TrustLevelList[trustLevel].TrustRequirement;

						if((charCurrentTrust + properties.Quest.Rewards[i].Value) >= nextTrustLevel)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// QuestCollectedSignal makes the quest list record the claimed quest and repopulate,
		/// sliding that row out.
		/// </summary>
		private void GiveRewards()
		{
			Close();
			Signals.Get<ClaimQuestSignal>().Dispatch(properties.Quest);
			Signals.Get<QuestCollectedSignal>().Dispatch(properties.Quest);
		}
	}
}
