namespace Zenlevel.HOG.UI.Metagame
{
    using Messaging;
    using Shop;

    /// <summary>
    /// Signal used for selecting the specific shop category
    /// </summary>
    public class SelectShopCategorySignal : ASignal<ShopCategory>
    {
    }
}
