using System.Collections.Generic;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.IO;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Tutorial;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    /// <summary>
    /// Camera-viewfinder game mode layered on HOGameMode: the player drags a cookie (see-through
    /// window) across the view, and moving it off-centre pans the camera. StartGameMode caches the
    /// camera controller, the PostProcessor on the main camera and the GraphicsConfig, records
    /// which hidden objects carry a CameraFilter, then opens the camera. A tap inside the
    /// see-through area selects a current object if its filter allows picking. In tutorial mode,
    /// Update waits until the UV filter object is in focus, then locks dragging and shows the
    /// tutorial arrow and callout. A timer raises a hint signal, and DoUVHint aims both the camera
    /// and the cookie at a current object.
    /// </summary>
    public class CameraGameMode : HOGameMode
    {
        private bool isCameraOpen;
        private bool wasHandlerClicked;
        private bool playingSound;
        private CamController camController;
        private PostProcessor pp;
        private GraphicsConfig graphicsConfig;
        /// <summary>
        /// Filled in StartGameMode from all hidden objects and cleared in EndGameMode; objects
        /// without a CameraFilter are not keys.
        /// </summary>
        private readonly Dictionary<HiddenObject, CameraFilter> hoFilterLookup = new Dictionary<HiddenObject, CameraFilter>();
        /// <summary>
        /// Set once the tutorial's UV object is in focus; dragging stays disabled from then on, and
        /// only StartGameMode resets it.
        /// </summary>
        private bool frozenForFTUE;
        private bool inFTUE;
        /// <summary>
        /// Seconds since the mode started or an object was last found; it does not advance while
        /// inFTUE is set.
        /// </summary>
        private float timeSinceLastUVObjFOundSecs;

        protected override void SetAllListeners()
        {
            base.SetAllListeners();
            Signals.Get<TutorialDynamicElementSignal>().AddListener(OnFTUE);
            Signals.Get<CameraUVHintSignal>().AddListener(DoUVHint);
            // Input events use C# event syntax, so the base class's isListeningToEvents guard is
            // what keeps a handler from being attached twice.
            ASingleton<InputManager>.Instance.OnDrag += OnDragHandler;
            ASingleton<InputManager>.Instance.OnMouseDown += OnMouseDown;
            ASingleton<InputManager>.Instance.OnMouseUp += OnMouseUp;
        }

        protected override void RemoveAllListeners()
        {
            base.RemoveAllListeners();
            Signals.Get<TutorialDynamicElementSignal>().RemoveListener(OnFTUE);
            Signals.Get<CameraUVHintSignal>().RemoveListener(DoUVHint);
            ASingleton<InputManager>.Instance.OnDrag -= OnDragHandler;
            ASingleton<InputManager>.Instance.OnMouseDown -= OnMouseDown;
            ASingleton<InputManager>.Instance.OnMouseUp -= OnMouseUp;
        }

        private void OnFTUE(DynamicUIElementVO vo)
        {
            inFTUE = true;
        }

        protected override void OnClickHandler(Vector3 inputPos)
        {
            if (GameModeRunning && isCameraOpen)
            {
                // Without a cookie in the graphics config, or when tapping outside the see-through
                // area, every click counts as NothingTapped.
                if (graphicsConfig.Cookie && pp.IsPosInCookieSeeThroughArea(inputPos))
                {
                    // An object with a CameraFilter is pickable only if the filter says so; an
                    // object without one is pickable only while the active filter is Lens.
                    HiddenObject hiddenObject = HOGInput.Cast(inputPos, thumbSize, CurrentGameModeData.CurrentObjects, x => hoFilterLookup.ContainsKey(x) ? hoFilterLookup[x].IsPickable() : pp.ActiveFilter == FilterType.Lens);
                    if (null != hiddenObject)
                    {
                        ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/camera/camera_pic_taken");

                        // Tapping the target during the frozen tutorial step removes that step's
                        // arrow and callout.
                        if(frozenForFTUE)
                        {
                            Signals.Get<ClearTutorialArrowsSignal>().Dispatch();
                            Signals.Get<ClearTutorialCalloutsSignal>().Dispatch();
                        }

                        timeSinceLastUVObjFOundSecs = 0;
                        Signals.Get<ObjectTappedSignal>().Dispatch(hiddenObject, true);
                    }
                    else
                    {
                        // Reports Input.mousePosition rather than the inputPos passed in.
                        Signals.Get<NothingTappedSignal>().Dispatch(Input.mousePosition);
                    }
                }
                else
                {
                    Signals.Get<NothingTappedSignal>().Dispatch(Input.mousePosition);
                }
            }
        }

        protected void OnMouseDown(Vector3 inputPos)
        {
            // A drag moves the cookie only if the press began inside it; a missing PostProcessor
            // makes this false.
            wasHandlerClicked = null != pp && graphicsConfig.Cookie && pp.IsPosInCookie(inputPos);
        }

        protected void OnMouseUp(Vector3 inputPos)
        {
            wasHandlerClicked = false;
        }

        private void OnDragHandler(Vector3 dragDeltaNormal)
        {
            if (GameModeRunning && isCameraOpen && wasHandlerClicked)
            {
                // The cookie offset moves opposite to the drag delta, e.g. a delta of (0.1, 0)
                // lowers offset.x by 0.1.
                pp.CookieOffsetClamped += new Vector2(-dragDeltaNormal.x, -dragDeltaNormal.y);
            }
        }

        public override void StartGameMode()
        {
            base.StartGameMode();

            // These references are looked up after base.StartGameMode, so panels and
            // GameModeStartedSignal are handled before they exist; OpenCamera below needs them.
            camController = Utils.FindMonobehaviourUniqueOrNone<CamController>();
            pp = Camera.main.GetComponent<PostProcessor>();
            graphicsConfig = Utils.FindMonobehaviourUniqueOrNone<GraphicsConfig>();

            inFTUE = frozenForFTUE = false;

            // Walks every hidden object in the level, not only the current ones, so later taps on
            // any of them can use the filter lookup.
            foreach (HiddenObject ho in CurrentGameModeData.HiddenObjects)
            {
                CameraFilter filter = ho.GetComponent<CameraFilter>();

                if (null != filter)
                {
                    hoFilterLookup[ho] = filter;
                }
            }

            timeSinceLastUVObjFOundSecs = 0.0f;
            OpenCamera();
        }

        protected override void EndGameMode(GameModeEndedVO endVo = null)
        {
            // CloseCamera already dispatches CameraClosedSignal when the camera was open, so
            // listeners get it twice in that case and once otherwise.
            CloseCamera();
            Signals.Get<CameraClosedSignal>().Dispatch();
            this.hoFilterLookup.Clear();
            Signals.Get<FiltersEnterNoFilterModeSignal>().Dispatch();
            // The base call comes last, so GameModeRunning and CurrentGameModeData are still set
            // while camera teardown runs.
            base.EndGameMode(endVo);
        }

        public override void Update()
        {
            base.Update();

            if (!GameModeRunning)
            {
                return;
            }

            // Checked every frame during the tutorial until the single CameraFilter in the scene
            // falls inside the focus area.
            if(inFTUE && !frozenForFTUE)
            {
                CameraFilter cameraFilter = Utils.FindMonobehaviourUniqueOrNone<CameraFilter>();

                if (IsUVObjectInFocus(cameraFilter))
                {
                    frozenForFTUE = true;
                    // Removing the drag handler locks the cookie in place; the auto-pan block
                    // below also checks frozenForFTUE.
                    ASingleton<InputManager>.Instance.OnDrag -= OnDragHandler;

                    // The arrow is placed at the filter object's viewport position, with no target
                    // transform.
                    ObjectHighlightVO highlightVO = new ObjectHighlightVO
                    {
                        Target = null,
                        Offset = Camera.main.WorldToViewportPoint(cameraFilter.transform.position),
                        Amplitude = 1.0f,
                        Speed = 6.0f,
                        RelativePosition = TooltipPosition.Top
                    };

                    Signals.Get<ClearTutorialCalloutsSignal>().Dispatch();


                    CalloutVO calloutVO = new CalloutVO
                    {
                        Offset = new Vector2(0.828f, 0.469f),
                        Quadrant = ScreenQuadrant.None,
                        RelativePosition = TooltipPosition.None,
                        Target = null,
                        MessageLocaId = "ftue.uv.2",
                        PreferredWidth = 500
                    };

                    Signals.Get<TutorialArrowSignal>().Dispatch(highlightVO);
                    Signals.Get<TutorialCalloutSignal>().Dispatch(calloutVO);
                }
            }

            if (!inFTUE)
                timeSinceLastUVObjFOundSecs += Time.deltaTime;

            // Once the threshold is passed, the hint-available signal is dispatched every frame
            // until a found object resets the timer.
            if (timeSinceLastUVObjFOundSecs > ASingleton<ConfigManager>.Instance.HOGModeConfig.SecondsBeforeHint)
            {
                Signals.Get<CameraUVHintAvailableSignal>().Dispatch();
            }

            // Auto-panning runs only while the pointer is held, dragging, not frozen for the
            // tutorial, and inside the cookie.
            if (ASingleton<InputManager>.Instance.IsMouseDown && ASingleton<InputManager>.Instance.IsDragging && !frozenForFTUE && pp.IsPosInCookie(ASingleton<InputManager>.Instance.InputPosition))
            {
                Vector3 toAdd = Vector3.zero;
                if (pp.CookieOffsetClamped.x > 0.3f)
                {
                    toAdd += new Vector3(0.02f, 0.0f, 0.0f);
                }
                if (pp.CookieOffsetClamped.x < -0.3f)
                {
                    toAdd += new Vector3(-0.02f, 0.0f, 0.0f);
                }
                if (pp.CookieOffsetClamped.y > 0.3f)
                {
                    toAdd += new Vector3(0.0f, 0.02f, 0.0f);
                }
                if (pp.CookieOffsetClamped.y < -0.3f)
                {
                    toAdd += new Vector3(0.0f, -0.02f, 0.0f);
                }
                // Each axis evaluates its response curve on the offset's magnitude and then
                // restores the sign, e.g. offset.x = -0.4 gives CameraResponseX.Evaluate(0.4) *
                // -1.
                toAdd = new Vector3(
                    ASingleton<ConfigManager>.Instance.UIConfig.CameraResponseX.Evaluate(Mathf.Abs(pp.CookieOffsetClamped.x)) * Mathf.Sign(pp.CookieOffsetClamped.x),
                    ASingleton<ConfigManager>.Instance.UIConfig.CameraResponseY.Evaluate(Mathf.Abs(pp.CookieOffsetClamped.y)) * Mathf.Sign(pp.CookieOffsetClamped.y),
                    0.0f);
                // X is scaled by 0.2 / aspect and Y by 0.2, e.g. at aspect 16:9 (about 1.78) X
                // uses about 0.1125, so the same curve output pans less horizontally.
                toAdd = Vector2.Scale(toAdd, new Vector2(0.2f / Camera.main.aspect, 0.2f));
                // The controller is fed the pan and updated right here, in the same frame.
                camController.OnDragHandler(toAdd);
                camController.Update();
                // The UV sweep sound starts once per pan under the UV filter and stops in the else
                // branch when panning ends with UV still active.
                if (!playingSound && pp.ActiveFilter == FilterType.UV)
                {
                    ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/camera/camera_uv_sweep", false);
                    playingSound = true;
                }
            }
            else if (playingSound && pp.ActiveFilter == FilterType.UV)
            {
                ASingleton<HOGAudioManager>.Instance.StopEvent("event:/ingame/camera/camera_uv_sweep", false);
                playingSound = false;
            }
        }

        /// <summary>
        /// The see-through rect is shrunk by 20% of its size on each side, e.g. 500×300 becomes the
        /// centred 300×180, and the object's screen position must fall inside it; a null filter
        /// object is never in focus.
        /// </summary>
        private bool IsUVObjectInFocus(CameraFilter cameraFilterObject)
        {
            if (cameraFilterObject == null)
            {
                return false;
            }
            Rect focusRect = pp.GetCookieSeeThroughRectScreenSpace(Camera.main);
            Vector2 margin = focusRect.size * 0.2f;
            focusRect.max -= margin;
            focusRect.min += margin;
            return focusRect.Contains(Camera.main.WorldToScreenPoint(cameraFilterObject.transform.position));
        }

        /// <summary>
        /// Side effects run only on the change from closed to open: UV filter mode, cookie
        /// recentred, controller flag decremented, zoom exited, then the opened signal.
        /// </summary>
        private void OpenCamera()
        {
            if (!isCameraOpen)
            {
                Signals.Get<FiltersEnterUVFilterModeSignal>().Dispatch();
                pp.CookieOffsetClamped = new Vector2(0.0f, 0.0f);
                camController.DecrementEnabledFlag();
                camController.ForceExitZoomMode();
                Signals.Get<CameraOpenedSingal>().Dispatch();
            }

            isCameraOpen = true;
        }

        /// <summary>
        /// The increment here balances the decrement in OpenCamera; the isCameraOpen guard keeps
        /// the two counts paired.
        /// </summary>
        private void CloseCamera()
        {
            if (isCameraOpen)
            {
                camController.IncrementEnabledFlag();
                Signals.Get<CameraClosedSignal>().Dispatch();
            }

            isCameraOpen = false;
        }

        /// <summary>
        /// Takes the first element of the HashSet's enumeration, whose order is unspecified; an
        /// empty set leaves Current null, and the method then returns.
        /// </summary>
        private void DoUVHint()
        {
            HashSet<HiddenObject>.Enumerator enumerator = CurrentGameModeData.CurrentObjects.GetEnumerator();
            enumerator.MoveNext();
            HiddenObject ho = enumerator.Current;
            if (ho == null)
            {
                return;
            }
            camController.TryLookAt(ho.transform.position);
            Vector3 viewpointPos = Camera.main.WorldToViewportPoint(ho.transform.position);
            // Viewport position is mapped inversely onto the cookie offset, e.g. x = 0.25 gives
            // 0.25, the centre 0.5 gives 0, and the right edge 1 gives -0.5.
            pp.CookieOffsetClamped = new Vector2(Mathf.Lerp(0.5f, -0.5f, viewpointPos.x), Mathf.Lerp(0.5f, -0.5f, viewpointPos.y));
        }

        /// <summary>
        /// Renders the main camera into a temporary screen-sized texture with a replacement shader
        /// keyed on the "Silhouette" tag, then reads back the screen rect covered by the first
        /// current object's renderer bounds.
        /// </summary>
        private void CreateSilhouette()
        {
            HashSet<HiddenObject>.Enumerator enumerator = CurrentGameModeData.CurrentObjects.GetEnumerator();
            enumerator.MoveNext();
            HiddenObject ho = enumerator.Current;
            camController.TryLookAt(ho.transform.position);
            Renderer renderer = ho.GetComponent<Renderer>();
            // The tag override exists only for this render and is cleared right after it.
            renderer.material.SetOverrideTag("Silhouette", "True");
            RenderTexture renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height);
            Camera.main.targetTexture = renderTexture;
            Camera.main.RenderWithShader(Shader.Find("Unlit/Blend-PMA-Flat"), "Silhouette");
            renderer.material.SetOverrideTag("Silhouette", string.Empty);
            Vector3 screenSpaceMin = Camera.main.WorldToScreenPoint(renderer.bounds.min);
            Vector3 screenSpaceMax = Camera.main.WorldToScreenPoint(renderer.bounds.max);
            Rect r = new Rect(screenSpaceMin.x, screenSpaceMin.y, screenSpaceMax.x - screenSpaceMin.x, screenSpaceMax.y - screenSpaceMin.y);
            int skipRowsAmount = Screen.height - (int)r.yMin;
            int skipColumnsAmount = Screen.width - (int)r.xMin;
            RenderTexture.active = renderTexture;
            // The size is clipped to the screen edge, e.g. on a screen 1920 wide with xMin 1800
            // and width 300, the texture is 120 wide.
            Texture2D silhouette = new Texture2D(Mathf.Min((int)r.width, skipColumnsAmount), Mathf.Min((int)r.height, skipRowsAmount), TextureFormat.RGB24, false);
            // ReadPixels reads from RenderTexture.active, so the temporary texture is made active
            // first, then the active and camera targets are reset and the texture is released.
            silhouette.ReadPixels(new Rect(r.xMin, r.yMin, (float)silhouette.width, (float)silhouette.height), 0, 0);
            Camera.main.targetTexture = null;
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
        }
    }
}
