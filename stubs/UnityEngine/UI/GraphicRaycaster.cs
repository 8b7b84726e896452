// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: hits the raycast-target Graphics of its canvas whose screen rect holds the point, unless a CanvasGroup blocks raycasts.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : EventSystems.BaseRaycaster
    {
        private Canvas Canvas { get { return GetComponent<Canvas>(); } }

        /// <summary>Overlay canvases are drawn over everything else, in sortingOrder.</summary>
        public override int sortOrderPriority
        {
            get
            {
                var c = Canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : int.MinValue;
            }
        }

        public override void Raycast(EventSystems.PointerEventData eventData, List<EventSystems.RaycastResult> resultAppendList)
        {
            var canvas = Canvas;
            if (canvas == null || !canvas.isActiveAndEnabled) return;
            var root = canvas.rootCanvas;
            var graphics = root.GetComponentsInChildren<Graphic>();
            for (int depth = 0; depth < graphics.Length; depth++)
            {
                var g = graphics[depth];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != canvas) continue;
                if (!Canvas.ScreenRect(g.rectTransform).Contains(eventData.position)) continue;
                if (!CanvasGroup.Allow(g.transform, cg => cg.blocksRaycasts)) continue;
                // depth here is the graphic's index in hierarchy order and hits are appended
                // unsorted; Unity takes depth from the drawn graphic order and sorts hits topmost
                // first.
                resultAppendList.Add(new EventSystems.RaycastResult { gameObject = g.gameObject, module = this, depth = depth, sortingOrder = root.sortingOrder });
            }
        }
    }
}
