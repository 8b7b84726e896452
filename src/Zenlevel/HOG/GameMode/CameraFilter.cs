/*
 * Shows and hides a hidden object that belongs to the UV filter by setting its material's
 * _MaskAlphaMultiplier to 1 or 0 as filter-mode signals arrive. It reports the object as pickable
 * only while the main camera's PostProcessor has the same filter active. It also deactivates the
 * object during the Inspectable game mode and restores its earlier active state afterwards.
 * Listeners are added in Awake and removed in OnDestroy, so they keep firing while the object is
 * inactive, which the reactivation in OnGameModeEnded depends on.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    [RequireComponent(typeof(HiddenObject))]
	public class CameraFilter : MonoBehaviour {
		private PostProcessor pp;
		private Material material;

        [SerializeField] private FilterType visibleFilter = FilterType.Lens;

        /// <summary>
        /// Active state saved when the Inspectable mode starts and put back when it ends.
        /// </summary>
        bool gameObjStateBeforeEnteringInspectables;

		public FilterType VisibleFilter{
            get { return this.visibleFilter; }
        }
		void Awake()
		{
			// Renderer.material gives this renderer its own material instance, so the shader swap
			// and mask value affect only this object.
			material = GetComponent<Renderer>().material;
			switch(visibleFilter){
				case FilterType.UV:
					material.shader = Shader.Find("Unlit/Alpha");
					break;
				default:
					HogLog.LogError(string.Format("Visible Filter for CameraFilter {0} should be UV (Lens is unsupported at the moment).",gameObject.GetHierarchyPath()));
					break;
			}

			Signals.Get<FiltersEnterUVFilterModeSignal>().AddListener(OnEnterUVFilterMode);
			Signals.Get<FiltersExitUVFilterModeSignal>().AddListener(OnExitUVFilterMode);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);

        }

        void Start()
		{
			// Resolved in Start rather than Awake; IsPickable reads pp, so it relies on Start
			// having run.
			pp = Camera.main.GetComponent<PostProcessor>();
			if(visibleFilter == FilterType.UV)
			{
				// The object starts hidden unless the scene is already in UV filter mode.
				if(pp.ActiveFilter != FilterType.UV)
					material.SetFloat("_MaskAlphaMultiplier", 0);
			}
		}

		void OnDestroy()
		{
			Signals.Get<FiltersEnterUVFilterModeSignal>().RemoveListener(OnEnterUVFilterMode);
			Signals.Get<FiltersExitUVFilterModeSignal>().RemoveListener(OnExitUVFilterMode);
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);

        }

        void OnValidate () 
		{
		}

		void OnEnterUVFilterMode()
		{
			if(visibleFilter == FilterType.UV){
				material.SetFloat("_MaskAlphaMultiplier", 1);
            }

        }

		void OnExitUVFilterMode()
		{
			if(visibleFilter == FilterType.UV){
				material.SetFloat("_MaskAlphaMultiplier", 0);
            }

        }

		public bool IsPickable()
		{
			if( visibleFilter != pp.ActiveFilter )
			{
				return false;
			}
		
			return true;
		}

        void OnGameModeStarted(GameModeType mode, IGameModeStartupData startupData)
        {
            if (mode != GameModeType.Inspectable) { return; }

            this.gameObjStateBeforeEnteringInspectables = gameObject.activeSelf;
            gameObject.SetActive(false);
        }
        void OnGameModeEnded(GameModeType mode, GameModeEndedVO vo)
        {
            if (mode != GameModeType.Inspectable) { return; }

            gameObject.SetActive(this.gameObjStateBeforeEnteringInspectables);
        }
    }
}
