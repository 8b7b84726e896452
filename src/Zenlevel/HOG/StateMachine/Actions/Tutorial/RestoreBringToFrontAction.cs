/*
 * Stops the UI highlight on the selected object through UIManager and finishes the action straight
 * away.
 */
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class RestoreBringToFrontAction : ATutorialHighlightAction
    {
        protected override void Process()
        {
            UIManager.Instance.StopHighlightingUIElement(selectedObject);

            Finish();
        }
    }
}
