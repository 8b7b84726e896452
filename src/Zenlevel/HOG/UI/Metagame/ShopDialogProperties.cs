namespace Zenlevel.HOG.UI.Metagame
{
    using System;
    using Shop;
    using UnityEngine;

    /// <summary>
    /// The properties format for opening the shop dialog.
    /// </summary>
    [Serializable]
    public class ShopDialogProperties : DialogProperties
    {
        /// <summary>
        /// The initial category when the dialog is opening.
        /// </summary>
        [SerializeField]
        private ShopCategory initialShopCategory;

        /// <summary>
        /// The path from when the shop was opened.
        /// </summary>
        public string From;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShopDialogProperties"/> class.
        /// </summary>
        /// <param name="initialShopCategory">
        /// Initial shop category.
        /// </param>
        /// <param name="from">
        /// The path from where the shop was opened.
        /// </param>
        public ShopDialogProperties(ShopCategory initialShopCategory, string from) : base(false)
        {
            // The base is built with false, as in the settings dialog.
            this.initialShopCategory = initialShopCategory;
            this.From = from;
        }

        /// <summary>
        /// Gets the initial shop category.
        /// </summary>
        /// <value>The initial shop category.</value>
        public ShopCategory InitialShopCategory
        {
            get
            {
                return this.initialShopCategory;
            }
        }
    }
}
