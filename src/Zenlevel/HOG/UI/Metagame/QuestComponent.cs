/*
 * One row of the quest list. Setup fills the row from a quest and from the character whose id is
 * passed in. The row's button opens the details dialog through
 * QuestListDialogController.OpenQuestDialog. The badge, decal and label use the complete colour
 * for completed or claimable quests and the new colour for quests whose notification is New. They
 * are hidden otherwise. SlideIn and SlideOut return tweens instead of playing alone, so the list
 * dialog can chain them into one sequence.
 */
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Zenlevel.HOG.NotificationSystem;
using Zenlevel.HOG.Quests;

namespace Zenlevel.HOG.UI.Metagame
{
	public class QuestComponent : MonoBehaviour
	{	
		/// <summary>
		/// Stored by Setup and read by every other member, so Setup must run before QuickOpen or
		/// OpenQuest.
		/// </summary>
		private Quest quest;
		/// <summary>
		/// Set only when Setup finds an item with the given character id.
		/// </summary>
		private Character character;

		[SerializeField]
		private Button openButton;
		[SerializeField]
		private Slider reputationSlider;
		[SerializeField]
		private Image badge;
		[SerializeField]
		private GameObject checkmark;
		[SerializeField]
		private GameObject exclamation;
		[SerializeField]
		private Slider questCompletion;
		[SerializeField]
		private Image charPortrait;
		[SerializeField]
		private Text questType;
		[SerializeField]
		private Text questName;
		[SerializeField]
		private Text questStatusLabel;
		[SerializeField]
		private Image questStatusDecal;
		[SerializeField]
		private Image[] rewardIcons;
		[SerializeField]
		private Text[] rewardAmmounts;
		[SerializeField]
		private RectTransform frame;
		[SerializeField]
		private Text trustLevel;

		[SerializeField]
		private Color checkmarkColor;
		[SerializeField]
		private Color exclamatioColor;

		public Quest Quest { get { return quest; } }
		public Button OpenButton { get { return openButton; } }
		public Image Badge { get { return badge; } }

		protected void Awake()
		{
			openButton.onClick.AddListener(OpenQuest);
		}

		/// <summary>
		/// The flag is cleared before opening, so a second call returns false and the list stops at
		/// the first row it opened.
		/// </summary>
		public bool QuickOpen()
		{
			if (quest.QuickOpen)
			{
				quest.QuickOpen = false;
				OpenQuest();
				return true;
			}
			return false;
		}

		public void OpenQuest()
		{
			QuestListDialogController.OpenQuestDialog(quest, character);
		}

		public void Setup(int charId, Quest quest)
		{
			this.quest = quest;

			// A row is reused each time the list repopulates, so all status visuals are reset
			// before the new state is applied.
			questStatusDecal.gameObject.SetActive(false);
			questStatusLabel.text = string.Empty;
			exclamation.SetActive(false);
			checkmark.SetActive(false);

			// Completed or claimable takes precedence over a New notification. A quest matching
			// neither hides the badge.
			if(quest.HasStateActive(QuestState.Completed) || quest.HasStateActive(QuestState.Claimable))
			{
				badge.gameObject.SetActive(true);
				checkmark.SetActive(true);
				badge.color = checkmarkColor;
				questStatusDecal.gameObject.SetActive(true);
				questStatusDecal.color = checkmarkColor;
				questStatusLabel.text = Localization.GetLocaText("ui.quest.complete");
				questStatusLabel.color = checkmarkColor;
			}
			else if(NotificationManager.Instance.GetNotification(quest.Id).NotificationType == NotificationType.New)
			{
				badge.gameObject.SetActive(true);
				exclamation.SetActive(true);
				badge.color = exclamatioColor;
				questStatusDecal.gameObject.SetActive(true);
				questStatusDecal.color = exclamatioColor;
				questStatusLabel.text = Localization.GetLocaText("ui.quest.new");
				questStatusLabel.color = exclamatioColor;
			}
			else
			{
				badge.gameObject.SetActive(false);
			}

			questType.text = Localization.GetLocaText("quest.type.collect");

			questName.text = Localization.GetLocaText(quest.GetLocaId());

			Item item;
			if(ModelManager.Instance.ItemDatabase.TryGetItemById(charId, out item))
			{
				character = item as Character;		
				SpriteProviderUtils.LoadSprite(charPortrait, item.GetSpriteName("eyes", null));
				CalculateTrustProgress(character);
			}

			// Slots are filled by reward index. Rewards beyond the slot arrays get no text or
			// icon, and Character-type rewards leave their icon slot untouched.
			for(int i = 0; i < quest.Rewards.Count; i++)
			{
				if(i < rewardAmmounts.Length)
				{
					rewardAmmounts[i].text = quest.Rewards[i].Value.ToString();
				}

				Item o = null;
				if(ModelManager.Instance.ItemDatabase.TryGetItemById<Item>(quest.Rewards[i].Item, out o))
				{
					if(i < rewardIcons.Length && o.Type != ItemType.Character)
					{
						SpriteProviderUtils.LoadSprite(rewardIcons[i], o.GetSpriteName("icon", null));
					}
				}
			}

			long totalRequirementVal = 0L;
			long currentVal = 0L;
			for (int i = 0; i < quest.LootItems.Count; i++)
			{
				totalRequirementVal += quest.LootItems[i].Value;
				currentVal += Utils.ClampLong(ModelManager.Instance.Player.GetItemValue(quest.LootItems[i].Item, PlayerInventoryType.Inventory), 0, quest.LootItems[i].Value);
			}
		}

		/// <summary>
		/// Parks the frame one full width left of x = 0 and then slides it back to 0. A 300-wide
		/// frame starts at x = -300.
		/// </summary>
		public Tween SlideIn(float duration)
		{
			Vector3 pos = frame.localPosition;
			pos.x = -frame.rect.width;
			frame.localPosition = pos;

			gameObject.SetActive(true);
			return frame.DOLocalMoveX(0, duration);
		}
	
		public Tween SlideOut(float duration)
		{
			return frame.DOLocalMoveX(-frame.rect.width, duration);
		}

		/// <summary>
		/// A trust level of 3.7 floors to 3 and displays as "03".
		/// </summary>
		private void CalculateTrustProgress(Character character)
		{
			int level = Mathf.FloorToInt(character.CalculateTrustLevel(0));
			trustLevel.text = level.ToString("D2");
		}
	}
}
