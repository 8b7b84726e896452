/*
 * Opens a tooltip for its own transform when clicked, built from the inspector fields. From Awake
 * to OnDestroy it listens to TooltipDisplayedSignal and keeps the component whose VO targets this
 * transform. A repeated click therefore first removes the earlier tooltip without animation, then
 * asks for a new one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlevel.HOG.UI
{
    [AddComponentMenu("Zenlevel/TooltipTrigger")]
    public class TooltipTrigger : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private int templateId;
        [SerializeField] private string headerTextLocaID;
        [SerializeField] private string bodyTextLocaId;
        [SerializeField] private bool animate = true;
        /// <summary>
        /// Zero or less disables auto-hide.
        /// </summary>
        [SerializeField] private float autoHideDelay = 0;
        [SerializeField] private TooltipPosition tooltipPosition;
        [SerializeField] private Vector2 offset = new Vector2(0, 0);

        private TooltipComponent tooltipComponent;

        private void Awake()
        {
            Messaging.Signals.Get<TooltipDisplayedSignal>().AddListener(OnTooltipDisplay);
        }

        private void OnDestroy()
        {
            Messaging.Signals.Get<TooltipDisplayedSignal>().RemoveListener(OnTooltipDisplay);
        }

        private void OnTooltipDisplay(TooltipComponent tooltipComponent)
        {
            // Matches by transform reference, so tooltips for other triggers are ignored.
            if (tooltipComponent.TooltipVo.Transform == transform)
            {
                this.tooltipComponent = tooltipComponent;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            TooltipVO TooltipVo = new TooltipVO();
            TooltipVo.HeaderTextLocaId = headerTextLocaID;
            TooltipVo.BodyTextLocaId = bodyTextLocaId;
            TooltipVo.Animate = animate;
            TooltipVo.AutoHideDelay = autoHideDelay;
            TooltipVo.Transform = transform;
            TooltipVo.TemplateId = templateId;
            TooltipVo.TooltipPosition = tooltipPosition;
            TooltipVo.Offset = offset;

            // Unity's null check also fails once the old tooltip has been destroyed, and dismissal
            // is then skipped. Clearing Animate makes the old tooltip vanish immediately.
            if (tooltipComponent != null)
            {
                tooltipComponent.TooltipVo.Animate = false;
                Messaging.Signals.Get<DismissTooltipSignal>().Dispatch(tooltipComponent);
            }

            Messaging.Signals.Get<DisplayTooltipSignal>().Dispatch(TooltipVo);
        }
    }
}
