// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData, PointerEventData, RaycastResult and MoveDirection: what a pointer event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        /// <summary>Set once the press has been handled: null while pointer-down handlers run, the pressed object on release.</summary>
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        /// <summary>Draw order within the root canvas: higher is in front.</summary>
        public int depth;
        public int sortingOrder;
    }
}
