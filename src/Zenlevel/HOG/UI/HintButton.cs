/*
 * Button for one hint type that shows how many uses are available and raises a signal when
 * pressed. Assigning Hint loads its icon, resets the use count, refreshes the status and
 * subscribes to inventory changes for that hint, moving the subscription off any previous hint;
 * OnDestroy unsubscribes. UpdateButtonStatus combines the inventory amount with the hint's MaxUses
 * cap to set the label, interactivity and shop button. TriggerHint counts a use and disables the
 * button, and the next status refresh, from FinishHint or an inventory change, can re-enable it.
 */
using System.Collections;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class HintButton : MonoBehaviour
    {
        [SerializeField]
        private Text label;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Button shopButton;
        [SerializeField]
        private Image image;
        [SerializeField]
        private Image imageBG;
        [SerializeField]
        private UIGleam gleam;

        private static readonly Color disabledLabelColor = new Color(0.784f, 0.784f, 0.784f, 0.5f);

        private Hint hint;
        /// <summary>
        /// Uses counted since the current Hint was assigned, compared against MaxUses.
        /// </summary>
        private int uses;
        private Color origLabelColor;

        public Hint Hint
        {
            get { return hint; }
            set
            {
                if (this.hint != null)
                    ASingleton<TransactionManager>.Instance.RemoveListener(this.hint.Id, OnHintAmountChanged, PlayerInventoryType.Inventory);
                this.hint = value;
                this.uses = 0;
                SpriteProviderUtils.LoadSprite(this.image, this.hint.GetSpriteName("icon"));

                UpdateButtonStatus();

                // Removing before adding keeps a single subscription if the same hint is assigned
                // again.
                ASingleton<TransactionManager>.Instance.RemoveListener(hint.Id, OnHintAmountChanged, PlayerInventoryType.Inventory);
                ASingleton<TransactionManager>.Instance.AddListener(hint.Id, OnHintAmountChanged, PlayerInventoryType.Inventory);
            }
        }

        private void OnHintAmountChanged(int itemid, long value, TransactionStepType type)
        {
            UpdateButtonStatus();
        }

        public void UseHint()
        {
            Signals.Get<HintConsumedSignal>().Dispatch(hint);
        }

        protected void Awake()
        {
            origLabelColor = label.color;
        }

        void Start()
        {
            gleam.gameObject.SetActive(false);
        }

        public void SetGleamEnabled(bool newState)
        {
            gleam.gameObject.SetActive(newState);
        }

        private void OnDestroy()
        {
            ASingleton<TransactionManager>.Instance.RemoveListener(hint.Id, OnHintAmountChanged, PlayerInventoryType.Inventory);
        }

        public void UpdateProgressBar(float ratio)
        {
            this.image.fillAmount = ratio;
        }

        public void UpdateButtonStatus()
        {
            long leftUses = hint.MaxUses - uses;
            long hintAmount = ModelManager.Instance.Player.GetItemValue(hint.Id, PlayerInventoryType.Inventory);
            long maxUses = hintAmount;
            // A positive MaxUses caps the shown count: MaxUses 3, uses 1 and 5 in inventory give
            // min(5, 2) = 2. With MaxUses 0 or less, the inventory amount is shown as is.
            if (hint.MaxUses > 0)
            {
                maxUses = (maxUses < leftUses) ? maxUses : leftUses;
            }
            // The button stays interactable at zero inventory, the same case in which the shop
            // button is shown.
            button.interactable = maxUses > 0 || hintAmount == 0;
            label.text = string.Format("{0}", maxUses);

            if (hintAmount == 0)
                shopButton.gameObject.SetActive(true);
            else
                shopButton.gameObject.SetActive(false);

            if (!button.IsInteractable())
            {
                label.color = disabledLabelColor;
            }
            else
            {
                label.color = origLabelColor;
            }
        }

        public void FinishHint()
        {
            UpdateButtonStatus();
        }

        public void TriggerHint()
        {
            ++uses;
            UpdateButtonStatus();

            button.interactable = false;
            label.color = disabledLabelColor;
        }

        public void ForceDisable()
        {
            button.interactable = false;
            label.color = disabledLabelColor;
        }

        public IEnumerator StartProgressBarCo( float duration )
        {
            float ratio = 0;

            while(ratio < 1)
            {
                imageBG.fillAmount = ratio;
                // Each frame adds the frame time divided by duration, capped at 1 per step. A
                // duration of 2 s at 60 frames per second takes about 120 frames, and a duration
                // of 0 finishes after one frame.
                ratio += Mathf.Clamp01(Time.deltaTime / duration);
                yield return null;
            }
        }
    }
}
