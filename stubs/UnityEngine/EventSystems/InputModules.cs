// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule and StandaloneInputModule: each frame turns the mouse into pointer down/up/click/drag events on what lies under it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        private PointerEventData pointer;

        /// <summary>
        /// Reads only the left mouse button; Unity's module also handles touches, other buttons,
        /// scrolling, navigation keys and pointer enter and exit.
        /// </summary>
        public override void Process()
        {
            var es = eventSystem;
            if (pointer == null) pointer = new PointerEventData(es);
            pointer.position = Input.mousePosition;
            var hits = new List<RaycastResult>();
            es.RaycastAll(pointer, hits);
            var over = hits.Count > 0 ? hits[0].gameObject : null;

            if (Input.GetMouseButtonDown(0)) EventSystem.Press(es, pointer, over);
            if (Input.GetMouseButtonUp(0)) EventSystem.Release(pointer, over);
            if (Input.GetMouseButton(0) && pointer.pointerDrag != null) Drag(es);
        }

        private void Drag(EventSystem es)
        {
            if (!pointer.dragging)
            {
                if ((pointer.position - pointer.pressPosition).sqrMagnitude < es.pixelDragThreshold * es.pixelDragThreshold) return;
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
                pointer.dragging = true;
            }
            if (pointer.pointerPress != pointer.pointerDrag)
            {
                // A drag taken over by another object cancels the press and its click.
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                pointer.eligibleForClick = false;
                pointer.pointerPress = null;
            }
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
        }
    }
}
