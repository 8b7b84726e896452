/*
 * Shows a photo clue when a camera hint fires. The game timer is paused and input below the panel
 * is blocked. The photo pops in, and after a set delay a continue button appears. Continuing
 * undoes each step, resumes the timer and sends CameraPhotoCluePanelClosedSignal. The panel hides
 * when the game mode ends.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Timer;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class PhotoCluePanelController : APanelScreenController
    {
        [SerializeField]
        private PolaroidFoto foto;

        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private RectTransform blocker;

        /// <summary>
        /// Seconds after the photo finishes scaling in before the continue button shows.
        /// </summary>
        [SerializeField]
        private float intervalBeforeContinueButton;

        public override void AddListeners()
        {
            base.AddListeners();
            Signals.Get<CameraHintShowSignal>().AddListener(OnHintShow);
            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();
            Signals.Get<CameraHintShowSignal>().RemoveListener(OnHintShow);
            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);
        }

        private void OnGameModeEnded(GameModeType arg1, GameModeEndedVO arg2)
        {
            Hide(true);
        }

        private void OnHintShow(HiddenObject ho, Sprite sprite)
        {
            ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/evidence_found");
            // Moves the panel to the last sibling so it draws above its siblings.
            transform.SetAsLastSibling();
            continueButton.gameObject.SetActive(false);
            
            // The text key is built from the object id; id 42 gives "camera.hint.object.42".
            var text = string.Format("camera.hint.object.{0}", ho.Id);
            foto.Text.text = Localization.GetLocaText(text);
            foto.Foto.sprite = sprite;
            foto.gameObject.SetActive(true);

            ASingleton<TimerManager>.Instance.Pause();

            blocker.gameObject.SetActive(true);
            var seq = DOTween.Sequence();
            // The sequence runs on unscaled time, so the animation still plays when Time.timeScale
            // is zero. The zero-length first step snaps the photo to scale 0 before it grows to 1
            // over 0.5s.
            seq.SetUpdate(true);
            seq.Append(foto.transform.DOScale(0, 0));

            seq.Append(foto.transform.DOScale(1, 0.5f));
            seq.AppendInterval(intervalBeforeContinueButton);
            seq.OnComplete(() =>
            {
                continueButton.gameObject.SetActive(true);
            });
            seq.Play();
        }

        /// <summary>
        /// Undoes OnHintShow: removes the blocker, hides the photo and button, and resumes the
        /// timer paused there.
        /// </summary>
        public void OnContinue()
        {
            blocker.gameObject.SetActive(false);
            Signals.Get<CameraPhotoCluePanelClosedSignal>().Dispatch();
            foto.gameObject.SetActive(false);
            continueButton.gameObject.SetActive(false);
            ASingleton<TimerManager>.Instance.Resume();
        }
    }
}
