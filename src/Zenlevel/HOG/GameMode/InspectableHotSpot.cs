/*
 * Makes a scene object inspectable, and lets its pickability and shader visibility follow the
 * active filter mode. Awake fills in a default display name, caches a material for each child
 * renderer, and sets alpha multipliers according to the filter type and the optional flag. It then
 * subscribes to four filter signals that update pickable and raise or lower mask alpha on UV
 * spots. OnDiscovery fires the inspector-configured event once, and the remaining members expose
 * inspector data and helpers that such events can call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class InspectableHotSpot : MonoBehaviour
    {
        /// <summary>
        /// Kept at zero or above by OnValidate.
        /// </summary>
        [SerializeField]
        private int sequenceNumber = 0;

        [SerializeField]
        public bool IsOptional = false;

        [SerializeField]
        private string displayName;

        [SerializeField]
        private string outOfOrderDisplayName;

        [SerializeField]
        private string text;

        [SerializeField]
        private string outOfOrderText;

        [SerializeField]
        private FilterType visibleFilter = FilterType.None;

        [SerializeField]
        private Animator animator;

        /// <summary>
        /// Ensures onDiscovery runs at most once for each instance.
        /// </summary>
        private bool hasOnDiscoveryActionFired = false;

        [SerializeField]
        private UnityEvent onDiscovery;

        [SerializeField]
        private bool hasPreFramingAnimation = false;

        [SerializeField]
        private InspectablesAnimationData preFramingAnimationData;

        [SerializeField]
        private bool hasPostFramingAnimation = false;

        [SerializeField]
        private InspectablesAnimationData postFramingAnimationData;

        [SerializeField]
        private bool hasFramedOrientation = false;

        [SerializeField]
        private InspectableHotSpotFramingData framingData;

        /// <summary>
        /// Stays false until the first filter-entry signal arrives.
        /// </summary>
        private bool pickable;

        /// <summary>
        /// Holds the per-renderer materials from Awake that the UV handlers adjust; the 2 is only
        /// the starting capacity.
        /// </summary>
        private List<Material> materials = new List<Material>(2);

        #region properties

        public int SequenceNumber
        {
            get { return this.sequenceNumber; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
        }

        public string OutOfOrderDisplayName
        {
            get { return this.outOfOrderDisplayName; }
        }

        public string Text
        {
            get { return this.text; }
        }

        public string OutOfOrderText
        {
            get { return this.outOfOrderText; }
        }

        public FilterType VisibleFilter
        {
            get { return this.visibleFilter; }
        }

        public Animator Animator
        {
            get { return this.animator; }
        }

        public bool HasPreFramingAnimation
        {
            get { return this.hasPreFramingAnimation; }
        }

        public InspectablesAnimationData PreFramingAnimationData
        {
            get { return this.preFramingAnimationData; }
        }

        public bool HasPostFramingAnimation
        {
            get { return this.hasPostFramingAnimation; }
        }

        public InspectablesAnimationData PostFramingAnimationData
        {
            get { return this.postFramingAnimationData; }
        }

        public bool HasFramedOrientation
        {
            get { return this.hasFramedOrientation; }
            set { this.hasFramedOrientation = value; }
        }

        public InspectableHotSpotFramingData FramingData
        {
            get { return this.framingData; }
            set { this.framingData = value; }
        }

        #endregion

        private void Awake()
        {
            // A null or empty display name falls back to the GameObject's name.
            if (string.IsNullOrEmpty(this.displayName))
            {
                this.displayName = gameObject.name;
            }

            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0, count = renderers.Length; i < count; ++i)
            {
                // Renderer.material gives this renderer its own material instance, so the property
                // changes below affect only this spot.
                Material mat = renderers[i].material;
                materials.Add(mat);
                // Spots with filter type None and optional spots start with mask alpha 0; UV spots
                // start with both mask and base alpha at 0.
                if (mat != null && visibleFilter == FilterType.None)
                {
                    mat.SetFloat("_MaskAlphaMultiplier", 0);
                }
                if (visibleFilter == FilterType.UV)
                {
                    mat.SetFloat("_MaskAlphaMultiplier", 0);
                    mat.SetFloat("_BaseAlphaMultiplier", 0);
                }
                if (mat != null && this.IsOptional == true)
                {
                    mat.SetFloat("_MaskAlphaMultiplier", 0);
                }
            }

            // These subscriptions are removed again in OnDestroy.
            Signals.Get<FiltersEnterNoFilterModeSignal>().AddListener(OnEnterNoFilterMode);
            Signals.Get<FiltersEnterLensFilterModeSignal>().AddListener(OnEnterLensFilterMode);
            Signals.Get<FiltersEnterUVFilterModeSignal>().AddListener(OnEnterUVFilterMode);
            Signals.Get<FiltersExitUVFilterModeSignal>().AddListener(OnExitUVFilterMode);
        }

        private void Start()
        {

        }

        private void OnDestroy()
        {
            Signals.Get<FiltersEnterNoFilterModeSignal>().RemoveListener(OnEnterNoFilterMode);
            Signals.Get<FiltersEnterLensFilterModeSignal>().RemoveListener(OnEnterLensFilterMode);
            Signals.Get<FiltersEnterUVFilterModeSignal>().RemoveListener(OnEnterUVFilterMode);
            Signals.Get<FiltersExitUVFilterModeSignal>().RemoveListener(OnExitUVFilterMode);
        }

        private void OnValidate()
        {
            this.sequenceNumber = Mathf.Max(this.sequenceNumber, 0);
        }

        private void OnEnterNoFilterMode()
        {
            // With no filter active, only spots whose filter type is None are pickable.
            pickable = visibleFilter == FilterType.None;
        }

        private void OnEnterLensFilterMode()
        {
            // In lens mode, both Lens spots and None spots can be picked.
            pickable = visibleFilter == FilterType.Lens || visibleFilter == FilterType.None;
        }

        private void OnEnterUVFilterMode()
        {
            // In UV mode, UV spots and None spots can be picked, and UV spots raise mask alpha to
            // 1 on each cached material.
            pickable = visibleFilter == FilterType.UV || visibleFilter == FilterType.None;

            if(visibleFilter == FilterType.UV)
            {
                foreach(Material val in materials)
                {
                    val.SetFloat("_MaskAlphaMultiplier", 1);
                }
            }
        }

        private void OnExitUVFilterMode()
        {
            // Only mask alpha returns to 0; pickable keeps its value until the next filter-entry
            // signal.
            if (visibleFilter == FilterType.UV)
            {
                foreach (Material val in materials)
                {
                    val.SetFloat("_MaskAlphaMultiplier", 0);
                }
            }
        }

        public bool IsPickable()
        {
            return pickable;
        }

        public void OnDiscovery()
        {
            // The event fires on the first call only; later calls do nothing.
            if (onDiscovery != null && !hasOnDiscoveryActionFired)
            {
                onDiscovery.Invoke();
                hasOnDiscoveryActionFired = true;
            }
        }

        #region UnityEvent Handlers

        /// <summary>
        /// These are public, parameterless methods, so a UnityEvent such as onDiscovery can call
        /// them.
        /// </summary>
        public void DisableGameObject()
        {
            this.gameObject.SetActive(false);
        }

        public void DisableRenderers()
        {
            // Renderers are looked up again rather than taken from the cache, so this also reaches
            // renderers added after Awake.
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0, count = renderers.Length; i < count; ++i)
            {
                renderers[i].enabled = false;
            }
        }

        public void DisableColliders()
        {
            Collider[] colliders = GetComponentsInChildren<Collider>();
            for (int i = 0, count = colliders.Length; i < count; ++i)
            {
                colliders[i].enabled = false;
            }
        }

        public void EnableColliders()
        {
            Collider[] colliders = GetComponentsInChildren<Collider>();
            for (int i = 0, count = colliders.Length; i < count; ++i)
            {
                colliders[i].enabled = true;
            }
        }

        #endregion
    }
}
