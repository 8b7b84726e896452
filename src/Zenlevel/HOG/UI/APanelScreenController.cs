/*
 * Closes the generic panel controller over the default PanelProperties type.
 */
namespace Zenlevel.HOG.UI
{
    public class APanelScreenController : APanelScreenController<PanelProperties>
    {
    }
}
