namespace Zenlevel.HOG.UI.Metagame
{
    using Messaging;

    /// <summary>
    /// A signal for closing the Shop dialog.
    /// </summary>
    public class CloseShopDialogSignal : ASignal
    {
    }
}
