/*
 * Shows localized tooltips next to a target and keeps them there. TooltipPanelController answers
 * DisplayTooltipSignal by instantiating a template as a child, assigning the TooltipVO, placing
 * the tooltip and announcing it with TooltipDisplayedSignal. Each TooltipComponent then re-runs
 * SetPostion and PointArrow every frame: it finds the target in screen pixels, adds a side offset,
 * keeps the box on screen, converts back through the UI camera and slides its arrow to face the
 * target. Clicks, the auto-hide delay and a destroyed target all send DismissTooltipSignal.
 * TooltipVo must be set before any other member runs.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class TooltipComponent : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Text headerText;
        [SerializeField] private Text bodyText;
        [SerializeField] private Image arrow;
        [SerializeField] private RectTransform decoration;

        /// <summary>
        /// Set by the panel once a shrink tween starts; later dismissals are then ignored.
        /// </summary>
        private bool animating = false;
        private TooltipVO tooltipVo;
        public TooltipVO TooltipVo
        {
            get { return tooltipVo; }
            // Assigning also writes the localized header and body text, and a null value throws
            // here.
            set
            {
                tooltipVo = value;
                headerText.text = Localization.GetLocaText(tooltipVo.HeaderTextLocaId);
                bodyText.text = Localization.GetLocaText(tooltipVo.BodyTextLocaId);
            }
        }

        public bool Animating
        {
            get { return animating; }
            set { animating = value; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only requests dismissal; the panel decides whether the tooltip animates out.
            Signals.Get<DismissTooltipSignal>().Dispatch(this);
        }

        public void SetPostion()
        {
            var rect = transform as RectTransform;
            var absPosition = Vector3.zero;

            // Three kinds of anchor are handled: a RectTransform through the UI camera, any other
            // Transform, or, with no Transform, the fixed Position; the last two go through the
            // main camera.
            var targetRect = tooltipVo.Transform as RectTransform;

            if (targetRect != null)
            {
                // Uses the rect's center rather than its pivot, turned into world space and then
                // into UI-camera screen pixels.
                absPosition = tooltipVo.Transform.TransformPoint(targetRect.rect.center);
                absPosition = ASingleton<UIManager>.Instance.UICamera.WorldToScreenPoint(absPosition);
            }
            else
            {
                if (tooltipVo.Transform == null)
                {
                    absPosition = tooltipVo.Position;
                }
                else
                {
                    absPosition = tooltipVo.Transform.position;
                }

                // Without a main camera, the world value is used unchanged as screen pixels.
                if (Camera.main != null)
                {
                    absPosition = Camera.main.WorldToScreenPoint(absPosition);
                }
            }

            Vector3 ttPosOffset = Vector3.zero;

            switch (tooltipVo.TooltipPosition)
            {
                // None lands here. The code picks Top when the target's world y is below 0 and
                // Bottom otherwise, and it stores the choice in the VO, so later frames and
                // PointArrow keep that side.
                default: //default ToolTipPos
                    if ((tooltipVo.Transform != null ? tooltipVo.Transform.position.y : tooltipVo.Position.y) < 0)
                    {
                        // Moves the tooltip up by half its own height plus the full target height.
                        // A 200-tall tooltip and an 80-tall target give 180 pixels above the
                        // target center before the offset is added.
                        ttPosOffset += new Vector3(0, rect.rect.height / 2, 0);
                        if (targetRect != null)
                        {
                            ttPosOffset += new Vector3(0, targetRect.rect.height, 0);
                        }
                        ttPosOffset += new Vector3(tooltipVo.Offset.x, tooltipVo.Offset.y, 0);
                        tooltipVo.TooltipPosition = TooltipPosition.Top;
                    }
                    else
                    {
                        ttPosOffset -= new Vector3(0, rect.rect.height / 2, 0);
                        if (targetRect != null)
                        {
                            ttPosOffset -= new Vector3(0, targetRect.rect.height, 0);
                        }
                        tooltipVo.TooltipPosition = TooltipPosition.Bottom;
                    }
                    break;

                // Left and Right shift the tooltip horizontally away from the target center by
                // half the tooltip width plus the full target width.
                case TooltipPosition.Left:
                    ttPosOffset -= new Vector3(rect.rect.width / 2, 0, 0);
                    if (targetRect != null)
                    {
                        ttPosOffset -= new Vector3(targetRect.rect.width, 0, 0);
                    }
                    break;

                case TooltipPosition.Right:
                    ttPosOffset += new Vector3(rect.rect.width / 2, 0, 0);
                    if (targetRect != null)
                    {
                        ttPosOffset += new Vector3(targetRect.rect.width, 0, 0);
                    }
                    break;

                case TooltipPosition.Top:
                    ttPosOffset += new Vector3(0, rect.rect.height / 2, 0);
                    if (targetRect != null)
                    {
                        ttPosOffset += new Vector3(0, targetRect.rect.height, 0);
                    }
                    break;

                case TooltipPosition.Bottom:
                    ttPosOffset -= new Vector3(0, rect.rect.height / 2, 0);
                    if (targetRect != null)
                    {
                        ttPosOffset -= new Vector3(0, targetRect.rect.height, 0);
                    }
                    break;
            }

            // The decoration stretches along the edge that faces the target: the top edge when the
            // tooltip sits below, and the bottom edge when it sits above.
            if (decoration != null)
            {
                if (TooltipVo.TooltipPosition == TooltipPosition.Bottom)
                {
                    decoration.anchorMin = new Vector2(0.0f, 1.0f);
                    decoration.anchorMax = new Vector2(1.0f, 1.0f);
                }
                else if (TooltipVo.TooltipPosition == TooltipPosition.Top)
                {
                    decoration.anchorMin = new Vector2(0.0f, 0.0f);
                    decoration.anchorMax = new Vector2(1.0f, 0.0f);
                }
            }

            ttPosOffset += new Vector3(tooltipVo.Offset.x, tooltipVo.Offset.y, 0);

            absPosition += ttPosOffset;

            // These are the tooltip bounds in screen pixels, from its local rect extents around
            // the computed center.
            float ttXmin = absPosition.x + rect.rect.xMin;
            float ttXmax = absPosition.x + rect.rect.xMax;
            float ttYmin = absPosition.y + rect.rect.yMin;
            float ttYmax = absPosition.y + rect.rect.yMax;

            // On overflow, the center is set 4/3 of that extent inside the edge. xMin -150 puts x
            // at 200, leaving the left edge 50 pixels in; with Screen.width 1080 and xMax 150, the
            // right clamp gives 880. All four checks use bounds computed before any clamp, so a
            // box that overflows both sides ends at the right or top clamp.
            if (ttXmin < 0)
            {
                absPosition = new Vector3(Mathf.Abs(rect.rect.xMin * 4.0f / 3.0f), absPosition.y, absPosition.z);
            }
            if (ttXmax > Screen.width)
            {
                absPosition = new Vector3(Screen.width - Mathf.Abs(rect.rect.xMax * 4.0f / 3.0f), absPosition.y, absPosition.z);
            }
            if (ttYmin < 0)
            {
                absPosition = new Vector3(absPosition.x, Mathf.Abs(rect.rect.yMin * 4.0f / 3.0f), absPosition.z);
            }
            if (ttYmax > Screen.height)
            {
                absPosition = new Vector3(absPosition.x, Screen.height - Mathf.Abs(rect.rect.yMax * 4.0f / 3.0f), absPosition.z);
            }

            // In either case the screen pixels go back to world space through the UI camera, and
            // then rect.position drops z to 0.
            if (targetRect != null)
            {
                absPosition = ASingleton<UIManager>.Instance.UICamera.ScreenToWorldPoint(absPosition);
            }
            else
            {
                absPosition = ASingleton<UIManager>.Instance.UICamera.ScreenToWorldPoint(absPosition);
            }

            rect.position = absPosition.WithZ(0.0f);
        }

        public void PointArrow()
        {
            // Without a VO, the arrow is hidden and OffsetArrow is not reached.
            if (TooltipVo == null)
            {
                arrow.gameObject.SetActive(false);
                return;
            }

            var rect = transform as RectTransform;

            switch (tooltipVo.TooltipPosition)
            {
                case TooltipPosition.None:
                    arrow.gameObject.SetActive(false);
                    break;

                // The side names where the tooltip sits relative to the target, so the arrow goes
                // on the opposite edge. Left puts it at xMax turned 90 degrees, Right at xMin
                // turned 270, Top at yMin upright, and Bottom at yMax turned 180.
                case TooltipPosition.Left:
                    arrow.transform.localPosition = new Vector3(rect.rect.xMax, 0, 0);
                    arrow.transform.localEulerAngles = new Vector3(0, 0, 90);
                    arrow.gameObject.SetActive(true);
                    break;

                case TooltipPosition.Right:
                    arrow.transform.localPosition = new Vector3(rect.rect.xMin, 0, 0);
                    arrow.transform.localEulerAngles = new Vector3(0, 0, 270);
                    arrow.gameObject.SetActive(true);
                    break;

                case TooltipPosition.Top:
                    arrow.transform.localPosition = new Vector3(0, rect.rect.yMin, 0);
                    arrow.transform.localEulerAngles = new Vector3(0, 0, 0);
                    arrow.gameObject.SetActive(true);
                    break;

                case TooltipPosition.Bottom:
                    arrow.transform.localPosition = new Vector3(0, rect.rect.yMax, 0);
                    arrow.transform.localEulerAngles = new Vector3(0, 0, 180);
                    arrow.gameObject.SetActive(true);
                    break;
            }

            // Then slides the arrow along that edge toward the target.
            OffsetArrow();
        }

        private void Update()
        {
            // Unity's bool check on transform skips work on a destroyed object.
            if (transform)
            {
                // The tooltip stays while its target is alive, or while no target was ever set and
                // Position serves instead. A target whose object has been destroyed compares false
                // under Unity's equality without being a null reference, and that case ends the
                // tooltip without animation.
                if (tooltipVo.Transform || object.ReferenceEquals(tooltipVo.Transform, null))
                {
                    SetPostion();
                    PointArrow();
                }
                else
                {
                    tooltipVo.Animate = false;
                    Signals.Get<DismissTooltipSignal>().Dispatch(this);
                }
            }
        }

        private void Start()
        {
            // Start runs after OnDisplayTooltip has assigned the VO. A delay of zero or less keeps
            // the tooltip until something else dismisses it.
            if (tooltipVo.AutoHideDelay > 0)
            {
                StartCoroutine(AutoHide(tooltipVo.AutoHideDelay));
            }
        }

        private System.Collections.IEnumerator AutoHide(float delay)
        {
            // The coroutine stops with the object if the object is destroyed first.
            yield return new WaitForSeconds(delay);
            Signals.Get<DismissTooltipSignal>().Dispatch(this);
        }

        private void OffsetArrow()
        {
            // Finds the target in UI-camera world space, the same space SetPostion placed the
            // tooltip in.
            Vector3 absPosition = Vector3.zero;

            if (tooltipVo.Transform is RectTransform)
            {
                // A RectTransform's world center is used as is, with no camera conversion.
                absPosition = tooltipVo.Transform.TransformPoint((tooltipVo.Transform as RectTransform).rect.center);
            }
            else
            {
                if (tooltipVo.Transform != null)
                {
                    absPosition = tooltipVo.Transform.position;
                }
                else
                {
                    absPosition = tooltipVo.Position;
                }

                // World points pass through main-camera viewport coordinates into UI-camera world
                // space. Without a main camera, the value is read as screen pixels.
                if (Camera.main != null)
                {
                    absPosition = Camera.main.WorldToViewportPoint(absPosition);
                    absPosition = ASingleton<UIManager>.Instance.UICamera.ViewportToWorldPoint(absPosition);
                }
                else
                {
                    absPosition = ASingleton<UIManager>.Instance.UICamera.ScreenToWorldPoint(absPosition);
                }
            }

            var arrowPos = arrow.transform.position;
            var rect = transform as RectTransform;

            // Left and Right keep the arrow on its vertical edge and match only y, while Top and
            // Bottom match only x.
            switch (tooltipVo.TooltipPosition)
            {
                case TooltipPosition.Left:
                    arrow.transform.position = new Vector3(arrowPos.x, absPosition.y, arrowPos.z);
                    break;

                case TooltipPosition.Right:
                    arrow.transform.position = new Vector3(arrowPos.x, absPosition.y, arrowPos.z);
                    break;

                case TooltipPosition.Top:
                    arrow.transform.position = new Vector3(absPosition.x, arrowPos.y, arrowPos.z);
                    break;

                case TooltipPosition.Bottom:
                    arrow.transform.position = new Vector3(absPosition.x, arrowPos.y, arrowPos.z);
                    break;
            }

            // Clamping in local space keeps the arrow on the box. With xMin -150 and xMax 150, a
            // target far to the left leaves the arrow at -150, and z is reset to 0.
            arrow.transform.localPosition = new Vector3(Mathf.Clamp(arrow.transform.localPosition.x, rect.rect.xMin, rect.rect.xMax), 
                                                        Mathf.Clamp(arrow.transform.localPosition.y, rect.rect.yMin, rect.rect.yMax), 0);

        }
    }

    public class TooltipPanelController : APanelScreenController
    {
        /// <summary>
        /// Prefabs indexed by TooltipVO.TemplateId.
        /// </summary>
        [SerializeField] private TooltipComponent[] templates;

        /// <summary>
        /// These subscriptions must mirror RemoveListeners one for one.
        /// </summary>
        public override void AddListeners()
        {
            Signals.Get<DisplayTooltipSignal>().AddListener(OnDisplayTooltip);
            Signals.Get<DismissTooltipSignal>().AddListener(OnDismissTooltip);
            Signals.Get<DismissAllTooltipsSignal>().AddListener(OnDismissAllTooltips);
            Signals.Get<DialogClosedSignal>().AddListener(OnDialogClosed);
            base.AddListeners();
        }

        public override void RemoveListeners()
        {
            Signals.Get<DisplayTooltipSignal>().RemoveListener(OnDisplayTooltip);
            Signals.Get<DismissTooltipSignal>().RemoveListener(OnDismissTooltip);
            Signals.Get<DismissAllTooltipsSignal>().RemoveListener(OnDismissAllTooltips);
            Signals.Get<DialogClosedSignal>().RemoveListener(OnDialogClosed);
            base.RemoveListeners();
        }

        private void OnDismissAllTooltips(bool animate)
        {
            if (animate)
            {
                // Destroy is deferred, and the shrink tween destroys later, so children stay put
                // while the loop runs by index. A child without a TooltipComponent gives null,
                // which OnDismissTooltip skips.
                for (int i = 0; i < transform.childCount; i++)
                {
                    OnDismissTooltip(transform.GetChild(i).GetComponent<TooltipComponent>());
                }
            }
            else
            {
                transform.ClearListContent();
            }
        }

        private void OnDismissTooltip(TooltipComponent tooltipComponent)
        {
            if (tooltipComponent != null)
            {
                // Animating makes dismissal one-shot. A second dismiss during the shrink, from
                // Update or AutoHide, does nothing, and the tween's completion destroys the
                // object.
                if (tooltipComponent.TooltipVo.Animate && !tooltipComponent.Animating)
                {
                    tooltipComponent.Animating = true;
                    // Shrinks to zero over HideDuration with InBack, then destroys.
                    tooltipComponent.transform.DOScale(Vector3.zero, tooltipComponent.TooltipVo.HideDuration).SetEase(Ease.InBack).OnComplete(() =>
                    {
                        Destroy(tooltipComponent.gameObject);
                    });
                }
                else 
                if (!tooltipComponent.Animating)
                {
                    Destroy(tooltipComponent.gameObject);
                }
            }
        }

        private void OnDialogClosed(IDialogScreenController arg1)
        {
            // Any dialog closing removes every tooltip at once, without animation.
            OnDismissAllTooltips(false);
        }

        private void OnDisplayTooltip(TooltipVO tooltipVo)
        {
            // TemplateId is clamped into range, so 5 with two templates uses index 1 and a
            // negative id uses 0. The templates array must not be empty, because the clamp then
            // yields -1.
            var tooltip = Instantiate(templates[Mathf.Clamp(tooltipVo.TemplateId, 0, templates.Length - 1)]);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            tooltip.transform.SetParent(transform, false);
            tooltip.gameObject.SetActive(true);
            // The VO must be in place, with its texts filled, before SetPostion and PointArrow
            // read it.
            tooltip.TooltipVo = tooltipVo;
            tooltip.SetPostion();
            tooltip.PointArrow();

            if (tooltipVo.Animate)
            {
                // Animated tooltips grow from zero to full size over 0.5 s with a bounce.
                tooltip.transform.localScale = Vector3.zero;
                tooltip.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBounce);
            }

            // Lets each TooltipTrigger pick out the component it requested.
            Signals.Get<TooltipDisplayedSignal>().Dispatch(tooltip);
        }
    }
}
