namespace Zenlevel.HOG.Inventory.Items
{
    /// <summary>
    /// Ids of the items the code itself names; the item database must hold an item with each id.
    /// </summary>
    public enum ItemId
    {
        /// <summary>
        /// The ItemPack granted once to a new profile; its contents are the starting inventory.
        /// </summary>
        BootstrapModule = 1
    }
}
