/*
 * Runs the on-screen overlay for the inspectable game mode. It reacts to mode-start and
 * hotspot-found signals, builds one empty thumbnail slot per important hotspot, and plays a
 * camera-shutter animation and a fly-to-slot animation when a hotspot is photographed. On start it
 * dispatches itself through a registration signal, so the game mode can call back into its public
 * methods for progress text, the continue and hint buttons, popups and the UV toggle. Snaps fill
 * the slots in order through numHotSpotSnaps. That counter is reset with the slot list on every
 * start, so OnHotSpotSnappedCo must only run after OnGameModeStarted and no more times than there
 * are slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.UI;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable ArrangeStaticMemberQualifier
public class InspectablesOverlayPanelController : APanelScreenController
{
    /// <summary>
    /// Must be assigned before a filled slot is tapped, the hint button is pressed or an animated
    /// hotspot is snapped, because all three paths call into it.
    /// </summary>
    public InspectablesGameMode InspectablesGameMode { get; set; }

    [SerializeField]
    private Text numHotSpotsFound = null;

    [SerializeField]
    private Text instruction = null;

    [SerializeField]
    private Button continueButton = null;

    [SerializeField]
    private Button hintButton = null;

    [SerializeField]
    private GameObject uvToggle = null;

    [SerializeField]
    private Image hotSpotSnapImageTemplate = null;

    [SerializeField]
    private GridLayoutGroup hotSpotSnapsLayout = null;

    /// <summary>
    /// Placeholder images inside the layout, one per important hotspot, filled strictly in list
    /// order; the capacity of 3 is only an initial size.
    /// </summary>
    private readonly List<Image> hotSpotSnaps = new List<Image>(3);
    /// <summary>
    /// Index of the next empty slot in hotSpotSnaps; zero after each mode start.
    /// </summary>
    private int numHotSpotSnaps;

    // Camera
    [SerializeField]
    private Image frame = null;

    [SerializeField]
    private Image shutter = null;

    [SerializeField]
    private Image aperture = null;

    // PopUp
    [SerializeField]
    private InspectablesPopUp activePopUp = null;

    [SerializeField]
    private Image missedClick = null;

    /// <summary>
    /// Handle to the pending hide routine, kept so a newer missed click can cancel it before it
    /// hides the marker early.
    /// </summary>
    private Coroutine missedClickCo = null;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void AddListeners()
    {
        base.AddListeners();

        Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
        Signals.Get<InspectablesHotSpotFound>().AddListener(OnHotSpotFound);
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();

        Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
        Signals.Get<InspectablesHotSpotFound>().RemoveListener(OnHotSpotFound);
    }

    private void OnGameModeStarted(GameModeType gameMode, IGameModeStartupData startupData)
    {
        // The panel hears every mode start, so starts of other modes are ignored here.
        if (gameMode != GameModeType.Inspectable)
        {
            return;
        }

        Signals.Get<InspectablesRegisterOverlayPanel>().Dispatch(this);

        hotSpotSnaps.Clear();
        numHotSpotSnaps = 0;

        // clear all overlay hotspot snaps
        foreach (Transform s in this.hotSpotSnapsLayout.transform)
        {
            if (s != this.hotSpotSnapImageTemplate.transform)
            {
                Destroy(s.gameObject);
            }
        }

        shutter.gameObject.SetActive(false);
        frame.gameObject.SetActive(false);
        activePopUp.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        hintButton.gameObject.SetActive(false);

        // create new hotspot placeholders
        var hotSpotsCount = (startupData as InspectablesGameModeData).ImportantHotSpots.Count;
        for (int i = 0; i < hotSpotsCount; i++)
        {
            Image hotSpotSnapImage = Instantiate(this.hotSpotSnapImageTemplate);
            // Passing false keeps the prefab's local values so the grid layout places the slot.
            hotSpotSnapImage.transform.SetParent(this.hotSpotSnapsLayout.transform, false);
            hotSpotSnapImage.gameObject.SetActive(true);
            this.hotSpotSnaps.Add(hotSpotSnapImage);
        }
    }

    protected override void OnPropertiesSet()
    {
        // The UV toggle is shown only when the UV filter feature is not restricted.
        if (RestrictionManager.Instance.IsFeatureRestricted(RestrictableFeature.UVFilter))
        {
            uvToggle.SetActive(false);
        }
        else
        {
            uvToggle.SetActive(true);
        }
    }

    public IEnumerator OnHotSpotSnappedCo(Sprite hotSpotSnap, InspectableHotSpot hotSpot)
    {
        frame.gameObject.SetActive(true);
        shutter.gameObject.SetActive(true);
        // Waits one frame so the frame and shutter are shown before the aperture tween starts.
        yield return null;

        // Camera aperture
        var heightOriginal = aperture.rectTransform.sizeDelta.y;
        // Over 0.15 s the aperture shrinks to height 3 while alpha climbs from -0.4 to 0.6; the
        // next 0.15 s reopens it and fades alpha from 1 to 0.
        yield return StartCoroutine(Utils.Tween(0.15f, r =>
        {
            aperture.rectTransform.sizeDelta = aperture.rectTransform.sizeDelta.WithY(Mathf.Lerp(heightOriginal, 3, r));
            aperture.color = aperture.color.WithAlpha(r - 0.4f);
        }));
        yield return StartCoroutine(Utils.Tween(0.15f, r =>
        {
            aperture.rectTransform.sizeDelta = aperture.rectTransform.sizeDelta.WithY(Mathf.Lerp(3, heightOriginal, r));
            aperture.color = aperture.color.WithAlpha(1 - r);
        }));

        frame.gameObject.SetActive(false);
        shutter.gameObject.SetActive(false);

        // Create a temporary snap and scale up the new hotspot snap screenshot
        var tempSnap = Instantiate(hotSpotSnapImageTemplate);
        tempSnap.sprite = hotSpotSnap;
        tempSnap.color = Color.white;
        // Parented to the panel rather than the layout so the grid does not move it during the
        // flight.
        tempSnap.rectTransform.SetParent(transform, false);
        tempSnap.sprite = hotSpotSnap;
        tempSnap.gameObject.SetActive(true);

        // The copy starts at the frame's centre at triple scale and moves to the target slot's
        // centre at scale 1 over 0.35 s, eased with SmoothStep.
        Vector2 startPos = frame.rectTransform.GetCenterInViewportCoords(UIManager.Instance.UICamera);
        Vector3 startScale = new Vector3(3, 3, 1);

        // numHotSpotSnaps must be below the number of slots created at mode start.
        var newSnap = hotSpotSnaps[numHotSpotSnaps];

        Vector2 endPos = newSnap.rectTransform.GetCenterInViewportCoords(UIManager.Instance.UICamera);
        Vector3 endScale = Vector3.one;


        yield return StartCoroutine(Utils.Tween(0.35f, r =>
        {
            var easeRatio = Mathf.SmoothStep(0f, 1f, r);
            tempSnap.rectTransform.SetPosViewport(Vector2.Lerp(startPos, endPos, easeRatio));
            tempSnap.rectTransform.localScale = Vector3.Lerp(startScale, endScale, easeRatio);
        }));

        // Set the snap
        Destroy(tempSnap.gameObject);

        newSnap.sprite = hotSpotSnap;
        newSnap.color = Color.white;
        // Tapping a filled slot hands its hotspot back to the game mode.
        newSnap.GetComponent<Button>().onClick.AddListener(() => InspectablesGameMode.OnHotSpotSnapTapped(hotSpot));

        // Incremented only after the flight, so the same slot stays the target for the whole
        // animation.
        numHotSpotSnaps++;

        // Play hotSpot animation
        if (hotSpot.Animator != null)
        {
            yield return StartCoroutine(InspectablesGameMode.AnimateHotSpotCo(hotSpot));
        }
    }

    public void OnMissedClick(Vector3 clickPosScr)
    {
        // Unity cannot start a coroutine on an inactive object, so clicks are ignored while the
        // panel is hidden.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // The viewport point, from 0 to 1 on each axis, is used as both anchors to pin the marker
        // at the click; a click at the screen centre gives (0.5, 0.5).
        Vector3 clickPosPnl = UIManager.Instance.UICamera.ScreenToViewportPoint(clickPosScr);
        missedClick.rectTransform.anchorMin = clickPosPnl;
        missedClick.rectTransform.anchorMax = clickPosPnl;
        missedClick.gameObject.SetActive(true);

        // Stopping the earlier hide gives each new click the full 0.2 s of visibility.
        if (missedClickCo != null)
        {
            StopCoroutine(missedClickCo);
        }
        missedClickCo = StartCoroutine(MissedClickCo());
    }

    private IEnumerator MissedClickCo()
    {
        yield return new WaitForSeconds(0.2f);
        missedClick.gameObject.SetActive(false);
    }

    private void OnHotSpotFound(InspectablesGameModeData inspectablesGameModeData, InspectableHotSpot hotSpot)
    {
        // The hint button hides only when this hotspot is not yet in the found list, that is, on
        // its first find; the hotspot is then marked found.
        if (!inspectablesGameModeData.ImportantHotSpotsFound.Contains(hotSpot))
        {
            hintButton.gameObject.SetActive(false);
        }

        inspectablesGameModeData.MarkHotSpotFound(hotSpot);
    }

    public void OnSetProgressText(string instruction, string progress)
    {
        this.instruction.text = instruction;
        this.numHotSpotsFound.text = progress;
    }

    public void SetContinueButtonEnabled(bool newState)
    {
        this.continueButton.gameObject.SetActive(newState);
    }

    public void OnToggleUV(bool newState)
    {
        if (newState)
        {
            // Turning UV on plays a sound and enters UV mode; turning it off exits UV mode and
            // then enters no-filter mode.
            HOGAudioManager.Instance.PlayEvent("event:/ingame/camera/camera_uv_on");
            Signals.Get<FiltersEnterUVFilterModeSignal>().Dispatch();
        }
        else
        {
            HOGAudioManager.Instance.PlayEvent("event:/ingame/camera/camera_uv_off");
            Signals.Get<FiltersExitUVFilterModeSignal>().Dispatch();
            Signals.Get<FiltersEnterNoFilterModeSignal>().Dispatch();
        }
    }

    public void OnContinueButtonPressed()
    {
        Signals.Get<EndGameModeSignal>().Dispatch(GameModeType.Inspectable);
    }

    public void OnHintAvailable()
    {
        this.hintButton.gameObject.SetActive(true);
    }

    public void OnHintButtonPressed()
    {
        this.hintButton.gameObject.SetActive(false);
        InspectablesGameMode.OnHotSpotHintTriggered();
    }

    public IEnumerator OnPopUpTextCo(InspectablesPopUpData popUpData)
    {
        //#### Animated popup text, i.e animate all sides from for ####
        this.frame.gameObject.SetActive(true);
        this.activePopUp.SetText(popUpData.HeaderLocaId, popUpData.BodyLocaId);
        var popUpRt = this.activePopUp.transform as RectTransform;
        // The popup grows from zero size to its authored size over 0.15 s, with the frame shown
        // behind it.
        var origSize = popUpRt.sizeDelta;
        popUpRt.gameObject.SetActive(true);

        yield return StartCoroutine(Utils.Tween(0.15f, r =>
        {
            popUpRt.sizeDelta = Vector2.Lerp(Vector2.zero, origSize, r);
        }));
    }

    public void OnUnPopUpText()
    {
        // Each reference is null-checked, so hiding does nothing for one that is missing instead
        // of throwing.
        if (this.activePopUp != null)
        {
            this.activePopUp.gameObject.SetActive(false);
        }

        if (this.frame != null)
        {
            this.frame.gameObject.SetActive(false);
        }
    }

    public void OnForceToggleUV(bool newstate)
    {
        uvToggle.GetComponent<Toggle>().isOn = newstate;
    }

    /// <summary>
    /// Builds a screen-space rect from the frame's corners. Corner 0 gives the origin, corner 1's y
    /// minus it gives the height, and corner 3's x minus it gives the width. For example, corners
    /// projecting to (100,200), (100,500) and (400,200) give Rect(100, 200, 300, 300).
    /// </summary>
    public Rect GetFrameRectScr()
    {
        var cornersFrameWrd = new Vector3[4];
        this.frame.rectTransform.GetWorldCornersBLTLTRBR(cornersFrameWrd);

        var worldToScreenPoint = UIManager.Instance.UICamera.WorldToScreenPoint(cornersFrameWrd[0]);
        var frameScreenHeight = UIManager.Instance.UICamera.WorldToScreenPoint(cornersFrameWrd[1]).y -
                                worldToScreenPoint.y;
        var frameScreenWidth = UIManager.Instance.UICamera.WorldToScreenPoint(cornersFrameWrd[3]).x -
                               worldToScreenPoint.x;
        var frameScreenRect = new Rect(worldToScreenPoint.x,
            worldToScreenPoint.y,
            frameScreenWidth,
            frameScreenHeight);
        return frameScreenRect;
    }
}
