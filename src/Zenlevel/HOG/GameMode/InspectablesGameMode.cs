/*
 * Runs an inspection minigame on the object this component sits on. The player drags to rotate the
 * object or to move a UV cookie, twists to roll it, and clicks hotspots found by a physics raycast
 * from the main camera. A tapped hotspot starts one response coroutine at a time, which may
 * animate it, frame it, capture a 128x128 snapshot and show a pop-up; the next mouse press
 * dismisses the pop-up and slides the object back. Input is gated by a counter that each blocking
 * step raises and lowers, plus a flag from the game-mode data. Setup must run before
 * StartGameMode, and the overlay panel must register through its signal first, because start-up
 * writes progress text to it.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.IO;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zenlevel.HOG.GameMode
{
  public class InspectablesGameMode : AGameMode<InspectablesGameModeData>
  {
    #region inspector references

    [SerializeField]
    private float sensitivity;

    /// <summary>
    /// Controls the closing sequence: whether the object tweens back to its start pose, and which
    /// animator and animation data play at the end.
    /// </summary>
    [SerializeField]
    private CinematicEndData cinematicEndData;


    #endregion

    #region scene stuff & config

    private PostProcessor pp;
    private CamController camController;
    /// <summary>
    /// Set on mouse down when the press lands inside the post-processor's cookie; a following drag
    /// then moves the cookie instead of rotating the object.
    /// </summary>
    private bool lastClickWasInCookie;
    /// <summary>
    /// Tracks whether the UV sweep sound is playing, so drags start it only once and stop it only
    /// once.
    /// </summary>
    private bool playingSound;

    private GraphicsConfig graphicsConfig;
    //inspectable offset
    private Quaternion origOrientation;
    /// <summary>
    /// World pose recorded at start; dismissing a pop-up returns to this position, and the ending
    /// cinematic returns to both position and rotation.
    /// </summary>
    private Vector3 origPosition;

    #endregion

    #region state vars

    /// <summary>
    /// Each blocking step (pop-up, animation wait, return tween, hotspot response) increments this
    /// and decrements it when done. Interaction is blocked while it is above zero, so nested steps
    /// stack instead of unblocking each other early.
    /// </summary>
    private int interactionBlockCounter = 0;
    private bool IsInteractionBlocked { get { return this.CurrentGameModeData.BlockInteraction || this.interactionBlockCounter > 0; } }
    /// <summary>
    /// Captured on mouse down, so a click whose press happened while blocked, such as the press
    /// that dismisses a pop-up, is ignored on release even if the block has lifted by then.
    /// </summary>
    private bool clickStartedWhenInteractionWasBlocked;

    private Coroutine unPopUpTextCo = null;
    /// <summary>
    /// Non-null while a hotspot response runs; callers check it so only one response runs at a
    /// time, and the coroutine clears it itself on every exit.
    /// </summary>
    private Coroutine hotSpotResponseCo = null;
    private Coroutine takeSnapshotCo = null;
    private Coroutine cinematicEndCo = null;

    /// <summary>
    /// Hint inputs: missed clicks and idle seconds since the last newly found required hotspot.
    /// Both reset on such a find, and hintAvailable stays set until a hint is used or a hotspot is
    /// found.
    /// </summary>
    private int missedClicksSinceLastHotSpot = 0;
    private float timeSinceLastHotSpotSecs = 0.0f;
    private bool hintAvailable;

    #endregion

    #region hotspot anim responses

    /// <summary>
    /// Animation IDs whose end signal has not arrived yet; DoAnimationCo waits until
    /// OnHotSpotAnimationEnded removes its ID.
    /// </summary>
    private HashSet<string> awaitedAnimEvents = new HashSet<string>();
    /// <summary>
    /// Holds one 128x128 snapshot per hotspot. A present key means no second snapshot is taken, and
    /// every value is destroyed when the mode ends.
    /// </summary>
    private Dictionary<InspectableHotSpot, Texture2D> hotSpotSnapTexturesByHotSpot;
    /// <summary>
    /// A 1x1 black texture, resized to form the square backdrop of each snapshot.
    /// </summary>
    private Texture2D snapBg;

    #endregion


    #region UI stuff

    private bool allImportantHotSpotsFound = false;
    /// <summary>
    /// Set while a pop-up is shown. It stops idle time from accumulating and makes the next mouse
    /// press dismiss the pop-up.
    /// </summary>
    private InspectablesPopUpData? currentPopUpData = null;

    #endregion

    private InspectablesOverlayPanelController uiController;

    protected override void Awake()
    {
      base.Awake();

      this.pp = Camera.main.GetComponent<PostProcessor>();
      this.graphicsConfig = Utils.FindMonobehaviourUniqueOrNone<GraphicsConfig>();
      this.camController = Utils.FindMonobehaviourUniqueOrNone<CamController>();
      // Built once here and destroyed in EndGameMode.
      this.snapBg = new Texture2D(1, 1, TextureFormat.RGB24, false);
      this.snapBg.SetPixel(0, 0, Color.black);
      this.snapBg.Apply();
    }

    public override void Setup(InspectablesGameModeData gameModeData)
    {
      this.CurrentGameModeData = gameModeData;
      // Empty or null instruction text falls back to a default, written into the passed data
      // object itself.
      if (string.IsNullOrEmpty(gameModeData.InstructionText))
      {
        gameModeData.InstructionText = "Find Items";
      }

      // Only enabled hotspots below this object take part; disabled ones are never counted as
      // required.
      InspectableHotSpot[] hotSpots = Utils.FilterToArray<InspectableHotSpot>(this.GetComponentsInChildren<InspectableHotSpot>(), x => x.enabled);
      this.CurrentGameModeData.InitHotSpots(hotSpots);

      this.hotSpotSnapTexturesByHotSpot = new Dictionary<InspectableHotSpot, Texture2D>(hotSpots.Length);
    }

    #region initialization

    /// <summary>
    /// Every subscription here has a matching removal in RemoveAllListeners, so no handler stays
    /// attached to this object after it is destroyed.
    /// </summary>
    protected override void SetAllListeners()
    {
      base.SetAllListeners();

      //Signals
      Signals.Get<InspectablesRegisterOverlayPanel>().AddListener(OnRegisterOverlayPanel);
      Signals.Get<InspectablesHotSpotAnimationEnded>().AddListener(OnHotSpotAnimationEnded);
      Signals.Get<InspectablesTimerEnded>().AddListener(OnTimerEnded);

      //MouseEvents
      InputManager.Instance.OnMouseDown += this.OnMouseDown;
      InputManager.Instance.OnMouseUp += this.OnMouseUp;
      InputManager.Instance.OnClick += this.OnClick;
      InputManager.Instance.OnDrag += this.OnDragHandler;
      InputManager.Instance.OnScrew += this.OnScrewHandler;
    }

    protected override void RemoveAllListeners()
    {
      base.RemoveAllListeners();

      //Signals
      Signals.Get<InspectablesRegisterOverlayPanel>().RemoveListener(OnRegisterOverlayPanel);
      Signals.Get<InspectablesHotSpotAnimationEnded>().RemoveListener(OnHotSpotAnimationEnded);
      Signals.Get<InspectablesTimerEnded>().RemoveListener(OnTimerEnded);

      //MouseEvents
      InputManager.Instance.OnMouseDown -= this.OnMouseDown;
      InputManager.Instance.OnMouseUp -= this.OnMouseUp;
      InputManager.Instance.OnClick -= this.OnClick;
      InputManager.Instance.OnDrag -= this.OnDragHandler;
      InputManager.Instance.OnScrew -= this.OnScrewHandler;
    }

    /// <summary>
    /// Links the overlay panel in both directions. With no required hotspots there is nothing to
    /// track, so the panel is hidden.
    /// </summary>
    private void OnRegisterOverlayPanel(InspectablesOverlayPanelController inspectablesOverlayPanelController)
    {
      this.uiController = inspectablesOverlayPanelController;
      this.uiController.InspectablesGameMode = this;

      if(this.CurrentGameModeData.ImportantHotSpots.Count == 0)
      {
        uiController.gameObject.SetActive(false);
      }
    }

    public override void StartGameMode()
    {
      base.StartGameMode();

      HOGAudioManager.Instance.PlayEvent("snapshot:/inspectable");
      // Disables the scene camera controller while the mode runs; EndGameMode re-enables it with
      // the matching increment.
      camController.DecrementEnabledFlag();

      //make sure all other filters get turned off before we start
      Signals.Get<FiltersEnterNoFilterModeSignal>().Dispatch();

      //For Snapshot Offset
      this.origOrientation = transform.rotation;
      this.origPosition = transform.position;


      // Renderers stay hidden until the async cubemap arrives, so the object is never shown
      // without its reflection map.
      Renderer[] renderers = GetComponentsInChildren<Renderer>();
      //make invisible until reflection map is in place
      foreach (var renderer in renderers)
      {
        renderer.enabled = false;
      }
      this.pp.RequestCubemapAsync(delegate(Cubemap cubemap)
      {
        //setup reflection map
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
          // Accessing renderer.material gives each renderer its own material instance, so the
          // reflection map is set per renderer.
          renderer.material.SetTexture("_ReflectionMap", cubemap);
          renderer.enabled = true;
        }
        this.graphicsConfig.WorldDarkening = true;
      });

      this.uiController.OnSetProgressText(this.CurrentGameModeData.InstructionText, this.CurrentGameModeData.FoundVsRemaining);

      // Hint state starts fresh each time the mode starts.
      missedClicksSinceLastHotSpot = 0;
      timeSinceLastHotSpotSecs = 0.0f;
      hintAvailable = false;

      //simple start animation
      this.transform.localScale = Vector3.zero;
      // DOTween grows the object from zero to full size over 0.7 seconds.
      this.transform.DOScale(Vector3.one, 0.7f);
    }

    #endregion



    #region event handler

    /// <summary>
    /// Accumulates idle time only while the player can act: not blocked, no hint pending and no
    /// pop-up open. The hint fires when either counter strictly exceeds its configured limit; with
    /// a limit of 3, the fourth counted click sets it. OnHintAvailable is called on every frame the
    /// condition holds.
    /// </summary>
    private void Update()
    {
      if (this.allImportantHotSpotsFound)
      {
        return;
      }

      if (!this.IsInteractionBlocked && hintAvailable == false && currentPopUpData.HasValue == false)
      {
        this.timeSinceLastHotSpotSecs += Time.deltaTime;
      }

      //HintLogic
      if (missedClicksSinceLastHotSpot > ConfigManager.Instance.HOGModeConfig.NumMissedClicksBeforeHint ||
          timeSinceLastHotSpotSecs > ConfigManager.Instance.HOGModeConfig.SecondsBeforeHint)
      {
        hintAvailable = true;
        this.uiController.OnHintAvailable();
      }
    }

    protected void OnMouseDown(Vector3 inputPos)
    {
      // Holding Ctrl skips all press handling, so neither the blocked-click flag nor the cookie
      // flag is updated.
      bool cheatKeyDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
      if(cheatKeyDown)
      {
        return;
      }

      // Captured before the dismissal below starts. UnPopUpTextCo lowers the block counter as soon
      // as it starts, and this press must still count as blocked.
      clickStartedWhenInteractionWasBlocked = this.IsInteractionBlocked;
      //Cookie
      this.lastClickWasInCookie = this.pp != null && this.graphicsConfig.Cookie && this.pp.IsPosInCookie(inputPos);

      // Any press while a pop-up is open dismisses it, and only once.
      if(this.currentPopUpData.HasValue && unPopUpTextCo == null)
      {
        unPopUpTextCo = StartCoroutine(UnPopUpTextCo());
      }
    }

    protected void OnMouseUp(Vector3 inputPos)
    {
      this.lastClickWasInCookie = false;
    }

    //This is an important one
    private void OnClick(Vector3 clickPos)
    {
      // A click is valid only if the raycast hits an enabled, pickable hotspot that is not behind
      // the solid part of the cookie, and that lies in the see-through area when the hotspot is
      // filter-bound. Anything else is reported to the UI as a miss.
      if (this.IsInteractionBlocked || clickStartedWhenInteractionWasBlocked)
      {
        return;
      }

      // Every unblocked click is counted here, hits included; a hit on an unfound required hotspot
      // resets the count in HotSpotResponseCo.
      if(!IsInteractionBlocked && !this.hintAvailable) //Do not increment numMissedClicks when a hint is already available, because it counts towards the hint
      {
        missedClicksSinceLastHotSpot++;
      }

      Ray ray = Camera.main.ScreenPointToRay(clickPos);
      RaycastHit hit;
      bool validHotSpotHit = false;
      // The raycast reaches at most 1000 units; a hit collider without an InspectableHotSpot gives
      // null.
      InspectableHotSpot clickedHotSpot = Physics.Raycast(ray, out hit, 1000.0f) ? hit.collider.gameObject.GetComponent<InspectableHotSpot>() : null;
      if (clickedHotSpot != null && clickedHotSpot.enabled)
      {
        validHotSpotHit = true;
        if (!clickedHotSpot.IsPickable())
        {
          validHotSpotHit = false;
        }

        if (this.graphicsConfig.Cookie && this.pp.IsPosInCookie(clickPos) && !this.pp.IsPosInCookieSeeThroughArea(clickPos))
        {
          validHotSpotHit = false;
        }

        // A hotspot tied to a filter can only be picked through the see-through area, whether or
        // not the cookie is on.
        if (clickedHotSpot.VisibleFilter != FilterType.None && !this.pp.IsPosInCookieSeeThroughArea(clickPos))
        {
          validHotSpotHit = false;
        }
      }

      if (validHotSpotHit)
      {
        OnHotSpotTapped(clickedHotSpot);
      }
      else
      {
        this.uiController.OnMissedClick(clickPos);
      }
    }

    private void OnDragHandler(Vector3 dragDeltaNormal)
    {
      if (!GameModeRunning)
      {
        return;
      }

      bool cheatKeyDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
      if (this.IsInteractionBlocked && !cheatKeyDown)
      {
        return;
      }

      //move the cookie
      if (this.lastClickWasInCookie)
      {
        this.pp.CookieOffsetClamped += new Vector2(-dragDeltaNormal.x, -dragDeltaNormal.y);
        if (!playingSound)
        {
          HOGAudioManager.Instance.PlayEvent("event:/ingame/camera/camera_uv_sweep");
          playingSound = true;
        }
      }
      //otherwise rotate
      else
      {
        // Scales by the frame time relative to 0.033 s, about 30 fps; at 60 fps the factor is
        // roughly 0.5.
        float framerateIndependenceFactor = (Time.deltaTime / 0.033f); // whats the factor from 30 fps to this frame rate
        // Horizontal drag spins around the camera's up axis and vertical drag around its right
        // axis, both in world space. Example: delta 0.01, factor 1 and a 1920 px width at 96 dpi
        // give 0.01 * 20 * 60 = 12 degrees.
        transform.Rotate(-Camera.main.transform.up, dragDeltaNormal.x * framerateIndependenceFactor * Camera.main.pixelWidth / Utils.GetDPISafe() * 60.0f, Space.World);
        transform.Rotate(Camera.main.transform.right, dragDeltaNormal.y * framerateIndependenceFactor * Camera.main.pixelHeight / Utils.GetDPISafe() * 60.0f, Space.World);
      }
      // Stops the sweep sound once a drag is no longer moving the cookie.
      if(!lastClickWasInCookie && playingSound)
      {
        HOGAudioManager.Instance.StopEvent("event:/ingame/camera/camera_uv_sweep");
        playingSound = false;
      }
    }

    private void OnScrewHandler(float screwThetaRadsDelta)
    {
      if (this.IsInteractionBlocked)
      {
        return;
      }

      if(Mathf.Abs(screwThetaRadsDelta) > 0)
      { 
         // Rolls the object around the camera's view axis. For example, 0.1 rad in a 0.02 s frame
         // gives 0.1 * 57.3 * 0.02 * 100, about 11.5 degrees.
         transform.Rotate(-Camera.main.transform.forward, screwThetaRadsDelta * Mathf.Rad2Deg * Time.deltaTime * 100.0f, Space.World);
      }
    }

    private void OnHotSpotTapped(InspectableHotSpot hotSpot)
    {
      if (this.IsInteractionBlocked)
      {
        return;
      }

      // A hotspot whose name is still in awaitedAnimEvents is mid-animation and ignores taps.
      if (awaitedAnimEvents.Contains(hotSpot.name))
      {
        return;
      }

      if (hotSpotResponseCo == null)
      {
        hotSpotResponseCo = StartCoroutine(HotSpotResponseCo(hotSpot));
      }
    }

    /// <summary>
    /// Using the hint clears it, then runs the same response as tapping the snapshot of the next
    /// unfound required hotspot.
    /// </summary>
    public void OnHotSpotHintTriggered()
    {
      hintAvailable = false;
      Signals.Get<InspectableHintSignal>().Dispatch();
      this.OnHotSpotSnapTapped(this.CurrentGameModeData.GetNextImportantHotSpot());
    }

    public void OnHotSpotSnapTapped(InspectableHotSpot hotSpot)
    {
      // Handles taps on a snapshot in the UI. An animated hotspot that was already found is
      // ignored. Otherwise the UV cookie is switched on exactly when the hotspot needs the UV
      // filter, and the UI toggle is forced to match.
      if (hotSpot.Animator != null && this.CurrentGameModeData.ImportantHotSpotsFound.Contains(hotSpot))
      {
        return;
      }

      bool isUV = hotSpot.VisibleFilter == FilterType.UV;
      graphicsConfig.Cookie = isUV;
      uiController.OnForceToggleUV(isUV);

      if (hotSpotResponseCo == null)
      {
        hotSpotResponseCo = StartCoroutine(HotSpotResponseCo(hotSpot));
      }
    }

    public IEnumerator HotSpotResponseCo(InspectableHotSpot hotSpot)
    {
      // nothing to do if there is no hotspot or its popUp is already displayed
      if (hotSpot == null || (currentPopUpData.HasValue && hotSpot == currentPopUpData.Value.hotSpot))
      {
        hotSpotResponseCo = null;
        yield break;
      }

      // A hotspot is out of sequence only when ordered finding is on, required hotspots remain,
      // and the tapped one's SequenceNumber differs from the next one's. Example: next is 2,
      // tapped is 3; discovery, progress and counter resets are skipped, no snapshot is taken, and
      // the out-of-order texts are shown.
      bool outOfSequence = this.CurrentGameModeData.FindHotSpotsInorder && this.CurrentGameModeData.GetNextImportantHotSpot() != null
          && this.CurrentGameModeData.GetNextImportantHotSpot().SequenceNumber != hotSpot.SequenceNumber;

      if(!outOfSequence)
      {
        // Only a hotspot not yet found resets the hint counters; tapping a found one again still
        // runs discovery.
        if (!this.CurrentGameModeData.ImportantHotSpotsFound.Contains(hotSpot))
        {
          missedClicksSinceLastHotSpot = 0;
          timeSinceLastHotSpotSecs = 0.0f;
          hintAvailable = false;
        }

        hotSpot.OnDiscovery();
        Signals.Get<InspectablesHotSpotFound>().Dispatch(CurrentGameModeData, hotSpot);

        uiController.OnSetProgressText(CurrentGameModeData.InstructionText, CurrentGameModeData.FoundVsRemaining);
      }

      // Blocks input for the rest of the response; the matching decrement is in the non-ending
      // branch below.
      ++interactionBlockCounter;

      // The ending cinematic runs when this was the last required hotspot and fade to black is
      // configured, unless Ctrl is held.
      if (this.CurrentGameModeData.GetNextImportantHotSpot() == null && this.CurrentGameModeData.FadeToBlackAtTheEnd && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
      {
        yield return StartCoroutine(this.StartEndingCinematicCo(hotSpot));
      }
      else
      {
        bool willSnapshotBeTaken = false;

        if (hotSpot.Animator != null && hotSpot.HasPreFramingAnimation)
        {
          yield return StartCoroutine(DoAnimationCo(hotSpot.Animator, hotSpot.PreFramingAnimationData));
        }

        if (hotSpot.HasFramedOrientation)
        {
          if (Quaternion.Dot(hotSpot.FramingData.localOrientation, hotSpot.FramingData.localOrientation) > 0.0f)
          {
            yield return StartCoroutine(DoFramingCo(hotSpot.FramingData));

            // A snapshot is taken only for required, in-sequence hotspots that have none yet,
            // which also keeps the dictionary Add from meeting a duplicate key.
            if (!hotSpot.IsOptional && !outOfSequence && !hotSpotSnapTexturesByHotSpot.ContainsKey(hotSpot))
            {
              // HD Snapshot
              willSnapshotBeTaken = true;
              takeSnapshotCo = StartCoroutine(TakeSnapshotCo(hotSpot));
              yield return takeSnapshotCo;
            }
          }
        }

        // the PopUp Text is shown unless there is no framing data, or a Snapshot was taken of an animated hotspot;
        // it is always shown if the Ctrl button is pressed
        bool dontShowPopUpText = !hotSpot.HasFramedOrientation 
            || (willSnapshotBeTaken && hotSpot.Animator != null);
 
        if( !dontShowPopUpText || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) 
        {
          string popUpText = hotSpot.Text;
          string popUpTitle = hotSpot.DisplayName;

          if (outOfSequence)
          {
            popUpText = hotSpot.OutOfOrderText;
            popUpTitle = hotSpot.OutOfOrderDisplayName;
          }

          InspectablesPopUpData newPopUpData = new InspectablesPopUpData()
          {
            HeaderLocaId = popUpTitle,
            BodyLocaId = popUpText,
            hotSpot = hotSpot
          };

          // TriggerPopUp raises the block counter again, so input stays blocked after the
          // decrement below until the pop-up is dismissed.
          TriggerPopUp(newPopUpData);
        }
        
        --interactionBlockCounter;

        // Completion is checked after the pop-up so the last find still shows its text; no fade is
        // requested on this path.
        if (this.CurrentGameModeData.GetNextImportantHotSpot() == null)
        {
          this.OnAllImportantHotSpotsFound(false);
        }
      }

      //done with exclusive action
      hotSpotResponseCo = null;
      yield break;
    }

    private void OnTimerEnded()
    {
      // When the timer runs out, the ending cinematic frames the next unfound hotspot, which is
      // null if all have been found.
      InspectableHotSpot hs = this.CurrentGameModeData.GetNextImportantHotSpot();
      StartCoroutine(this.StartEndingCinematicCo(hs));
    }

    /// <summary>
    /// Waits for the whole cinematic before completing; the completion call ends the mode directly
    /// only when FadeToBlackAtTheEnd is set.
    /// </summary>
    private IEnumerator StartEndingCinematicCo(InspectableHotSpot hotSpot)
    {
      this.cinematicEndCo = StartCoroutine(CinematicEndCo(hotSpot));
      yield return this.cinematicEndCo;

      this.OnAllImportantHotSpotsFound(this.CurrentGameModeData.FadeToBlackAtTheEnd);
    }

    /// <summary>
    /// Runs the pre-action, waits one frame, then fires the trigger or flips the bool parameter.
    /// The animation ID is added to awaitedAnimEvents, and input stays blocked until the end signal
    /// removes it; only then does the post-action run. If the signal never arrives, the wait and
    /// the block do not end.
    /// </summary>
    private IEnumerator DoAnimationCo(Animator animator, InspectablesAnimationData animData)
    {
      if (animData.preAction != null)
      {
        animData.preAction.Invoke();
      }
      yield return null;

      if (animData.isTrigger)
      {
        animator.SetTrigger(animData.parameterName);
      }
      else
      {
        animator.SetBool(animData.parameterName, !animator.GetBool(animData.parameterName));
      }

      awaitedAnimEvents.Add(animData.animationID);
      ++this.interactionBlockCounter;
      yield return new WaitUntil(() => !awaitedAnimEvents.Contains(animData.animationID));
      --this.interactionBlockCounter;

      if (animData.postAction != null)
      {
        animData.postAction.Invoke();
      }
    }

    /// <summary>
    /// Eases local rotation, local position and cookie offset together, from their current values
    /// to the framing targets, over 0.4 s with SmoothStep.
    /// </summary>
    private IEnumerator DoFramingCo(InspectableHotSpotFramingData framingData)
    {
      //lerp out of into framed position
      Vector2 startCookieOffset = pp.CookieOffsetClamped;
      Quaternion startOrientation = transform.localRotation;
      Vector3 startPosition = transform.localPosition;

      float durationlSecs = 0.4f;
      yield return StartCoroutine(Utils.Tween(durationlSecs, (r) =>
      {
        float ease = Mathf.SmoothStep(0.0f, 1.0f, r);

        transform.localRotation = Quaternion.Lerp(startOrientation, framingData.localOrientation, ease);
        transform.localPosition = Vector3.Lerp(startPosition, framingData.localPos, ease);

        pp.CookieOffsetClamped = Vector2.Lerp(startCookieOffset, framingData.cookieOffset, ease);
      }));
    }

    private IEnumerator TakeSnapshotCo(InspectableHotSpot hotSpot)
    {
      InspectableHotSpotFramingData framingData = hotSpot.FramingData;
      float cookieScaleOld = this.pp.CookieScale;
      pp.CookieScale = framingData.cookieScale;

      yield return new WaitForEndOfFrame(); // need to wait to the end of the frame until IVs are changed

      // This is the pixel rect of the UI frame, read after the frame has rendered so ReadPixels
      // sees the new cookie scale.
      Rect cookieRectScr = uiController.GetFrameRectScr();

      // Clamps the capture to the screen: a rect starting at x 1700 and 400 wide on a 1920-wide
      // screen is cut to 220 pixels.
      int yMax = Screen.height - (int)cookieRectScr.yMin;
      int xMax = Screen.width - (int)cookieRectScr.xMin; ;
      Texture2D temp = new Texture2D(Mathf.Min((int)cookieRectScr.width, xMax), Mathf.Min((int)cookieRectScr.height, yMax), TextureFormat.RGB24, false);
      temp.ReadPixels(new Rect(cookieRectScr.xMin, cookieRectScr.yMin, temp.width, temp.height), 0, 0);
      // The capture is pasted at the bottom-left of a black square whose side equals its longer
      // side, then scaled to 128x128, so non-square frames keep their aspect.
      int side = Mathf.Max(temp.width, temp.height);
      Texture2D squareTemp = Utils.GetResizedTexture(snapBg, side, side);
      Color32[] subRectPixels = temp.GetPixels32();
      squareTemp.SetPixels32(0, 0, temp.width, temp.height, subRectPixels);
      squareTemp.Apply();
      Texture2D hotSpotSnapTex = Utils.GetResizedTexture(squareTemp, 128, 128);
      hotSpotSnapTexturesByHotSpot.Add(hotSpot, hotSpotSnapTex);
      Sprite sprite = Sprite.Create(hotSpotSnapTex, new Rect(0, 0, hotSpotSnapTex.width, hotSpotSnapTex.height), new Vector2(0.5f, 0.5f));
      
      HOGAudioManager.Instance.PlayEvent("event:/ingame/inspectables/inspectable_clue", true);
      yield return StartCoroutine(uiController.OnHotSpotSnappedCo(sprite, hotSpot));

      // Cookie scale is restored only after the UI snap animation completes, so the framed scale
      // holds during it.
      this.pp.CookieScale = cookieScaleOld;

      GameObject.Destroy(temp);
      GameObject.Destroy(squareTemp);

      takeSnapshotCo = null;
    }

    /// <summary>
    /// Hides the UI and UV toggle, optionally tweens back to the start pose over 1 s, then plays
    /// the final animation or frames the given hotspot. Finally it fades the post-processor
    /// multiplier from 1 to 0 and holds in darkness.
    /// </summary>
    private IEnumerator CinematicEndCo(InspectableHotSpot hotSpot)
    {
      uiController.gameObject.SetActive(false);
      uiController.OnForceToggleUV(false);
      if (cinematicEndData.resetRotation)
      {
        Quaternion startOrientation = transform.rotation;
        Vector3 startPosition = transform.position;
        transform.rotation = startOrientation;
        yield return StartCoroutine(Utils.Tween(1.0f, (r) =>
        {
          transform.rotation = Quaternion.Lerp(startOrientation, this.origOrientation, r);
          transform.position = Vector3.Lerp(startPosition, this.origPosition, r);
        }));
      }

      if (cinematicEndData.animator != null)
      {
        yield return StartCoroutine(DoAnimationCo(cinematicEndData.animator, cinematicEndData.finalAnimationData));
      }
      else if (hotSpot != null)
      {
        yield return StartCoroutine(DoFramingCo(hotSpot.FramingData));
      }

      this.pp.Multiplier = 1;
      yield return StartCoroutine(Utils.Tween(CurrentGameModeData.FadeDurationSecs, (r) =>
      {
        this.pp.Multiplier = Mathf.Lerp(1, 0, r);
      }));
      yield return new WaitForSeconds(CurrentGameModeData.DarknessDurationSecs);

      this.cinematicEndCo = null;
    }

    private void OnAllImportantHotSpotsFound(bool fadeToBlackAtTheEnd)
    {
      // The all-found signal is sent once, and only if no required hotspot remains, because the
      // timer path also arrives here. Without fade, the player continues through the UI button;
      // with fade, the mode end is requested directly.
      if (!this.allImportantHotSpotsFound && this.CurrentGameModeData.GetNextImportantHotSpot() == null)
      {
        Signals.Get<InspectablesAllHotSpotsFound>().Dispatch();
      }
      this.allImportantHotSpotsFound = true;

      if (!fadeToBlackAtTheEnd)
      {
        this.uiController.SetContinueButtonEnabled(true);
      }
      else
      {
        Signals.Get<EndGameModeSignal>().Dispatch(GameModeType.Inspectable);
      }
    }

    private void OnHotSpotAnimationEnded(string hotSpotName)
    {
      // Receives the end signal from animations; removing the ID releases the matching wait in
      // DoAnimationCo.
      awaitedAnimEvents.Remove(hotSpotName);
    }

    protected override void EndGameMode(GameModeEndedVO endVo = null)
    {
      // Undoes StartGameMode: drops the panel link, stops the inspectable audio snapshot, restores
      // world darkening, multiplier and camera controller, and destroys the textures this mode
      // created.
      this.uiController.InspectablesGameMode = null;
      this.uiController = null;

      HOGAudioManager.Instance.StopEvent("snapshot:/inspectable", true);
      this.graphicsConfig.WorldDarkening = false;
      this.pp.Multiplier = 1;
      this.camController.IncrementEnabledFlag();

      //make sure all other filters get turned off
      Signals.Get<FiltersEnterNoFilterModeSignal>().Dispatch();

      //cleanup extra texture
      Destroy(snapBg);
      foreach (Texture2D snapTex in this.hotSpotSnapTexturesByHotSpot.Values)
      {
        Destroy(snapTex);
      }

      Destroy(this.gameObject);

      //this must come after Destroy(this.gameObject); as events dispatched from there require that the GameObject is deactivated
      //(Unity references to gameObject that are destroyed ==> null, but not UnityEngine.Object reference comparison with null)
      base.EndGameMode();
    }

    public IEnumerator AnimateHotSpotCo(InspectableHotSpot hotSpot)
    {
      //skip animation
      if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
      {
        yield break;
      }

      if (hotSpot.Animator != null && hotSpot.HasPostFramingAnimation)
      {
        yield return StartCoroutine(DoAnimationCo(hotSpot.Animator, hotSpot.PostFramingAnimationData));
      }

      ++this.interactionBlockCounter;
      yield return StartCoroutine(this.GoBackToOriginalPosFromFramedPos());
      --this.interactionBlockCounter;
    }

    private void TriggerPopUp(InspectablesPopUpData popUpData)
    {
      // Pairs with UnPopUpTextCo: the increment here is released when the next mouse press
      // dismisses the pop-up.
      this.currentPopUpData = popUpData;

      ++this.interactionBlockCounter;
      StartCoroutine(uiController.OnPopUpTextCo(popUpData));
    }

    private IEnumerator UnPopUpTextCo()
    {

      --this.interactionBlockCounter;
      uiController.OnUnPopUpText();
      this.currentPopUpData = null;
      HOGAudioManager.Instance.PlayEvent("event:/ingame/inspectables/inspectable_move_noclue", true);
      yield return StartCoroutine(GoBackToOriginalPosFromFramedPos());

      unPopUpTextCo = null;
    }

    private IEnumerator GoBackToOriginalPosFromFramedPos()
    {
      // block interaction while moving back
      ++this.interactionBlockCounter;

      var startPos = transform.position;
      var endPos = origPosition;

      float durationlSecs = 0.25f;
      yield return StartCoroutine(Utils.Tween(durationlSecs, (r) =>
      {
        var ease = Mathf.SmoothStep(0.0f, 1.0f, r);
        transform.position = Vector3.Lerp(startPos, endPos, ease);
      }));

      --this.interactionBlockCounter;
    }
    #endregion
  }


  /// <summary>
  /// Startup data for the mode: display and ending settings, the list of required (non-optional)
  /// hotspots and the set already found.
  /// </summary>
  [Serializable]
  public class InspectablesGameModeData : IGameModeStartupData
  {
    private List<InspectableHotSpot> importantHotSpots;

    private HashSet<InspectableHotSpot> importantHotSpotsFound;

    public List<InspectableHotSpot> ImportantHotSpots
    {
      get
      {
        return this.importantHotSpots;
      }
    }
    public HashSet<InspectableHotSpot> ImportantHotSpotsFound
    {
      get
      {
        return this.importantHotSpotsFound;
      }
    }

    public string InstructionText { get; set; }
    public bool FindHotSpotsInorder { get; set; }
    public bool FadeToBlackAtTheEnd { get; set; }
    public float FadeDurationSecs { get; set; }
    public float DarknessDurationSecs { get; set; }
    public bool BlockInteraction { get; set; }

    public void InitHotSpots(InspectableHotSpot[] hotSpots)
    {
      // Required hotspots are the non-optional ones. With ordered finding, the list ends up sorted
      // by ascending SequenceNumber, the order GetNextImportantHotSpot walks. Calling this again
      // discards earlier progress.
      this.importantHotSpots = new List<InspectableHotSpot>(Array.FindAll(hotSpots, x => !x.IsOptional));

      if (FindHotSpotsInorder)
      {
        this.importantHotSpots.Sort((x, y) => string.Compare(x.name, y.name));
        this.importantHotSpots.Sort((x, y) => x.SequenceNumber - y.SequenceNumber);
      }

      importantHotSpotsFound = new HashSet<InspectableHotSpot>();
    }

    public string FoundVsRemaining
    {
      get
      {
        // Shows the found count over the total required; 2 of 5 gives "2/5".
        return string.Format("{0}/{1}", importantHotSpotsFound.Count, importantHotSpots.Count);
      }
    }

    public void MarkHotSpotFound(InspectableHotSpot hotSpot)
    {
      // Optional hotspots are never recorded, so they never change progress or completion.
      if(!hotSpot.IsOptional)
      {
        importantHotSpotsFound.Add(hotSpot);
      }
    }

    public InspectableHotSpot GetNextImportantHotSpot()
    {
      // Returns the first unfound entry in list order, or null once all are found; the game mode
      // treats null as completion.
      foreach(InspectableHotSpot hotSpot in importantHotSpots)
      {
        if(!importantHotSpotsFound.Contains(hotSpot))
        {
          return hotSpot;
        }
      }
      return null;
    }

    public InspectableHotSpot GetImportantHotSpotFromName(string hotSpotName)
    {
      // Searches only the required hotspots, in order; the first name match wins, and the result
      // is null if none matches.
      foreach (InspectableHotSpot hotSpot in importantHotSpots)
      {
        if(hotSpot.name == hotSpotName)
        {
          return hotSpot;
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Signal carrying the overlay panel controller; the game mode listens for it to obtain its UI.
  /// </summary>
  public class InspectablesRegisterOverlayPanel : ASignal<InspectablesOverlayPanelController>
  {
  }

}
