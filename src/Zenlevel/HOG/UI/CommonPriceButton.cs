/*
 * A price button that shows a label and at most one cost, made of an amount and a currency sprite.
 * One Setup overload takes a cost list and shows the first cost whose item exists in the item
 * database, null-checking each optional field. The other overload takes a single item id and
 * amount and uses the label, cost text and cost image without null checks.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Zenlevel.HOG.UI {
    public class CommonPriceButton : MonoBehaviour {
        [SerializeField]
        private Button button;

        [SerializeField]
        private Text text;

        [SerializeField]
        private Text costText;

        [SerializeField]
        private Image costImage;

        private RectTransform currencyImageRect;

        public RectTransform CurrencyImageRectTransform {
            get {
                // Filled lazily on first access and cached; it stays null when no cost image is
                // assigned.
                if(currencyImageRect == null && costImage != null) {
                    currencyImageRect = costImage.GetComponent<RectTransform>();
                }
                return currencyImageRect;
            }
        }

        public Text Text {
            get { return text; }
        }

        public void Setup(bool active , string mainText, ReorderableListValue costs = null , Func<Item , string> getCustomSpriteName = null) {
            if(text != null) {
                text.text = mainText;
            }
            
            button.interactable = active;

            // A null or empty cost list hides both cost elements and leaves only the label.
            var hasCosts = costs != null && costs.Count > 0;
            SetCostVisibility(hasCosts);

            if(!hasCosts) {
                return;
            }

            // Costs whose item id is not found are skipped, and the loop stops after the first one
            // found. If no item is found, the cost elements stay visible with their previous
            // values.
            foreach(var cost in costs.Items) {
                Item item;
                if(!ModelManager.Instance.ItemDatabase.TryGetItemById(cost.Item , out item)) {
                    continue;
                }

                if(costText != null) {
                    // The "0" format adds no padding, unlike the "00" used by the single-cost
                    // overload.
                    costText.text = cost.Value.ToString("0");
                }

                if(costImage != null) {
                    // A custom sprite-name callback, when given, replaces the item's own sprite
                    // name.
                    SpriteProviderUtils.LoadSprite(costImage , getCustomSpriteName != null ? getCustomSpriteName(item) : item.GetSpriteName());
                }

                break;
            }
        }

        public void Setup(bool active , string mainText, int costItemId , int costAmount, Func<Item, string> getCustomSpriteName = null) {
            text.text = mainText;

            button.interactable = active;

            // Cost elements are shown before the lookup, so an unknown item id leaves them visible
            // with old values.
            SetCostVisibility(true);

            Item item;
            if(!ModelManager.Instance.ItemDatabase.TryGetItemById(costItemId , out item)) {
                return;
            }

            // The "00" format pads to two digits, so 5 shows as "05".
            costText.text = costAmount.ToString("00");
            SpriteProviderUtils.LoadSprite(costImage , getCustomSpriteName != null ? getCustomSpriteName(item) : item.GetSpriteName());
            costImage.gameObject.SetActive(true);
        }

        public void SetColor(Color color) {
            this.button.image.color = color;
        }

        public void SetText(string text) {
            this.text.text = text;
        }

        public void SetCost(int cost) {
            costText.text = cost.ToString("00");
        }

        public void SetCostVisibility(bool visible) {
            if(costText != null) {
                costText.gameObject.SetActive(visible);
            }
            if(costImage != null) {
                costImage.gameObject.SetActive(visible);
            }
        }
    }
}
