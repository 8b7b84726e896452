/*
 * Drives the tutorial overlay from signals. Two highlight slots are pushed to the UI
 * post-processor's spotlights every LateUpdate. A restriction signal blocks input through
 * SelectiveInputModule except on a tagged target subtree. Callouts and arrows are cloned from
 * templates and tracked in lists, while dynamic elements are cloned under a container and cleared
 * by destroying its children. A flush clears callouts, arrows and dynamic elements and empties the
 * highlight targets. AddListeners and RemoveListeners must stay in step so every subscription is
 * removed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenlevel.HOG.UI.Tutorial
{
    using Zenlevel.HOG.IO;
    using Zenlevel.HOG.Logging;
    using Zenlevel.HOG.Messaging;
    using Zenlevel.HOG.TutorialSystem;
    using Zenlevel.Logging;
    using UnityEngine.EventSystems;

    public class TutorialOverlayPanelController : APanelScreenController
    {
        [SerializeField]
        private TutorialBlockerComponent blocker;

        [SerializeField]
        private RectTransform calloutContainer;

        [SerializeField]
        private CalloutComponent templateCallout;

        [SerializeField]
        private RectTransform arrowContainer;

        [SerializeField]
        private UIArrowComponent arrowTemplate;

        [SerializeField]
        private RectTransform dynamicsContainer;

        /// <summary>
        /// Taken once in Awake from UIManager.
        /// </summary>
        private PostProcessor highlightPostprocessor;
        private RectTransform lastRestrictToObject;
        /// <summary>
        /// Two fixed slots indexed by ObjectHighlightVO.Id; the list grows only in Awake.
        /// </summary>
        private List<ObjectHighlightVO> highlightSurrogates = new List<ObjectHighlightVO>();

        // Callouts and Arrows active in game
        private List<CalloutComponent> activeCallouts = new List<CalloutComponent>();
        private List<UIArrowComponent> activeArrows = new List<UIArrowComponent>();

        protected override void Awake()
        {
            base.Awake();

            this.highlightPostprocessor = UIManager.Instance.UIPostProcessor;

            // Ids 0 and 1 are the spotlight indexes later passed to the post-processor.
            for (int i = 0; i < 2; i++)
            {
                var surrogate = new ObjectHighlightVO();
                surrogate.Id = i;

                this.highlightSurrogates.Add(surrogate);
            }
        }

        public override void AddListeners()
        {
            base.AddListeners();

            Signals.Get<TutorialHighlightSignal>().AddListener(OnHighlightObject);
            Signals.Get<TutorialBlockerSignal>().AddListener(OnRestrictToObject);

            Signals.Get<TutorialCalloutSignal>().AddListener(OnCallout);
            Signals.Get<ClearTutorialCalloutsSignal>().AddListener(OnCalloutsClear);

            Signals.Get<TutorialArrowSignal>().AddListener(OnTutorialArrow);
            Signals.Get<ClearTutorialArrowsSignal>().AddListener(OnArrowsClear);

            Signals.Get<TutorialDynamicElementSignal>().AddListener(OnDynamicElementAdd);
            Signals.Get<ClearTutorialDynamicElementsSignal>().AddListener(OnClearDynamicElements);

            Signals.Get<FlushTutorialSystemSignal>().AddListener(OnFlushTutorial);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();

            Signals.Get<TutorialHighlightSignal>().RemoveListener(OnHighlightObject);
            Signals.Get<TutorialBlockerSignal>().RemoveListener(OnRestrictToObject);

            Signals.Get<TutorialCalloutSignal>().RemoveListener(OnCallout);
            Signals.Get<ClearTutorialCalloutsSignal>().RemoveListener(OnCalloutsClear);

            Signals.Get<TutorialArrowSignal>().RemoveListener(OnTutorialArrow);
            Signals.Get<ClearTutorialArrowsSignal>().RemoveListener(OnArrowsClear);

            Signals.Get<TutorialDynamicElementSignal>().RemoveListener(OnDynamicElementAdd);
            Signals.Get<ClearTutorialDynamicElementsSignal>().RemoveListener(OnClearDynamicElements);

            Signals.Get<FlushTutorialSystemSignal>().RemoveListener(OnFlushTutorial);
        }

        /// <summary>
        /// Runs after all Update calls, so the spotlights track targets moved in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            // Update through Rect Transforms.
            for (int i = 0; i < this.highlightSurrogates.Count; i++)
            {
                if (this.highlightSurrogates[i].IsOn)
                {
                    if (this.highlightSurrogates[i].Target != null)
                    {
                        this.highlightPostprocessor.SetSpotlightParamsFromRectTransform(
                            this.highlightSurrogates[i].Id, 
                            this.highlightSurrogates[i].Target, 
                            this.highlightSurrogates[i].Offset, 
                            this.highlightSurrogates[i].Fudge, 
                            UIManager.Instance.UICamera);
                    }
                    else
                    {
                        // A destroyed target compares equal to null, so the slot switches off and
                        // the warning is logged only once.
                        this.highlightSurrogates[i].IsOn = false;
                        HogLog.LogWarning(string.Format("Highlight Surrogate is pointing towards null rectTransform! Disabling. (Id was {0}).", this.highlightSurrogates[i].Id), LogChannel.Tutorial);
                    }
                }
            }
        }

        private void OnFlushTutorial(bool reinitialize)
        {
            this.OnClearDynamicElements();
            this.OnArrowsClear();
            this.OnCalloutsClear();

            // Clear the Highlight Surrogates
            for (int i = 0; i < this.highlightSurrogates.Count; i++)
            {
                // IsOn is left as is, so on the next LateUpdate a slot that was on finds no
                // target, turns off and logs the warning.
                this.highlightSurrogates[i].Target = null;
            }
        }

        private void OnHighlightObject(ObjectHighlightVO highlightVO)
        {
            // Replaces the slot with the received object; an Id other than 0 or 1 throws
            // ArgumentOutOfRangeException.
            this.highlightSurrogates[highlightVO.Id] = highlightVO;
            // Only the enabled state is sent here; position and size follow from LateUpdate.
            this.highlightPostprocessor.SetSpotlightEnabled(highlightVO.Id, highlightVO.IsOn);
        }

        private void OnRestrictToObject(ObjectHighlightVO highlightVO)
        {
            if (highlightVO.IsOn)
            {
                // If the current input module is not a SelectiveInputModule, the cast yields null
                // and the next line throws.
                var inputModule = (EventSystem.current.currentInputModule as SelectiveInputModule);
                inputModule.Block = true;

                // Only this last target is remembered, so turning the restriction off untags only
                // this one, even after several restrictions.
                this.lastRestrictToObject = highlightVO.Target;

                // Includes the target itself but skips inactive descendants, which stay untagged.
                var transforms = this.lastRestrictToObject.GetComponentsInChildren<Transform>();

                foreach (var t in transforms)
                {
                    t.tag = "UIBlockerException";
                }
            }
            else
            {
                // An off signal with nothing restricted does nothing.
                if (null != this.lastRestrictToObject)
                {
                    var inputModule = (EventSystem.current.currentInputModule as SelectiveInputModule);
                    inputModule.Block = false;

                    var transforms = this.lastRestrictToObject.GetComponentsInChildren<Transform>();

                    foreach (var t in transforms)
                    {
                        // Only exception tags are reset, and always to Untagged, so a tag a
                        // transform had before the restriction is not restored.
                        if (t.tag == "UIBlockerException")
                        {
                            t.tag = "Untagged";
                        }
                    }

                    this.lastRestrictToObject = null;
                }
            }
        }

        private void OnCallout(CalloutVO calloutVO)
        {
            this.CreateCallout(calloutVO);
        }

        private void OnCalloutsClear()
        {
            this.ClearCallouts();
        }

        private void OnTutorialArrow(ObjectHighlightVO arrowVO)
        {
            var arrow = Instantiate(this.arrowTemplate);
            // worldPositionStays false keeps the template's local layout relative to the
            // container.
            arrow.transform.SetParent(this.arrowContainer, false);

            arrow.Setup(arrowVO);

            // Kept until OnArrowsClear, also run by a flush, destroys it.
            this.activeArrows.Add(arrow);
        }

        private void OnArrowsClear()
        {
            for (int i = 0; i < this.activeArrows.Count; i++)
            {
                // Destroy takes effect at the end of the frame; the list is emptied at once so the
                // next clear does not revisit these.
                Destroy(this.activeArrows[i].gameObject);
            }

            this.activeArrows.Clear();
        }

        private void CreateCallout(CalloutVO calloutVO)
        {
            var callout = Instantiate(this.templateCallout);
            callout.transform.SetParent(this.calloutContainer, false);

            callout.Setup(calloutVO);

            this.activeCallouts.Add(callout);
        }

        private void ClearCallouts()
        {
            for (int i = 0; i < this.activeCallouts.Count; i++)
            {
                Destroy(this.activeCallouts[i].gameObject);
            }

            this.activeCallouts.Clear();
        }

        private void OnDynamicElementAdd(DynamicUIElementVO element)
        {
            if (element.Template == null)
            {
                HogLog.LogError("[OnDynamicElementAdd] Dynamic element was null!", LogChannel.Tutorial);
                return;
            }

            // Clones are not tracked. If the template lacks a DynamicComponent, GetComponent
            // returns null and Setup throws.
            var newElement = Instantiate(element.Template).GetComponent<DynamicComponent>();
            newElement.transform.SetParent(this.dynamicsContainer, false);

            newElement.Setup(element);
        }

        private void OnClearDynamicElements()
        {
            // Since Destroy is deferred, childCount does not change during the loop and every
            // child is reached.
            for (int i = 0; i < this.dynamicsContainer.childCount; i++)
            {
                Destroy(this.dynamicsContainer.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Returns the chosen corner of the parent rect, measured from its centre, plus offset,
        /// scaled by the canvas scale factor. Any other quadrant value gives just offset times
        /// scale.
        /// </summary>
        public static Vector2 GetPositionFromQuadrant(ScreenQuadrant quadrant, Vector2 offset, RectTransform parentTransform)
        {
            Vector2 offsets = Vector2.zero;
            Rect baseRect = parentTransform.rect;
            switch (quadrant)
            {
                case ScreenQuadrant.BottomLeft:
                    offsets.y = -baseRect.height / 2.0f;
                    offsets.x = -baseRect.width / 2.0f;
                    break;
                case ScreenQuadrant.BottomRight:
                    offsets.y = -baseRect.height / 2.0f;
                    offsets.x = baseRect.width / 2.0f;
                    break;
                case ScreenQuadrant.TopLeft:
                    offsets.y = baseRect.height / 2.0f;
                    offsets.x = -baseRect.width / 2.0f;
                    break;
                case ScreenQuadrant.TopRight:
                    offsets.y = baseRect.height / 2.0f;
                    offsets.x = baseRect.width / 2.0f;
                    break;
            }

            // Example: parent 800 by 600, TopRight, offset (-50, -40), scale 1.5. The corner (400,
            // 300) plus offset is (350, 260), which scales to (525, 390).
            return (offsets + offset) * UIManager.Instance.MainCanvas.scaleFactor;
        }
    }
}
