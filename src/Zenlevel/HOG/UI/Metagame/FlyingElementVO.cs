using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.UI.Metagame
{
    /// <summary>
    /// This is a struct with reference fields, so copies share the Item, both RectTransforms and
    /// the callback.
    /// </summary>
    [System.Serializable]
    public struct FlyingElementVO
    {
        public Item Item;         //Item to animate
        public string SpriteName; //Name of the atlas sprite to animate (not needed if an item is set)

        // Currency and Delta are used in case of currency don't mixin with item.
        public CurrencyType Currency;
        public int AmountDelta;

        //Animation Elements
        public string OriginId;
        public string DestinationId;
        public RectTransform Origin;
        public RectTransform Destination;

        public float Lifetime; // Seconds

        public bool PingWhenFinished;
        public bool Splash;

        public bool IgnoreResourceAnimation;

        //Callback
        public System.Action<FlyingElementVO> ElementFinishedAnimating;
    }
}
