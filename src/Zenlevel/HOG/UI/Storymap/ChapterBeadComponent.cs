/*
 * Chapter bead on the story map strip. It shows the chapter number or a lock icon and a fill in
 * proportion to the story beats completed. Setup resets it to unselected at base size. Grow and
 * Shrink scale its RectTransform between the size captured in Awake and 1.25 times that size. A
 * tap on a locked bead shows a short tooltip; a tap on an unlocked bead flips the selected flag
 * and calls the owner's callback.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenlevel.Loca;
using System;
using DG.Tweening;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.UI.Storymap
{
		public class ChapterBeadComponent : MonoBehaviour, IPointerClickHandler
		{
				[SerializeField]
				private Image fill = null;
				[SerializeField]
				private Text chapterNumber = null;
				[SerializeField]
				private Image lockedIcon = null;

				private Chapter chapter;
				private Vector2 standardSize;

				private bool selected;

				private Action<ChapterBeadComponent> onClick;

				public bool Selected { get { return selected; } }
				public Chapter Chapter { get { return chapter; } }

				private void Awake()
				{
						// Awake runs when the instance first becomes active, which the story map
						// does before Setup, so Shrink(false) in Setup has a size to restore.
						this.standardSize = GetComponent<RectTransform>().sizeDelta;
				}

				public void Setup(Chapter chapter, int index, Action<ChapterBeadComponent> onClick)
				{
						this.onClick = onClick;
						this.chapter = chapter;
						this.chapterNumber.text = index.ToString();
						// Divides the player's inventory value for the chapter by its beat count:
						// 3 of 12 beats gives a quarter fill.
						this.fill.fillAmount = (float)ASingleton<ModelManager>.Instance.Player.GetItemValue(chapter.Id, PlayerInventoryType.Inventory) / (float)chapter.StoryBeatCount;
						this.selected = false;
						Shrink(false);

						if (chapter.IsUnlocked())
						{
								lockedIcon.gameObject.SetActive(false);
								chapterNumber.gameObject.SetActive(true);
						}
						else
						{
								lockedIcon.gameObject.SetActive(true);
								chapterNumber.gameObject.SetActive(false);
						}
				}

				/// <summary>
				/// A 100 by 40 bead grows to 125 by 50 over 0.25 seconds. Grow leaves the selected
				/// flag untouched; only Shrink, Setup and clicks change it.
				/// </summary>
				public void Grow(bool animate = true)
				{
						if (animate)
								GetComponent<RectTransform>().DOSizeDelta(standardSize * 1.25f, 0.25f);
						else
								GetComponent<RectTransform>().sizeDelta = standardSize * 1.25f;
				}

				public void Shrink(bool animate = true)
				{
						selected = false;
						if (animate)
								GetComponent<RectTransform>().DOSizeDelta(standardSize, 0.25f);
						else
								GetComponent<RectTransform>().sizeDelta = standardSize;
				}

				public void OnPointerClick(PointerEventData eventData)
				{
						// Lock state is read from the icon that Setup toggled, not from the
						// chapter.
						if (lockedIcon.gameObject.activeInHierarchy)
						{
								TooltipVO tooltipVo = new TooltipVO();
								tooltipVo.Animate = true;
								tooltipVo.AutoHideDelay = 2.0f;
								tooltipVo.BodyTextLocaId = "tooltip_chapter_locked";
								tooltipVo.Transform = transform;

								//temporary shut down all other tooltips and display locked
								Signals.Get<DismissAllTooltipsSignal>().Dispatch(false);
								Signals.Get<DisplayTooltipSignal>().Dispatch(tooltipVo);
						}
						else
						{
								selected = !selected;
								onClick(this);
						}
				}
		}
}
