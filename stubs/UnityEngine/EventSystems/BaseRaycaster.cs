// Stand-in for Unity's UnityEngine.EventSystems.BaseRaycaster: finds what lies under a screen point; enabled raycasters are the ones EventSystem asks.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> all = new List<BaseRaycaster>();

        static BaseRaycaster() { EngineLoop.OnReset += all.Clear; }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        /// <summary>Results of a raycaster with a higher priority come first.</summary>
        public virtual int sortOrderPriority { get { return int.MinValue; } }

        protected override void OnEnable() { base.OnEnable(); all.Add(this); }
        protected override void OnDisable() { all.Remove(this); base.OnDisable(); }
    }
}
