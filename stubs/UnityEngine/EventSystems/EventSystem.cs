// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current event system runs its input module each frame, raycasts and keeps the selected object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem() { EngineLoop.OnReset += systems.Clear; }

        [SerializeField] private int m_DragThreshold = 10;

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public int pixelDragThreshold { get { return m_DragThreshold; } }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>The first enabled input module beside this event system.</summary>
        public BaseInputModule currentInputModule { get { return gameObject.components.OfType<BaseInputModule>().FirstOrDefault(m => m.enabled); } }

        protected override void OnEnable() { base.OnEnable(); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

        protected virtual void Update()
        {
            var module = currentInputModule;
            if (current == this && module != null) module.Process();
        }

        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events to the old and new
        /// selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        /// <summary>What every enabled raycaster finds under eventData.position, front-most first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in BaseRaycaster.all.ToArray())
            {
                if (r.IsActive()) r.Raycast(eventData, raycastResults);
            }
            // Unity's ordering also weighs camera depth, sorting layer and distance; this stub
            // uses just these three keys.
            var sorted = raycastResults.OrderByDescending(r => r.module.sortOrderPriority).ThenByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }

        internal static void Press(EventSystem es, PointerEventData data, GameObject over)
        {
            data.eligibleForClick = true;
            data.dragging = false;
            data.pressPosition = data.position;
            // Unity clears the selection on a press only when the pressed object's select handler
            // differs from it; this stub always clears it.
            if (es != null) es.SetSelectedGameObject(null);
            var pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        internal static void Release(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.eligibleForClick && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
        }

        /// <summary>The stand-in's own (not Unity's): presses and releases the pointer on go at once, as a tap on it would, without raycasting.</summary>
        public static void SendClick(GameObject go)
        {
            var data = new PointerEventData(current) { position = Canvas.ScreenRect(go.transform as RectTransform).center };
            Press(current, data, go);
            Release(data, go);
        }
    }
}
