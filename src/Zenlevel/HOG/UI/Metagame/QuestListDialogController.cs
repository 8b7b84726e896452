/*
 * Lists the quests of every unlocked character as QuestComponent rows and keeps them in step with
 * claims. RePopulate runs when properties are set and again on each QuestCollectedSignal, which
 * first records the claimed quest. It reuses rows by quest id and builds missing ones. It also
 * chains a DOTween sequence that slides the claimed row out and, after the first population,
 * slides new rows in at the top. On enable the dialog waits one frame and auto-opens the first
 * quest flagged QuickOpen.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.Messaging;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using Zenlevel.HOG.NotificationSystem;

namespace Zenlevel.HOG.UI.Metagame
{
	public class QuestListDialogController : ADialogScreenController
	{
		[SerializeField]
		protected ScrollRect scrollRect;
		[SerializeField]
		protected QuestComponent listItemPrefab;
		[SerializeField]
		protected GameObject noMoreQuests;
		[SerializeField]
		protected Text descriptionLabel;
		[SerializeField]
		protected Text titleLabel;
		[SerializeField]
		protected Text noQuestText;

		/// <summary>
		/// Rebuilt on every RePopulate, while questComponents persists so rows survive between
		/// repopulations.
		/// </summary>
		private List<Quest> availableQuests = new List<Quest>();

		private List<QuestComponent> questComponents = new List<QuestComponent>();

		private GameObject noMoreQuestsInstance;

		/// <summary>
		/// Set by OnQuestCollected and cleared at the end of RePopulate or in Close.
		/// </summary>
		private Quest collectedQuest;

		[SerializeField]
		protected float slideDuration = 0.5f;

		/// <summary>
		/// The first population shows rows without a slide-in. Later populations animate only rows
		/// that are new.
		/// </summary>
		private bool firstDialog = true;

		public override void AddListeners()
		{
			base.AddListeners();

			Signals.Get<QuestCollectedSignal>().AddListener(OnQuestCollected);
		}

		public override void RemoveListeners()
		{
			base.RemoveListeners();

			Signals.Get<QuestCollectedSignal>().RemoveListener(OnQuestCollected);
		}

		private void OnQuestCollected(Quest quest)
		{
			collectedQuest = quest;
			OnPropertiesSet();
		}

		private void RePopulate()
		{
			availableQuests.Clear();

			List<Character> characters = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<Character>(ItemType.Character);

			// Maps each quest id to the first unlocked character listing it. A quest shared by two
			// characters appears once, under the earlier character in database order.
			Dictionary<int, int> CharacterLinkedQuestIDs = new Dictionary<int, int>();

			Sequence sequence = DOTween.Sequence();

			for(int i = 0; i < characters.Count; i++)
			{	
				if(!characters[i].IsUnlocked())
				{
					continue;
				}

				List<Quest> tempList = QuestManager.Instance.GetQuestsByCharacter(characters[i].Id);
	
				for(int j = 0; j < tempList.Count; j++)
				{
					if(!CharacterLinkedQuestIDs.ContainsKey(tempList[j].Id))
					{
						CharacterLinkedQuestIDs.Add(tempList[j].Id, characters[i].Id);
						availableQuests.Add(tempList[j]);
					}
				}				
			}

			// The sequence opens with a pause of one slide duration before any row moves.
			sequence.AppendInterval(slideDuration);
			
			if(collectedQuest != null)
			{
				// The claimed row is made non-interactive and slides out. Then the sequence
				// callback hides it and drops it from questComponents.
				QuestComponent qi = questComponents.Find((e) => {
					return e.Quest.Id == collectedQuest.Id;
				});

				if(qi != null)
				{
					qi.OpenButton.interactable = false;
					sequence.Append(qi.SlideOut(slideDuration));
					sequence.AppendCallback(() => {
						qi.gameObject.SetActive(false);
						questComponents.Remove(qi);
						Destroy(qi);
					});
				}
			}
			
			noQuestText.gameObject.SetActive(availableQuests.Count == 0);

			for(int i = 0; i < availableQuests.Count; i++)
			{
				Quest q = availableQuests[i];

				QuestComponent qi = questComponents.Find((e) => {
					return e.Quest.Id == q.Id;
				});

				bool newItem = false;

				if(qi == null)
				{
					qi = Instantiate(listItemPrefab);
					qi.transform.SetParent(scrollRect.content, false);
					qi.name = q.ItemName;
					UIRegistryComponent uir = qi.GetComponent<UIRegistryComponent>();
					uir.ElementId = q.ItemName;
					uir.Register();
					questComponents.Add(qi);
					newItem = true;
				}

				int charId = -1;

				if (CharacterLinkedQuestIDs.TryGetValue(q.Id, out charId))
				{
					qi.Setup(charId, q);

					// New rows stay hidden until their turn in the sequence. Each one is moved to
					// the top just before sliding in.
					if(newItem && !firstDialog)
					{
						qi.gameObject.SetActive(false);
						sequence.AppendCallback(() => {
							qi.transform.SetAsFirstSibling();
						});
						sequence.Append(qi.SlideIn(slideDuration));
					}
				}
				
				// The notification is reset after Setup has read it, so a New badge shows for this
				// population and is gone on the next.
				if(!availableQuests[i].HasStateActive(QuestState.Completed) && !availableQuests[i].HasStateActive(QuestState.Claimable))
				{
					NotificationManager.Instance.SetNotification(availableQuests[i].Id, NotificationType.None);
				}
			}

			firstDialog = false;
			collectedQuest = null;
		}

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			RePopulate();
		}

		public override void Close()
		{
			// If a claimed quest is still recorded when the dialog closes, its row is hidden and
			// dropped at once instead of sliding out.
			if(collectedQuest != null)
			{
				QuestComponent qi = questComponents.Find((e) => {
					return e.Quest.Id == collectedQuest.Id;
				});

				if(qi != null)
				{
					qi.gameObject.SetActive(false);
					questComponents.Remove(qi);
					Destroy(qi);
				}

				collectedQuest = null;
			}

			base.Close();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			StartCoroutine(AutoOpenCompletedQuest());
		}

		/// <summary>
		/// Opens at most one quest, because the loop stops at the first row whose QuickOpen returns
		/// true.
		/// </summary>
		private IEnumerator AutoOpenCompletedQuest()
		{
			yield return null;

			for (int i = 0; i < questComponents.Count; i++)
			{
				if(questComponents[i].QuickOpen())
				{
					break;
				}
			}
		}


		public static void OpenQuestDialog(Quest quest, Character character)
		{
			QuestPanelProperties tempProperties = new QuestPanelProperties();
			tempProperties.Character = character;
			tempProperties.Quest = quest;
			tempProperties.IsPopup = true;
			// Clearing QuickOpen keeps the quest from auto-opening again the next time the list is
			// enabled.
			quest.QuickOpen = false;
			tempProperties.DialogPriority = DialogPriority.ForceForeground;
			UIManager.Instance.OpenDialog<QuestPanelProperties>("QuestDetailsDialog", tempProperties);
		}
	}
}
