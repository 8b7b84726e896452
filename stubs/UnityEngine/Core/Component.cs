// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject, reaching its siblings.
namespace UnityEngine
{
    public class Component : Object
    {
        /// <summary>
        /// transform, tag and the GetComponent calls read through gameObject with no destroyed
        /// check, so this stub keeps answering after destruction, where Unity throws
        /// MissingReferenceException.
        /// </summary>
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var mb = this as MonoBehaviour;
            if (mb != null) EngineLoop.Retire(mb);
            gameObject.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                var mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && gameObject.activeInHierarchy) EngineLoop.SetEnabled(mb, value);
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }
    }
}
