/*
 * Scene card on the story map for one location. It shows a thumbnail, a localized title, a mastery
 * level with a fractional fill, and a play button visible only while the card is selected. Setup
 * fills the card from the location and the player's inventory and locks it when the location is
 * locked. Grow and Shrink scale the card between the size captured in Awake and growthFactor times
 * that size. OpenScene starts a hidden object session for the location.
 */
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using DG.Tweening;
using Zenlevel.HOG.GameSession;
using System;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Audio;

namespace Zenlevel.HOG.UI.Storymap
{
    public class SceneComponent : MonoBehaviour
    {
	[SerializeField]
	private Image thumbnail = null;
	[SerializeField]
	private Image levelFill = null;
	[SerializeField]
	private Text level = null;
	[SerializeField]
	private Button playButton = null;
	[SerializeField]
	private Text title = null;
	[SerializeField]
	private Image lockImage = null;
	[SerializeField]
	private Image shadow = null;
	[SerializeField]
	private RectTransform polaroid = null;

	private Location location;
	private bool selected;

	private Vector2 standardSize;
	/// <summary>
	/// Multiplier for the grown size, limited to 0 to 3 in the Inspector; 1.25 turns a 200 by 200
	/// card into 250 by 250.
	/// </summary>
	[SerializeField, Range(0, 3)]
	private float growthFactor = 1.25f;

	private int chapterId;

	public Location Location { get { return location; } }

	private void Awake()
	{
		this.standardSize = GetComponent<RectTransform>().sizeDelta;
	}

	public int ChapterId
	{
		get { return chapterId; }
	}

	public void Setup(Location location, int chapterId, float rotation, Action<SceneComponent> onToggle)
	{
		this.chapterId = chapterId;
		// Only the Z angle is replaced, on both the card and its shadow, so the two stay aligned.
		this.polaroid.eulerAngles = this.polaroid.eulerAngles.WithZ(rotation);
		this.shadow.transform.eulerAngles = this.shadow.transform.eulerAngles.WithZ(rotation);
		this.location = location;

		SpriteProviderUtils.LoadSprite(thumbnail, location.GetSpriteName("icon"));
		title.text = Loca.Localization.GetLocaText(location.GetLocaId());
		// Play button visibility follows whatever selection the card already had, since Setup does
		// not reset it.
		playButton.gameObject.SetActive(selected);
		if (location.IsUnlocked())
		{
		    var itemValue = ASingleton<ModelManager>.Instance.Player.GetItemValue(location.Id, PlayerInventoryType.Inventory);
		    var levelFillPercent = location.CalculateMasteryLevel(itemValue);
		    // The integer part is the level and the remainder is progress to the next level: a
		    // mastery of 2.4 shows level 2 with the bar 40 percent full.
		    levelFill.fillAmount = levelFillPercent - Mathf.Floor(levelFillPercent);
		    level.text = Mathf.FloorToInt(levelFillPercent).ToString();
		    lockImage.gameObject.SetActive(false);
		    level.gameObject.SetActive(true);
		    levelFill.gameObject.SetActive(true);
		    thumbnail.material = null;
		    thumbnail.GetComponent<Button>().interactable = true;
		}
		else
		{
		    lockImage.gameObject.SetActive(true);
		    playButton.gameObject.SetActive(false);
		    level.gameObject.SetActive(false);
		    levelFill.gameObject.SetActive(false);
		    // A locked card cannot be tapped, and its play button is hidden even if the card was
		    // selected.
		    thumbnail.GetComponent<Button>().interactable = false;
		}
	}

	public void Grow(bool animate = true)
	{
		// The scene start sound plays on every call, even when the card is already grown.
		ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ui/ui_map_start_scene", true);
		selected = true;
		playButton.gameObject.SetActive(selected);
		if (animate)
		    GetComponent<RectTransform>().DOSizeDelta(standardSize * growthFactor, 0.25f);
		else
		    GetComponent<RectTransform>().sizeDelta = standardSize * growthFactor;
	}

	public void Shrink(bool animate = true)
	{
		selected = false;
		playButton.gameObject.SetActive(selected);

		if (animate)
		    GetComponent<RectTransform>().DOSizeDelta(standardSize, 0.25f);
		else
		    GetComponent<RectTransform>().sizeDelta = standardSize;
	}

	public void Toggle()
	{
		OpenScene();
	}

	public void OpenScene()
	{
		// The session is keyed by the location id and scene name in hidden object mode, with
		// Locations set as its navbar destination.
		GameSessionVO session = new GameSessionVO(location.Id, location.GetSceneName(), -1, GameModeType.HiddenObject, false, null, true, -1f);
		session.Destination = UI.Metagame.NavbarDestination.Locations;
		Signals.Get<StartGameSessionSignal>().Dispatch(session);
	}
    }
}
