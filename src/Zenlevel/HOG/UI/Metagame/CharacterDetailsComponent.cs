/*
 * Shows one character's unlocked narrative and next trust reward in a fading panel, reading
 * character and level from its CharacterComponent base. Open builds the content while the canvas
 * group is transparent. It then fades in and starts an auto-scroll coroutine on the narrative
 * ScrollRect. A scroll or click stops that coroutine, and Close fades the panel out and then
 * deactivates it.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using System;
	using System.Collections;
	using Zenlevel.Loca;
	using DG.Tweening;
	using Inventory;
	using Inventory.Items;
	using Model;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class CharacterDetailsComponent : CharacterComponent, IPointerClickHandler
	{ 
		[SerializeField]
		private float autoScrollSpeed = 0.1f;
		[SerializeField]
		private float delayUntilAutoScroll = 2f;
		[SerializeField] private CanvasGroup canvasGroup;
		[Header("Narrative")]
		[SerializeField] private ScrollRect narrativeBox;
		[SerializeField] private NarrativePiece narrativePiece;
		[SerializeField] private NarrativePiece unlockableNarrativeInfo;
		[Header("Footer")]
		[SerializeField] private RectTransform footerPanel;
		[SerializeField] private Text requiresTrustText;
		[SerializeField] private Text[] rewardTexts;
		[SerializeField] private Image[] rewardIcons;
		public Action OnClose;
    
		public void Open(Character character, Action onComplete)
		{
			Character = character;
			gameObject.SetActive(true);
			// The auto-scroll coroutine runs on the ScrollRect, not on this component, so it must
			// be stopped there. DOKill likewise cancels a fade still running from an earlier Open
			// or Close.
			narrativeBox.StopAllCoroutines();
			Utils.ClearListContent(narrativeBox.content);
			canvasGroup.DOKill();
			canvasGroup.alpha = 0f;
			
			canvasGroup.DOFade(1f, 0.5f).OnComplete(() =>
			{
				narrativeBox.StartCoroutine(AutoScroll());
			});			
			
			PopulateNarrative();
			FillFooter();

			onComplete?.Invoke();
		}

		public IEnumerator AutoScroll()
		{
			// verticalNormalizedPosition runs from 1 at the top to 0 at the bottom. At the default
			// speed of 0.1 per second, a full scroll takes about ten seconds of scaled time.
			yield return new WaitForSeconds(delayUntilAutoScroll);
			while (narrativeBox.verticalNormalizedPosition > 0)
			{
				narrativeBox.verticalNormalizedPosition -= autoScrollSpeed * Time.deltaTime;
				yield return null;
			}
		}

		public void OnScroll(Vector2 pos)
		{
			narrativeBox.StopAllCoroutines();
		}

		private void FillFooter()
		{
			// floor(level) indexes the next trust level, so when it equals the list count every
			// reward has been claimed. For example, level 1.6 with three levels shows level 1's
			// reward and requirement.
			if (character.TrustLevelList.Count == Mathf.FloorToInt(level)) //last reward grabbed
			{
				footerPanel.gameObject.SetActive(false);
			}
			else
			{
				footerPanel.gameObject.SetActive(true);
				TrustLevel trustLevel;
				if (ModelManager.Instance.ItemDatabase.TryGetItemById(character.TrustLevelList[Mathf.FloorToInt(level)].Reward, out trustLevel))
				{
					// Each slot is hidden first and shown again only if the package has an entry
					// at that index and its item resolves. rewardIcons must be at least as long as
					// rewardTexts.
					for (int i = 0; i < rewardTexts.Length; i++)
					{
						rewardTexts[i].gameObject.SetActive(false);
						rewardIcons[i].gameObject.SetActive(false);
						if (i < trustLevel.PackageContents.Count)
						{
							Item item;
							if (ModelManager.Instance.ItemDatabase.TryGetItemById(trustLevel.PackageContents[i].Item, out item))
							{
								rewardTexts[i].gameObject.SetActive(true);
								rewardIcons[i].gameObject.SetActive(true);
								SpriteProviderUtils.LoadSprite(rewardIcons[i], Utils.GetSpriteName(item));
								rewardTexts[i].text = string.Format("+ {0}", trustLevel.PackageContents[i].Value);
							}
						}
					}
				}		
				long r = character.TrustLevelList[Mathf.FloorToInt(level)].TrustRequirement;
				long ru = character.CurrentTrustAmount;
				// Shown as current over required, e.g. "120 / 300". This is set even when the
				// reward lookup failed.
				requiresTrustText.text = string.Format("{0} / {1}", ru, r);
			}
		}

		private void PopulateNarrative()
		{
			// Adds one piece per unlocked level, 0 through floor(level), so level 2.3 adds three.
			// The unlockable teaser is added only while further levels remain.
			for (int i = 0; i < Mathf.Floor(level) + 1; i++)
			{
				NarrativePiece narrative = Instantiate(narrativePiece);
				narrative.TextBox.text = Localization.GetLocaText(character.GetNarrativeLocaIdForLevel(i));
				narrative.transform.SetParent(narrativeBox.content, false);
			}
			if (character.TrustLevelList.Count > Mathf.FloorToInt(level))
			{
				NarrativePiece unlockable = Instantiate(unlockableNarrativeInfo);
				unlockable.transform.SetParent(narrativeBox.content, false);
			}
			// The layout is rebuilt first so that a position of 1 lands at the top of the final
			// content height.
			LayoutRebuilder.ForceRebuildLayoutImmediate(narrativeBox.viewport);
			narrativeBox.verticalNormalizedPosition = 1;
		}

		public void Close()
		{
			narrativeBox.StopAllCoroutines();
			canvasGroup.DOFade(0f, 0.5f).OnComplete(() => gameObject.SetActive(false));
			// OnClose runs immediately, not after the half-second fade-out.
			if (OnClose != null)
				OnClose();
		}
		public void OnPointerClick(PointerEventData eventData)
		{
			narrativeBox.StopAllCoroutines();
		}
	}
}
