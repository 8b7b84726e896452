/*
 * Passes the looked-up element to the UI manager's StartHighlightingUIElement and finishes in the
 * same call, so the lookup runs only once.
 */
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class BringToFrontAction : ATutorialHighlightAction
    {
        protected override void Process()
        {
            UIManager.Instance.StartHighlightingUIElement(selectedObject);
            Finish();
        }
    }
}
