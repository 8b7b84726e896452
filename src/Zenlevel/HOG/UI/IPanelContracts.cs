/*
 * Panel priorities, with a settable properties form and a read-only controller form, both
 * extending screen contracts.
 */
namespace Zenlevel.HOG.UI
{
    public enum PanelPriority
    {
        None = 0,
        Prioritary,
        Tutorial,
        Blocker
    }

    public interface IPanelProperties : IScreenProperties
    {
        PanelPriority Priority { get; set; }
    }

    public interface IPanelScreenController : IUIScreenController
    {
        PanelPriority Priority { get; }
    }
}
