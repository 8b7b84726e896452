/*
 * Text display states: none, animating or finished.
 */
namespace Zenlevel.HOG.UI
{
    public enum DialogueTextState
    {
        None = 0,
        Animating,
        Finished
    }
}
