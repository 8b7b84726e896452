/*
 * Closes the generic dialog controller over the default DialogProperties type.
 */
namespace Zenlevel.HOG.UI
{
    public class ADialogScreenController : ADialogScreenController<DialogProperties> { }
}
