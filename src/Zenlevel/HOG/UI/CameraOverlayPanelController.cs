/*
 * Tracks whether the camera view is open through camera signals, plays a flash when an object is
 * found while it is open, and manages a UV hint button that is shown when a hint becomes available
 * and hidden on a find. UV toggle changes become filter-mode signals plus audio events, and the
 * hint button dispatches a hint signal. Every listener added in AddListeners is removed in
 * RemoveListeners.
 */
using UnityEngine;

using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.RestrictionSystem;

namespace Zenlevel.HOG.UI
{
    using UI = UnityEngine.UI;
    /// <summary>
    /// The simple camera overlay controller. Handles several effects like entering camera.
    /// </summary>
    public class CameraOverlayPanelController : APanelScreenController
    {
        [SerializeField]
        UI.Toggle uvToggle;

        [Header("FX")]
        [SerializeField]
        Animation flashAnim;

        /// <summary>
        /// Hidden in Awake, shown by OnUVHintAvailable and hidden again by OnFoundObj while in
        /// camera.
        /// </summary>
        [SerializeField]
        public UI.Button uvHintButton;

        public bool IsInCamera { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            // The panel starts out of camera mode with the hint button hidden.
            SetOverlayMode(false);
            uvHintButton.gameObject.SetActive(false);
        }

        public override void AddListeners()
        {
            base.AddListeners();
            Signals.Get<CameraOpenedSingal>().AddListener(OnCameraOpened);
            Signals.Get<CameraClosedSignal>().AddListener(OnCameraClosed);
            Signals.Get<CameraHideButtonsSignal>().AddListener(OnHideButtons);
            Signals.Get<CameraUnhideButtonsSignal>().AddListener(OnUnhideButtons);
            Signals.Get<ObjectFoundSignal>().AddListener(OnFoundObj);

            // Removed in RemoveListeners along with the others.
            Signals.Get<CameraUVHintAvailableSignal>().AddListener(OnUVHintAvailable);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();
            Signals.Get<CameraOpenedSingal>().RemoveListener(OnCameraOpened);
            Signals.Get<CameraClosedSignal>().RemoveListener(OnCameraClosed);
            Signals.Get<CameraHideButtonsSignal>().RemoveListener(OnHideButtons);
            Signals.Get<CameraUnhideButtonsSignal>().RemoveListener(OnUnhideButtons);
            Signals.Get<ObjectFoundSignal>().RemoveListener(OnFoundObj);
            Signals.Get<CameraUVHintAvailableSignal>().RemoveListener(OnUVHintAvailable);
        }

        protected override void OnPropertiesSet()
        {
            // Chooses between the hide and unhide handlers by whether the UV filter feature is
            // restricted.
            if (ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.UVFilter))
            {
                OnHideButtons();
            }
            else
            {
                OnUnhideButtons();
            }
        }

        public void CameraButtonPress()
        {
            Signals.Get<CameraButtonPressedSignal>().Dispatch();
        }

        // Method called when the UV toggle is pressed...
        public void OnToggleUV(bool newState)
        {
            // Turning UV off dispatches the lens-filter signal before the UV-exit signal; turning
            // it on only enters UV mode.
            if (newState)
            {
                HOGAudioManager.Instance.PlayEvent("event:/ingame/camera/camera_uv_on");
                Signals.Get<FiltersEnterUVFilterModeSignal>().Dispatch();
            }
            else
            {
                HOGAudioManager.Instance.PlayEvent("event:/ingame/camera/camera_uv_off");
                Signals.Get<FiltersEnterLensFilterModeSignal>().Dispatch();
                Signals.Get<FiltersExitUVFilterModeSignal>().Dispatch();
            }
        }

        void OnFoundObj(HiddenObject ho)
        {
            // Finds outside the camera view leave the flash and hint button untouched.
            if (!IsInCamera)
            {
                return;
            }

            // The flash object is activated before Play, since an Animation on an inactive
            // GameObject does not play.
            flashAnim.gameObject.SetActive(true);
            flashAnim.Play();
            uvHintButton.gameObject.SetActive(false);
        }

        void OnCameraOpened()
        {
            SetOverlayMode(true);

            // Opening the camera enters UV filter mode directly, without playing the toggle sound.
            Signals.Get<FiltersEnterUVFilterModeSignal>().Dispatch();
        }

        void OnCameraClosed()
        {
            SetOverlayMode(false);
        }

        void SetOverlayMode(bool isCamera)
        {
            IsInCamera = isCamera;
        }

        void OnHideButtons()
        {
        }

        void OnUnhideButtons()
        {
        }

        public void OnUVHintAvailable()
        {
            // Stays visible until OnFoundObj hides it during camera mode.
            uvHintButton.gameObject.SetActive(true);
        }

        public void OnHintButtonClicked()
        {
            // Dispatches with no payload; the hint itself is handled by listeners of
            // CameraUVHintSignal.
            Signals.Get<CameraUVHintSignal>().Dispatch();
        }
    }
}
