/*
 * Builds and runs the in-game hint UI of a hidden-object scene, driven entirely by the signals
 * subscribed in AddListeners. On game mode start a coroutine clears all earlier buttons, arrows
 * and compass, then creates one button for each unlocked hint whose game-mode flags cover the
 * session's mode. When a hint is displayed, OnDisplayHintCo branches on its type: it outlines one
 * or many objects with a bubble and a screen-edge arrow, taps objects automatically, or shows a
 * compass for a while. Two dictionaries of PreHintRenderState keep each highlighted object's
 * original shader and render queue, so RemoveHintBubble can restore them. Update moves arrows
 * every frame and makes a random button gleam after a configured idle time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.TutorialSystem;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class HintPanelController : APanelScreenController
    {
        /// <summary>
        /// Receives the Locate and FindMany buttons; the right group gets every other type.
        /// OnDisableHints and OnEnableHints switch both groups together.
        /// </summary>
        [SerializeField]
        private LayoutGroup layoutGroupLeft;

        [SerializeField]
        private LayoutGroup layoutGroupRight;

        /// <summary>
        /// Instantiated once per qualifying hint in InitializeCo; each copy is keyed by its
        /// HintType in hintButtonsByHintType.
        /// </summary>
        [SerializeField]
        private HintButton hintPrefab;

        [SerializeField]
        private HintCompassComponent hintCompassPrefab;

        /// <summary>
        /// Instantiated and parented to each highlighted object; its Renderer is the one whose
        /// material gets "_PulseFreq" in Update.
        /// </summary>
        [SerializeField]
        private GameObject hintBubble;

        /// <summary>
        /// Replaces the shader of every child renderer of a highlighted object; the originals are
        /// kept in PreHintRenderState.
        /// </summary>
        [SerializeField]
        private Shader outlineShader;

        /// <summary>
        /// One arrow per highlighted object, parented under this panel so its anchors are
        /// panel-relative viewport positions set by UpdateHintArrow.
        /// </summary>
        [SerializeField]
        private GameObject hintArrowPrefab;

        /// <summary>
        /// True while a FindMany hint is running; while set, objects that replace found ones in
        /// OnObjectSetUpdated get a bubble as well.
        /// </summary>
        private bool isHighlightMultipleHintsActive;

        /// <summary>
        /// Written by DoBubbleAnimationCo (from 1 up to 64), read by UpdateHintBubble for FindMany
        /// bubbles, reset to 0 when the animation ends.
        /// </summary>
        private float bubblePulseFrequency;

        /// <summary>
        /// Highlights from FindMany. OnDisplayHintCo keeps this dictionary and the Find one
        /// disjoint by skipping objects already in the other.
        /// </summary>
        private Dictionary<HiddenObject, PreHintRenderState> preHintRenderStatesByHiddenObjectFindMany = new Dictionary<HiddenObject, PreHintRenderState>();

        private Dictionary<HiddenObject, PreHintRenderState> preHintRenderStatesByHiddenObjectFindOne = new Dictionary<HiddenObject, PreHintRenderState>();

        /// <summary>
        /// Holds at most one button per HintType; Add in InitializeCo throws if two qualifying
        /// hints share a type.
        /// </summary>
        private Dictionary<HintType, HintButton> hintButtonsByHintType = new Dictionary<HintType, HintButton>(4);

        private HintCompassComponent hintCompass;

        private GraphicsConfig graphicsConfig;

        /// <summary>
        /// Idle timer. It grows only while no button gleams and the photo clue panel is closed, and
        /// StopHighlightingHintButtons resets it to zero.
        /// </summary>
        private float timeSinceLastObjFoundSecs;

        /// <summary>
        /// Set once a random button starts gleaming; it stops both the timer and any repeat pick
        /// until StopHighlightingHintButtons clears it.
        /// </summary>
        private bool isHintHighlighted;

        private bool isPhotoCluePanelOpen;

        protected override void Awake()
        {
            base.Awake();
            // Camera.main must exist and carry a GraphicsConfig when this wakes; its Blur flag is
            // toggled by FindMany hints and on mode end.
            graphicsConfig = Camera.main.GetComponent<GraphicsConfig>();
        }

        public override void AddListeners()
        {
            base.AddListeners();
            Signals.Get<HintTriggeredSignal>().AddListener(OnHintTriggered);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);
            Signals.Get<DisplayHintSignal>().AddListener(OnDisplayHint);
            Signals.Get<EnableHintsSignal>().AddListener(OnEnableHints);
            Signals.Get<DisableHintsSignal>().AddListener(OnDisableHints);
            Signals.Get<ObjectSetUpdatedSignal>().AddListener(OnObjectSetUpdated);
            Signals.Get<ObjectFoundSignal>().AddListener(OnObjectFound);
            Signals.Get<CameraHintShowSignal>().AddListener(OnPhotoCluePanelOpened);
            Signals.Get<CameraPhotoCluePanelClosedSignal>().AddListener(OnPhotoCluePanelClosed);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();
            Signals.Get<HintTriggeredSignal>().RemoveListener(OnHintTriggered);
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);
            Signals.Get<DisplayHintSignal>().RemoveListener(OnDisplayHint);
            Signals.Get<EnableHintsSignal>().RemoveListener(OnEnableHints);
            Signals.Get<DisableHintsSignal>().RemoveListener(OnDisableHints);
            Signals.Get<ObjectSetUpdatedSignal>().RemoveListener(OnObjectSetUpdated);
            Signals.Get<ObjectFoundSignal>().RemoveListener(OnObjectFound);
            Signals.Get<CameraHintShowSignal>().RemoveListener(OnPhotoCluePanelOpened);
            Signals.Get<CameraPhotoCluePanelClosedSignal>().RemoveListener(OnPhotoCluePanelClosed);
        }

        private void OnDisableHints()
        {
            layoutGroupLeft.gameObject.SetActive(false);
            layoutGroupRight.gameObject.SetActive(false);
        }

        private void OnEnableHints()
        {
            layoutGroupLeft.gameObject.SetActive(true);
            layoutGroupRight.gameObject.SetActive(true);
        }

        private void OnGameModeStarted(GameModeType type, IGameModeStartupData data)
        {
            // Started on the HintManager singleton rather than on this component, so the rebuild
            // does not depend on this panel's GameObject being active.
            ASingleton<HintManager>.Instance.StartCoroutine(InitializeCo(type, data));
        }

        private IEnumerator InitializeCo(GameModeType type, IGameModeStartupData data)
        {
            // Teardown runs before the rebuild so a new mode starts with no arrows, no buttons, no
            // compass, all flags false and an idle timer of zero.
            foreach (PreHintRenderState findOneState in preHintRenderStatesByHiddenObjectFindOne.Values)
            {
                Destroy(findOneState.hintArrow);
            }
            foreach (PreHintRenderState findManyState in preHintRenderStatesByHiddenObjectFindMany.Values)
            {
                Destroy(findManyState.hintArrow);
            }
            preHintRenderStatesByHiddenObjectFindOne.Clear();
            preHintRenderStatesByHiddenObjectFindMany.Clear();
            isHighlightMultipleHintsActive = false;
            timeSinceLastObjFoundSecs = 0f;
            isHintHighlighted = false;
            isPhotoCluePanelOpen = false;

            foreach (HintButton button in hintButtonsByHintType.Values)
            {
                Destroy(button.gameObject);
            }
            hintButtonsByHintType.Clear();
            if (hintCompass != null)
            {
                Destroy(hintCompass.gameObject);
                hintCompass = null;
            }

            // Object.Destroy takes effect at the end of the frame, so waiting one frame means the
            // old buttons have left the layout groups before new ones are parented.
            yield return null;

            // Photo mode gets no hint buttons, though the teardown above still runs.
            if (type == GameModeType.Photo)
            {
                yield break;
            }

            List<Hint> hints = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Hint>(ItemType.Hint);
            for (int i = 0; i < hints.Count; i++)
            {
                Hint hint = hints[i];
                if (!hint.IsUnlocked())
                {
                    continue;
                }
                // Bitwise test that the hint's mode mask contains every bit of the session mode.
                // Example: hint 0b0110 and session 0b0010 give 0b0010, which is equal, so the hint
                // is kept. Session 0b0001 gives 0, so it is skipped.
                if ((hint.GameModeType & ASingleton<GameSession.GameSessionController>.Instance.GameSessionInfo.SessionVO.GameMode) == ASingleton<GameSession.GameSessionController>.Instance.GameSessionInfo.SessionVO.GameMode)
                {
                    HintButton hintButton = Instantiate(hintPrefab);
                    UIRegistryComponent registryComponent = hintButton.gameObject.AddComponent<UIRegistryComponent>();
                    // The ID is the hint type name plus "Hint", e.g. Locate gives "LocateHint".
                    registryComponent.SetElementID(hint.HintType + "Hint");
                    registryComponent.Register();
                    if (hint.HintType == HintType.Locate || hint.HintType == HintType.FindMany)
                    {
                        hintButton.transform.SetParent(layoutGroupLeft.transform, false);
                    }
                    else
                    {
                        hintButton.transform.SetParent(layoutGroupRight.transform, false);
                    }
                    hintButton.Hint = hint;
                    hintButtonsByHintType.Add(hint.HintType, hintButton);
                }
            }
        }

        private void Update()
        {
            // Find bubbles pulse at Time.time * 5, a value that keeps growing with play time.
            // FindMany bubbles use the shared animated frequency instead.
            foreach (KeyValuePair<HiddenObject, PreHintRenderState> findOneEntry in preHintRenderStatesByHiddenObjectFindOne)
            {
                UpdateHintArrow(findOneEntry.Key, findOneEntry.Value.hintArrow);
                findOneEntry.Value.hintBubbleRenderer.material.SetFloat("_PulseFreq", Time.time * 5f);
            }
            foreach (KeyValuePair<HiddenObject, PreHintRenderState> findManyEntry in preHintRenderStatesByHiddenObjectFindMany)
            {
                UpdateHintBubble(findManyEntry.Key, findManyEntry.Value.hintBubbleRenderer);
                UpdateHintArrow(findManyEntry.Key, findManyEntry.Value.hintArrow);
            }
            if (!isHintHighlighted && !isPhotoCluePanelOpen)
            {
                timeSinceLastObjFoundSecs += Time.deltaTime;
            }
            // Once idle time reaches SecondsBeforeHintHOMode, exactly one random button gleams,
            // and isHintHighlighted blocks a second pick.
            if (timeSinceLastObjFoundSecs >= ASingleton<ConfigManager>.Instance.HOGModeConfig.SecondsBeforeHintHOMode && !isHintHighlighted)
            {
                isHintHighlighted = true;
                // Random.Range with ints excludes the upper bound. The loop calls MoveNext
                // randomIndex + 1 times, so randomIndex 2 yields the third button. With no
                // buttons, Range(0, 0) gives 0, the single MoveNext fails and Current is null,
                // which the check below skips.
                int randomIndex = UnityEngine.Random.Range(0, hintButtonsByHintType.Values.Count);
                Dictionary<HintType, HintButton>.ValueCollection.Enumerator enumerator = hintButtonsByHintType.Values.GetEnumerator();
                int index = 0;
                while (index <= randomIndex)
                {
                    index++;
                    enumerator.MoveNext();
                }
                HintButton hintButton = enumerator.Current;
                if (null != hintButton)
                {
                    hintButton.SetGleamEnabled(true);
                }
            }
        }

        /// <summary>
        /// Any find counts as activity: it clears every gleam and restarts the idle timer.
        /// </summary>
        private void OnObjectFound(HiddenObject dummy)
        {
            StopHighlightingHintButtons();
        }

        /// <summary>
        /// Hint types without a button here are ignored after the gleam reset.
        /// </summary>
        private void OnHintTriggered(Hint hint)
        {
            StopHighlightingHintButtons();
            if (hintButtonsByHintType.TryGetValue(hint.HintType, out HintButton hintButton))
            {
                hintButton.TriggerHint();
            }
        }

        private void StopHighlightingHintButtons()
        {
            foreach (HintButton hintButton in hintButtonsByHintType.Values)
            {
                hintButton.SetGleamEnabled(false);
            }
            timeSinceLastObjFoundSecs = 0f;
            isHintHighlighted = false;
        }

        /// <summary>
        /// Pauses the idle timer for as long as the photo clue panel stays open.
        /// </summary>
        private void OnPhotoCluePanelOpened(HiddenObject dumb, Sprite dumber)
        {
            isPhotoCluePanelOpen = true;
        }

        private void OnPhotoCluePanelClosed()
        {
            isPhotoCluePanelOpen = false;
        }

        private void OnGameModeEnded(GameModeType type, GameModeEndedVO gmVO)
        {
            graphicsConfig.Blur = false;
            isHighlightMultipleHintsActive = false;
        }

        /// <summary>
        /// Infinite values fail this range test. UpdateHintArrow produces them when the object lies
        /// level with the centre on one axis, which divides by zero.
        /// </summary>
        private static bool IsBetween0And1Inclusive(float t)
        {
            if (t >= 0f)
            {
                return t <= 1f;
            }
            return false;
        }

        private void UpdateHintBubble(HiddenObject hintedObject, Renderer hintBubbleRenderer)
        {
            hintBubbleRenderer.material.SetFloat("_PulseFreq", bubblePulseFrequency);
        }

        /// <summary>
        /// Casts a ray from the viewport centre (0.5, 0.5) toward the object's viewport point and
        /// finds where it first crosses a margin (x at 0.03 or 0.97, y at 0.08 or 0.92). Each t is
        /// that crossing as a fraction of the ray; the smallest t within [0, 1] wins. Example: an
        /// object at (1.5, 0.5) gives tLeft -0.47 (rejected), tRight 0.47, and infinite tBottom and
        /// tTop (rejected), so the arrow sits at (0.97, 0.5) pointing at 0 degrees.
        /// </summary>
        private void UpdateHintArrow(HiddenObject hintedObject, GameObject hintArrow)
        {
            RectTransform rectTransform = hintArrow.transform as RectTransform;
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(hintedObject.transform.position);
            float centerX = 0.5f;
            float centerY = 0.5f;
            float x = viewportPos.x;
            float y = viewportPos.y;
            float tLeft = (0.03f - centerX) / (x - centerX);
            float tRight = (0.97f - centerX) / (x - centerX);
            float tBottom = (0.08f - centerY) / (y - centerY);
            float tTop = (0.92f - centerY) / (y - centerY);
            // 100 is a sentinel above 1 meaning no margin is crossed before the object.
            float tMin = 100f;
            if (IsBetween0And1Inclusive(tLeft))
            {
                tMin = tLeft;
            }
            if (IsBetween0And1Inclusive(tRight) && tRight < tMin)
            {
                tMin = tRight;
            }
            if (IsBetween0And1Inclusive(tBottom) && tBottom < tMin)
            {
                tMin = tBottom;
            }
            if (IsBetween0And1Inclusive(tTop) && tTop < tMin)
            {
                tMin = tTop;
            }
            // No valid t means the object lies inside the margins. For example, (0.6, 0.6) gives
            // tRight 4.7 and tTop 4.2, so the arrow is hidden.
            if (tMin <= 1f)
            {
                if (!hintArrow.activeInHierarchy)
                {
                    hintArrow.SetActive(true);
                }
                // Both centre values are 0.5, so each axis is the centre plus tMin times that
                // axis's offset toward the object.
                Vector3 arrowAnchor = new Vector3(centerX + tMin * (x - centerX), centerX + tMin * (y - centerY));
                rectTransform.anchorMin = arrowAnchor;
                rectTransform.anchorMax = arrowAnchor;
                // Rad2Deg converts radians to degrees, turning the arrow from its anchor toward
                // the object's viewport position.
                rectTransform.rotation = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(y - arrowAnchor.y, x - arrowAnchor.x));
            }
            else
            {
                hintArrow.SetActive(false);
            }
        }

        /// <summary>
        /// Runs when a found object is swapped for a new one. The found object's highlight is
        /// removed from whichever dictionary holds it, restoring its shader. During FindMany the
        /// newcomer is highlighted too, so every shown object stays marked.
        /// </summary>
        private void OnObjectSetUpdated(HiddenObject foundObject, HiddenObject newObject)
        {
            if (preHintRenderStatesByHiddenObjectFindOne.TryGetValue(foundObject, out PreHintRenderState findOneState))
            {
                RemoveHintBubble(foundObject, findOneState);
                preHintRenderStatesByHiddenObjectFindOne.Remove(foundObject);
            }
            if (preHintRenderStatesByHiddenObjectFindMany.TryGetValue(foundObject, out PreHintRenderState findManyState))
            {
                RemoveHintBubble(foundObject, findManyState);
                preHintRenderStatesByHiddenObjectFindMany.Remove(foundObject);
            }
            if (newObject != null && isHighlightMultipleHintsActive)
            {
                preHintRenderStatesByHiddenObjectFindMany.Add(newObject, ApplyHintBubble(newObject));
            }
            // A compass that pointed at the found object is retargeted to a random non-null
            // requested object. If none remain, it keeps its old target.
            if (hintCompass != null && foundObject == hintCompass.HiddenObject)
            {
                List<HiddenObject> list = new List<HiddenObject>(ASingleton<HintManager>.Instance.RequestedObjects.Count);
                foreach (HiddenObject requestedObject in ASingleton<HintManager>.Instance.RequestedObjects)
                {
                    if (requestedObject != null)
                    {
                        list.Add(requestedObject);
                    }
                }
                if (list.Count > 0)
                {
                    CreateCompass(Utils.PickRandom<HiddenObject>(list));
                }
            }
            if (hintButtonsByHintType.ContainsKey(HintType.Find))
            {
                hintButtonsByHintType[HintType.Find].UpdateButtonStatus();
            }
        }

        /// <summary>
        /// Runs on this component, so the sequence stops if this panel's GameObject is deactivated.
        /// </summary>
        private void OnDisplayHint(IList<HiddenObject> hintedObjects, Hint hint)
        {
            StartCoroutine(OnDisplayHintCo(hintedObjects, hint));
        }

        private IEnumerator OnDisplayHintCo(IList<HiddenObject> hintedObjects, Hint hint)
        {
            switch (hint.HintType)
            {
            // Highlights only the first hinted object that has no highlight yet; break leaves the
            // loop after one. The button is disabled once every requested object is highlighted.
            case HintType.Find:
            {
                foreach (HiddenObject hiddenObject in hintedObjects)
                {
                    if (!preHintRenderStatesByHiddenObjectFindOne.ContainsKey(hiddenObject) && !preHintRenderStatesByHiddenObjectFindMany.ContainsKey(hiddenObject))
                    {
                        ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/booster/bonus_hint");
                        preHintRenderStatesByHiddenObjectFindOne.Add(hiddenObject, ApplyHintBubble(hiddenObject));
                        break;
                    }
                }
                hintButtonsByHintType[HintType.Find].FinishHint();
                if (!ExistsUnhintedObjects())
                {
                    hintButtonsByHintType[HintType.Find].ForceDisable();
                }
                break;
            }
            // Highlights every non-null hinted object that has no Find highlight, blurs the scene
            // and ramps the pulse over hint.Duration. It then shrinks and removes all of these
            // bubbles.
            case HintType.FindMany:
                preHintRenderStatesByHiddenObjectFindMany.Clear();
                for (int i = 0; i < hintedObjects.Count; i++)
                {
                    if (!(hintedObjects[i] == null) && !preHintRenderStatesByHiddenObjectFindOne.ContainsKey(hintedObjects[i]))
                    {
                        ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/booster/bonus_hint");
                        preHintRenderStatesByHiddenObjectFindMany.Add(hintedObjects[i], ApplyHintBubble(hintedObjects[i]));
                    }
                }
                graphicsConfig.Blur = true;
                isHighlightMultipleHintsActive = true;
                bubblePulseFrequency = 1f;
                float outAnimDuration = 0.2f;
                float outAnimMargin = 0.1f;
                // The progress bar spans Duration + 0.2 + 0.1, matching the pulse phase plus the
                // 0.3 s wait below. Example: Duration 5 gives 5.3 s.
                StartCoroutine(hintButtonsByHintType[HintType.FindMany].StartProgressBarCo(hint.Duration + outAnimDuration + outAnimMargin));
                yield return StartCoroutine(DoBubbleAnimationCo(hint.Duration));
                bubblePulseFrequency = 0f;
                graphicsConfig.Blur = false;
                Sequence sequence = DOTween.Sequence();
                foreach (KeyValuePair<HiddenObject, PreHintRenderState> entry in preHintRenderStatesByHiddenObjectFindMany)
                {
                    // The shrink lasts outAnimMargin (0.1 s) and so ends well inside the 0.3 s
                    // wait before removal.
                    sequence.Join(entry.Value.hintBubble.transform.DOScale(Vector3.zero, outAnimMargin));
                }
                // Cleared before the wait, so objects replaced during the shrink get no new
                // bubble.
                isHighlightMultipleHintsActive = false;
                yield return new WaitForSeconds(outAnimDuration + outAnimMargin);
                {
                    foreach (KeyValuePair<HiddenObject, PreHintRenderState> entry in preHintRenderStatesByHiddenObjectFindMany)
                    {
                        RemoveHintBubble(entry.Key, entry.Value);
                    }
                    preHintRenderStatesByHiddenObjectFindMany.Clear();
                    hintButtonsByHintType[HintType.FindMany].FinishHint();
                    if (hintButtonsByHintType.ContainsKey(HintType.Find) && ExistsUnhintedObjects())
                    {
                        hintButtonsByHintType[HintType.Find].UpdateButtonStatus();
                    }
                    break;
                }
            // After ActivationDelay, every hinted object is tapped through ObjectTappedSignal,
            // with true passed as the second argument. The button finishes one frame later, and
            // only if the panel is active.
            case HintType.AutoPick:
                yield return new WaitForSeconds(hint.ActivationDelay);
                for (int j = 0; j < hintedObjects.Count; j++)
                {
                    ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/booster/bonus_hint");
                    Signals.Get<ObjectTappedSignal>().Dispatch(hintedObjects[j], true);
                }
                if (base.gameObject.activeInHierarchy)
                {
                    yield return null;
                    hintButtonsByHintType[HintType.AutoPick].FinishHint();
                }
                break;
            // Shows a compass toward one random hinted object for hint.Duration, matched by the
            // progress bar, then destroys it.
            case HintType.Locate:
                yield return new WaitForSeconds(hint.ActivationDelay);
                StartCoroutine(hintButtonsByHintType[HintType.Locate].StartProgressBarCo(hint.Duration));
                ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/bonus_compass");
                CreateCompass(Utils.PickRandom(hintedObjects));
                yield return new WaitForSeconds(hint.Duration);
                ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/bonus_hint_expired");
                Destroy(hintCompass.gameObject);
                hintCompass = null;
                hintButtonsByHintType[HintType.Locate].FinishHint();
                break;
            }
        }

        /// <summary>
        /// The ratio rises by deltaTime / duration each frame, capped at 1. The frequency is
        /// lerp(1, 8, ratio) squared, so 1 at the start, 20.25 at halfway and 64 at the end. A
        /// duration of 0 gives an infinite step, so the loop ends after one frame.
        /// </summary>
        private IEnumerator DoBubbleAnimationCo(float duration)
        {
            float ratio = 0f;
            while (ratio < 1f)
            {
                ratio = Mathf.Min(ratio + Time.deltaTime / duration, 1f);
                bubblePulseFrequency = Mathf.Pow(Mathf.Lerp(1f, 8f, ratio), 2f);
                yield return null;
            }
        }

        /// <summary>
        /// Requires at least one child Renderer. Only the first renderer's shader and render queue
        /// are saved, and RemoveHintBubble later restores those to all renderers. Reading .material
        /// gives each renderer its own material instance.
        /// </summary>
        private PreHintRenderState ApplyHintBubble(HiddenObject hintedObject)
        {
            Renderer[] renderers = hintedObject.GetComponentsInChildren<Renderer>();
            Shader shader = renderers[0].material.shader;
            int renderQ = renderers[0].material.renderQueue;
            PreHintRenderState result = default(PreHintRenderState);
            result.shader = shader;
            result.renderQ = renderQ;
            foreach (Renderer objectRenderer in renderers)
            {
                objectRenderer.material.shader = outlineShader;
                // 4000 is Unity's Overlay queue, drawn after opaque and transparent geometry.
                objectRenderer.material.renderQueue = 4000;
            }
            // Bubble size comes from the mesh bounds' half-diagonal, else the box collider's full
            // size diagonal, else 10. Example: extents (1, 2, 2) give magnitude 3, so the prefab
            // scale is multiplied by 6.
            float magnitude = 0f;
            MeshFilter meshFilter = hintedObject.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                magnitude = meshFilter.mesh.bounds.extents.magnitude;
            }
            else if (hintedObject.GetComponent<BoxCollider>() != null)
            {
                magnitude = hintedObject.GetComponent<BoxCollider>().size.magnitude;
            }
            else
            {
                magnitude = 10f;
            }
            GameObject bubbleObject = Instantiate(hintBubble);
            bubbleObject.transform.SetParent(hintedObject.transform, false);
            if (meshFilter != null)
            {
                bubbleObject.transform.localPosition = meshFilter.mesh.bounds.center;
            }
            Vector3 localScale = bubbleObject.transform.localScale * 2f * magnitude;
            // Starts at zero scale and grows to the computed size over 0.5 s.
            bubbleObject.transform.localScale = Vector3.zero;
            bubbleObject.transform.DOScale(localScale, 0.5f);
            result.hintBubble = bubbleObject;
            result.hintBubbleRenderer = bubbleObject.GetComponent<Renderer>();
            GameObject arrowObject = Instantiate(hintArrowPrefab);
            arrowObject.transform.SetParent(base.transform, false);
            arrowObject.transform.localScale = Vector3.zero;
            arrowObject.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
            result.hintArrow = arrowObject;
            return result;
        }

        /// <summary>
        /// Puts the saved shader and render queue back on every child renderer, then destroys this
        /// highlight's bubble and arrow.
        /// </summary>
        private void RemoveHintBubble(HiddenObject hintedObject, PreHintRenderState pre)
        {
            Renderer[] renderers = hintedObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer objectRenderer in renderers)
            {
                objectRenderer.material.shader = pre.shader;
                objectRenderer.material.renderQueue = pre.renderQ;
            }
            Destroy(pre.hintBubble);
            pre.hintBubbleRenderer = null;
            Destroy(pre.hintArrow);
        }

        /// <summary>
        /// Reuses an existing compass instance, reparents it, replays the pop-in scale and points
        /// it at the new target.
        /// </summary>
        private void CreateCompass(HiddenObject hiddenObject)
        {
            if (hintCompass == null)
            {
                hintCompass = Instantiate(hintCompassPrefab);
            }
            hintCompass.transform.SetParent(base.transform, false);
            hintCompass.transform.localScale = Vector3.zero;
            hintCompass.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
            hintCompass.StartLocating(hiddenObject);
        }

        /// <summary>
        /// True if any requested object is in neither highlight dictionary; false when nothing is
        /// requested.
        /// </summary>
        private bool ExistsUnhintedObjects()
        {
            foreach (HiddenObject requestedObject in ASingleton<HintManager>.Instance.RequestedObjects)
            {
                if (!preHintRenderStatesByHiddenObjectFindMany.ContainsKey(requestedObject) && !preHintRenderStatesByHiddenObjectFindOne.ContainsKey(requestedObject))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A value type, so the dictionaries hold copies, and changes to a copy do not reach the
        /// stored entry.
        /// </summary>
        private struct PreHintRenderState
        {
            public int renderQ;

            public Shader shader;

            public GameObject hintBubble;

            public Renderer hintBubbleRenderer;

            public GameObject hintArrow;
        }
    }
}
