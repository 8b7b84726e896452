/*
 * Drives one entry on the story map. Setup stores the beat, its chapter, the cleared flag and the
 * index, then calls Fill. Fill builds the thumbnail, name, energy cost, mastery and lamps from the
 * item database and the player inventory, and Refresh re-runs it with a new cleared flag. Focus
 * moves through the global StoryBeatSelectedSignal: every live entry compares the dispatched beat
 * with itself, then grows and shows its play button on a match, or shrinks otherwise. Setup must
 * run before Fill, OnClick, Unlock or PlayChapter, since they use storyBeat and chapter.
 */
using System;
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
	/* HOW TO USE:
	 * ---
	 * 1. Add me to UI element that should be story beat
	 * 2. Implement interface IStoryBeat and return me from it
	 * 3. Hook into OnStoryBeatSelected signal to know if I am focused
	 * 4. Call Grow/Shrink on focus change (or let me handle it by listening to the selected event)
	 * 
	 */
	//Controller for a storybeat entry
	public class StoryBeatComponent : MonoBehaviour, IStoryBeat
	{
		public StoryBeat StoryBeat
		{
			get { return storyBeat; }
		}

		public bool Hidden
		{
			get { return hidden; }
			set { hidden = value; }
		}

		/// <summary>
		/// Scale for contents while selected. Grow applies it on all three axes and Shrink returns
		/// to one.
		/// </summary>
		[Range(0, 3)] [SerializeField] private float growthFactor = 1.25f;
		[SerializeField] private Material unlockMaterial;
		[SerializeField] private GameObject playButtonButton;
		[SerializeField] private Transform contents;
		[SerializeField] private Image thumbnail;
		[SerializeField] private CanvasGroup playButton;
		[SerializeField] private Text playLabel;
		[SerializeField] private Text energyCost;
		[SerializeField] private Text locationName;
		[SerializeField] private Image checkmark;
		[SerializeField] private Image lockedImage;
		[SerializeField] private Image masteryProgress;
		[SerializeField] private GameObject masteryWidget;
		[SerializeField] private Text levelTextField;
		[SerializeField] private Color inactiveTint;
		/// <summary>
		/// Recoloured by TintActive: white when active, inactiveTint otherwise.
		/// </summary>
		[SerializeField] private MaskableGraphic[] graphicsToTint;
		[SerializeField] private RectTransform buttonCostIcon;

		[SerializeField] private LampRopeComponent lightBulbElement;

		private StoryBeat storyBeat;
		private Chapter chapter;
		private bool cleared;
		private bool hidden;
		/// <summary>
		/// Position given to Setup. It is matched against SelectStorybeatSignal's int and sent with
		/// CenterOnBeatIndexSignal.
		/// </summary>
		private int index;
		/// <summary>
		/// Set from the last StoryBeatSelectedSignal. It gates the play-button fades during drags.
		/// </summary>
		private bool selected;

		/// <summary>
		/// Listeners are added here and removed in OnDestroy. Every entry therefore hears every
		/// dispatch and filters by index or identity itself.
		/// </summary>
		private void Awake()
		{
			Zenlevel.HOG.Messaging.Signals.Get<StoryBeatSelectedSignal>().AddListener(OnStoryBeatSelected);
			Zenlevel.HOG.Messaging.Signals.Get<StoryBeatUnlockSignal>().AddListener(Unlock);
			Zenlevel.HOG.Messaging.Signals.Get<SelectStorybeatSignal>().AddListener(OnSelectStorybeat);
		}

		private void OnDestroy()
		{
			Zenlevel.HOG.Messaging.Signals.Get<StoryBeatSelectedSignal>().RemoveListener(OnStoryBeatSelected);
			Zenlevel.HOG.Messaging.Signals.Get<StoryBeatUnlockSignal>().RemoveListener(Unlock);
			Zenlevel.HOG.Messaging.Signals.Get<SelectStorybeatSignal>().RemoveListener(OnSelectStorybeat);
		}

		/// <summary>
		/// Turns an index request into a selection. Only the entry with a matching index
		/// re-dispatches itself, and only when isUnlock is false. For example, (2, false) makes
		/// entry 2 send StoryBeatSelectedSignal, so every other entry shrinks.
		/// </summary>
		private void OnSelectStorybeat(int beatIdex, bool isUnlock)
		{
			if (beatIdex == index && !isUnlock)
			{
				Zenlevel.HOG.Messaging.Signals.Get<StoryBeatSelectedSignal>().Dispatch(this);
			}
		}

		private void OnStoryBeatSelected(IStoryBeat storyBeatComponent)
		{
			// Every entry receives the same dispatch. Equals against this picks the single focused
			// one, and the others hide their play button and shrink.
			selected = storyBeatComponent.Equals(this);
			playButton.gameObject.SetActive(selected);
			if (selected)
			{
				Grow();
			}
			else
			{
				Shrink();
			}
		}

		public void OnStopDrag()
		{
			//Fade in the location name, and the play button when selected
			locationName.DOKill();
			// DOKill stops a fade started by OnStartDrag, so the two tweens don't fight.
			locationName.DOFade(1, 0.25f);

			if (selected)
			{
				playButton.DOKill();
				playButton.DOFade(1, 0.25f);
			}
		}

		public void OnStartDrag()
		{
			//Hide the location name while dragging
			locationName.DOKill();
			locationName.DOFade(0, 0.25f);

			if (selected)
			{
				//Hide button
				playButton.DOKill();
				playButton.DOFade(0, 0.25f);
			}
		}

		private void TintActive(bool isActive)
		{
			for (int i = 0; i < graphicsToTint.Length; i++)
			{
				if (isActive)
				{
					graphicsToTint[i].color = Color.white;
				}
				else
				{
					graphicsToTint[i].color = inactiveTint;
				}
			}
		}

		/// <summary>
		/// The map start sound plays even when animate is false.
		/// </summary>
		public void Grow(bool animate = true)
		{
			Zenlevel.HOG.Audio.HOGAudioManager.Instance.PlayEvent("event:/ui/ui_map_start_scene");
			if (animate)
			{
				contents.DOScale(growthFactor, 0.25f);
			}
			else
			{
				// Without animation the scale is set at once, with no tween.
				contents.localScale = new Vector3(growthFactor, growthFactor, growthFactor);
			}
		}

		public void Shrink(bool animate = true)
		{
			if (animate)
			{
				contents.DOScale(Vector3.one, 0.25f);
			}
			else
			{
				contents.localScale = Vector3.one;
			}
		}

		public void OnClick()
		{
			// Centering on this index over 0.5 seconds happens on every click, before the lock
			// check.
			Zenlevel.HOG.Messaging.Signals.Get<CenterOnBeatIndexSignal>().Dispatch(index, 0.5f);
			if (storyBeat.IsUnlocked())
			{
				// On an unlocked beat, the first click selects it because its play button is still
				// hidden. A click while the play button is active starts the chapter.
				if (playButton.gameObject.activeSelf)
				{
					PlayChapter();
				}
				else
				{
					Zenlevel.HOG.Messaging.Signals.Get<StoryBeatSelectedSignal>().Dispatch(this);
				}
			}
			else if (!storyBeat.IsUnlocked())
			{
				//show locked message
				TooltipVO tooltipVO = new TooltipVO();
				tooltipVO.Transform = transform;
				tooltipVO.Animate = true;
				tooltipVO.AutoHideDelay = 3;
				tooltipVO.BodyTextLocaId = "ui.storymap.scene.locked.message";
				// Open tooltips are dismissed before the locked message shows for 3 seconds,
				// anchored to this entry.
				Zenlevel.HOG.Messaging.Signals.Get<DismissAllTooltipsSignal>().Dispatch(true);
				Zenlevel.HOG.Messaging.Signals.Get<DisplayTooltipSignal>().Dispatch(tooltipVO);
			}
		}

		public void Fill()
		{
			playButton.gameObject.SetActive(selected);
			// Mastery progress starts hidden and is only re-shown for cleared beats whose location
			// has a positive MaxLevel.
			masteryProgress.gameObject.SetActive(false);
			// Content shows only when both the beat and its chapter are unlocked. Otherwise the
			// thumbnail goes clear, the lamps go off and the name is blanked.
			if (storyBeat.IsUnlocked() && chapter.IsUnlocked())
			{
				Location tempLocation;
				// If the location id is not found, the texts and thumbnail keep their earlier
				// values, but the lamps are still set.
				if (ModelManager.Instance.ItemDatabase.TryGetItemById(storyBeat.LocationId, out tempLocation))
				{
					thumbnail.color = Color.white;
					thumbnail.gameObject.SetActive(true);
					locationName.gameObject.SetActive(true);

					if (cleared)
					{
						masteryWidget.SetActive(true);

						long inventory = ModelManager.Instance.Player.GetItemValue(tempLocation.Id, PlayerInventoryType.Inventory);
						float masteryLevel = tempLocation.CalculateMasteryLevel(inventory);
						// The shown level is one-based and the fill is the fractional part. For
						// example, masteryLevel 2.4 gives the label "3" and a fill of 0.4.
						levelTextField.text = Mathf.Floor(masteryLevel + 1).ToString();
						masteryProgress.fillAmount = masteryLevel - (int)masteryLevel;

						float maxKeep = tempLocation.MaxLevel();
						if (maxKeep > 0)
						{
							masteryProgress.gameObject.SetActive(true);
						}
					}
					else
					{
						masteryWidget.SetActive(false);
					}

					int locationEnergyCost = EnergyManager.Instance.GetLocationEnergyCost(storyBeat.LocationId);
					energyCost.text = locationEnergyCost.ToString();

					thumbnail.LoadSprite(tempLocation.GetSpriteName("icon", null));

					locationName.text = Localization.GetLocaText(tempLocation.GetLocaKey());
				}
				// The second lamp flag is true only for beats not yet cleared.
				lightBulbElement.SetLights(true, (!cleared));
			}
			else
			{
				thumbnail.color = Color.clear;
				lightBulbElement.SetLights(false, false);
				locationName.text = string.Empty;
				masteryWidget.gameObject.SetActive(false);
			}

			// This runs after both branches, so the mastery widget ends hidden for beats not cleared.
			if (!cleared)
			{
				masteryWidget.SetActive(false);
			}
			
			// Cleared beats show the replay label, others the play label.
			playLabel.text = cleared ? Localization.GetLocaText("ui.global.replay") : Localization.GetLocaText("ui.global.play");
		}

		/// <summary>
		/// Changes only the cleared flag and rebuilds the display with the stored beat and chapter.
		/// </summary>
		public void Refresh(bool isCleared)
		{
			cleared = isCleared;
			Fill();
		}

		public void Rotate(float degrees)
		{
			// Rotation adds to the current one around the z axis, so repeated calls accumulate.
			contents.Rotate(Vector3.forward, degrees);
		}

		public void Unlock(StoryBeat beat)
		{
			// Unlock signals for other beats are ignored; the comparison is by reference.
			if (beat != storyBeat)
			{
				return;
			}
			playButtonButton.transform.localScale = Vector3.zero;
			// The play button pops in from zero scale with a one-second bounce.
			playButtonButton.transform.DOScale(Vector3.one, 1.0f).SetEase(Ease.OutBounce);

			Material oldMaterial = thumbnail.material;
			thumbnail.color = Color.white;
			// A fresh copy of unlockMaterial, carrying the old texture, replaces the thumbnail
			// material while the fade runs.
			thumbnail.material = Instantiate(unlockMaterial);
			thumbnail.material.mainTexture = oldMaterial.mainTexture;
			// The fade is set and tweened on materialForRendering, the material Unity UI draws
			// after modifiers such as masks.
			thumbnail.materialForRendering.SetFloat("_Fade", 0);

			// After _Fade reaches 1 over one second, the old material is restored. Only then is
			// StoryBeatUnlockedSignal sent with this entry.
			thumbnail.materialForRendering.DOFloat(1, "_Fade", 1).SetEase(Ease.InCirc).OnComplete(() =>
			                                                                                     {
				                                                                                     thumbnail.material = oldMaterial;
				                                                                                     Zenlevel.HOG.Messaging.Signals.Get<StoryBeatUnlockedSignal>().Dispatch(this);
			                                                                                     });
		}

		/// <summary>
		/// Must run before any other public call except Grow, Shrink and Rotate, since those calls
		/// use storyBeat and chapter.
		/// </summary>
		public void Setup(StoryBeat storyBeat, Chapter chapter, bool cleared, int index)
		{
			this.storyBeat = storyBeat;
			this.chapter = chapter;
			this.cleared = cleared;
			this.index = index;
			Fill();
		}

		public void PlayChapter()
		{
			// The session carries the location, scene and chapter id, no game mode and the cleared
			// flag.
			GameSessionVO sessionVO = new GameSessionVO(
				storyBeat.LocationId,
				storyBeat.SceneName,
				chapter.Id,
				GameModeType.None,
				true,
				storyBeat.StoryFSMAssetName,
				cleared,
				-1);
			// buttonCostIcon goes along as the session's trigger element.
			sessionVO.TriggerUIElement = buttonCostIcon;

			Zenlevel.HOG.Messaging.Signals.Get<Zenlevel.HOG.GameSession.StartGameSessionSignal>().Dispatch(sessionVO);
		}
	}
}
