/*
 * Panel for the memory game mode. It shows or hides a grid of hidden-object entries on signals,
 * with a 0.5s fade, and swaps the show and hide buttons. Button presses only send request signals;
 * the panel changes when the matching Show or Hide signal comes back. Each frame it reflects two
 * timers taken from HOGTimerStartedSignal: a fade timer on a slider and a cooldown timer on a fill
 * image. The show button stays locked while the cooldown runs.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class MemoryObjectListPanelController : APanelScreenController
    {
        [SerializeField]
        private GridLayoutGroup gridLayout;
        [SerializeField]
        private CanvasGroup content;
        [SerializeField]
        private HiddenObjectListEntry template;
        [SerializeField]
        private Slider timerSlider;
        [SerializeField]
        private Button showButton;
        [SerializeField]
        private Button hideButton;
        [SerializeField]
        private Image cooldownImage;

        private HOGTimer panelFadetimer;
        private HOGTimer cooldownTimer;

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            // The regular hidden-object HUD is hidden while this panel's properties are applied.
            ASingleton<UIManager>.Instance.HidePanel("HiddenObjectHud");
        }

        public override void AddListeners()
        {
            base.AddListeners();
            Signals.Get<ShowObjectListSignal>().AddListener(OnShowObjectList);
            Signals.Get<HideObjectListSignal>().AddListener(OnHideObjectList);
            Signals.Get<HOGTimerStartedSignal>().AddListener(OnTimerStarted);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();

            Signals.Get<ShowObjectListSignal>().RemoveListener(OnShowObjectList);
            Signals.Get<HideObjectListSignal>().RemoveListener(OnHideObjectList);
            Signals.Get<HOGTimerStartedSignal>().RemoveListener(OnTimerStarted);
        }

        /// <summary>
        /// Only two timer types are kept; a new timer of either type replaces the old one. Others
        /// are ignored.
        /// </summary>
        private void OnTimerStarted(HOGTimer timer)
        {
            if (timer.HOGTimerType == HOGTimerType.MemoryModeFadeTime)
            {
                panelFadetimer = timer;
            }

            if (timer.HOGTimerType == HOGTimerType.MemoryModeCooldown)
            {
                cooldownTimer = timer;
            }
        }

        private void OnHideObjectList()
        {
            showButton.gameObject.SetActive(true);
            hideButton.gameObject.SetActive(false);
            // The content is deactivated only after it has faded to zero.
            content.DOFade(0, 0.5f).OnComplete(() =>
            {
                content.gameObject.SetActive(false);
            });
        }

        private void Update()
        {
            if (panelFadetimer != null && panelFadetimer.Running)
            {
                // The slider shows elapsed over total time; 3 of 10 seconds gives 0.3.
                timerSlider.value = panelFadetimer.CurrentTime()/panelFadetimer.TotalTime;
            }

            if (cooldownTimer != null && cooldownTimer.Running)
            {
                // The fill is the inverse of the time ratio: a ratio of 0.25 gives |0.25 - 1| =
                // 0.75.
                cooldownImage.fillAmount =
                    Mathf.Abs(cooldownTimer.CurrentTime()/cooldownTimer.TotalTime - 1);
                showButton.interactable = false;
            }
            else
            {
                showButton.interactable = true;
            }
        }

        private void OnShowObjectList(HiddenObject[] objects)
        {
            // The content is activated first, because a fade on an inactive object would not be
            // seen.
            content.gameObject.SetActive(true);
            content.DOFade(1, 0.5f);
            showButton.gameObject.SetActive(false);
            hideButton.gameObject.SetActive(true);
            foreach (var source in objects)
            {
                Utils.PopulateList<HiddenObjectListEntry, HiddenObject>(gridLayout.transform, objects, template,
                    (entry, hiddenObject) =>
                    {
                        entry.SetInfo(hiddenObject, true);
                    }, true);
            }
        }

        /// <summary>
        /// Only asks for the list to be shown; the panel itself changes in OnShowObjectList when
        /// the show signal arrives.
        /// </summary>
        public void RequestShow()
        {
            Signals.Get<RequestShowObjectListSignal>().Dispatch();
        }

        public void RequestHide()
        {
            Signals.Get<RequestHideObjectListSignal>().Dispatch();
        }
    }
}
