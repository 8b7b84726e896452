/*
 * Keeps the scene's GraphicsConfig toggles in step with the active camera filter. The constructor
 * subscribes to signals, and each signal handler routes into SetFilterActive, which records the
 * filter and flips the lens, UV-light and cookie toggles. Every toggle setter on GraphicsConfig
 * re-runs its OnValidate, so each call pushes new global shader state at once. Destroy must be
 * called to unsubscribe, which PostProcessor does from OnDisable.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG
{
    public class Filters
    {
        private readonly GraphicsConfig graphicsConfig;

        public Filters()
        {
            graphicsConfig = Utils.FindMonobehaviourUniqueOrNone<GraphicsConfig>();

            // Closing the camera and an explicit no-filter request both drop back to
            // FilterType.None.
            Signals.Get<CameraClosedSignal>().AddListener(OnEnterNoFilterMode);
            Signals.Get<FiltersEnterNoFilterModeSignal>().AddListener(OnEnterNoFilterMode);
            Signals.Get<FiltersEnterLensFilterModeSignal>().AddListener(OnEnterLensFilterMode);
            Signals.Get<FiltersEnterUVFilterModeSignal>().AddListener(OnEnterUVFilterMode);
        }

        public FilterType ActiveFilter { get; private set; }

        public void Destroy()
        {
            Signals.Get<CameraClosedSignal>().RemoveListener(OnEnterNoFilterMode);
            Signals.Get<FiltersEnterNoFilterModeSignal>().RemoveListener(OnEnterNoFilterMode);
            Signals.Get<FiltersEnterLensFilterModeSignal>().RemoveListener(OnEnterLensFilterMode);
            Signals.Get<FiltersEnterUVFilterModeSignal>().RemoveListener(OnEnterUVFilterMode);
        }

        private void OnEnterNoFilterMode()
        {
            SetFilterActive(FilterType.None);
        }

        private void OnEnterLensFilterMode()
        {
            SetFilterActive(FilterType.Lens);
        }

        private void OnEnterUVFilterMode()
        {
            SetFilterActive(FilterType.UV);
        }

        /// <summary>
        /// Both lens and UV setters also write Cookie, so order matters: the mode being turned off
        /// is written first and the mode being turned on last, which leaves Cookie true. Swapping
        /// the two lines in the Lens or UV case would end with Cookie false.
        /// </summary>
        private void SetFilterActive(FilterType filter)
        {
            ActiveFilter = filter;

            switch (filter)
            {
                // Clears UV, lens and then the cookie alone, so all three end false.
                case FilterType.None:
                    SetUVLightModeEnabled(false);
                    SetLensModeEnabled(false);
                    SetDefaultModeEnabled(false);
                    break;
                case FilterType.Lens:
                    SetUVLightModeEnabled(false);
                    SetLensModeEnabled(true);
                    break;
                case FilterType.UV:
                    SetLensModeEnabled(false);
                    SetUVLightModeEnabled(true);
                    break;
            }
        }

        private void SetDefaultModeEnabled(bool newState)
        {
            graphicsConfig.Cookie = newState;
        }

        private void SetLensModeEnabled(bool newState)
        {
            graphicsConfig.Lens = newState;
            graphicsConfig.Cookie = newState;
        }

        private void SetUVLightModeEnabled(bool newState)
        {
            graphicsConfig.UVLight = newState;
            graphicsConfig.Cookie = newState;
        }
    }

    public class FiltersEnterNoFilterModeSignal : ASignal
    {
    }

    public class FiltersEnterLensFilterModeSignal : ASignal
    {
    }

    public class FiltersEnterUVFilterModeSignal : ASignal
    {
    }

    public class FiltersExitUVFilterModeSignal : ASignal
    {
    }
}
