/*
 * Dialog contracts extending the screen ones, adding priority, popup, foreground-loss hiding and a
 * prefab-properties suppression flag.
 */
namespace Zenlevel.HOG.UI
{
    public enum DialogPriority
    {
        None = 0,
        ForceForeground
    }

    public interface IDialogProperties : IScreenProperties
    {
        DialogPriority DialogPriority { get; set; }
        bool HideOnForegroundLost { get; set; }
        bool IsPopup { get; set; }
        bool SuppressPrefabProperties { get; set; }
    }

    /// <summary>
    /// Controllers expose these read-only, while the properties interface lets them be set.
    /// </summary>
    public interface IDialogScreenController : IUIScreenController
    {
        bool HideOnForegroundLost { get; }
        bool IsPopup { get; }
        DialogPriority DialogPriority { get; }
    }
}
