/*
 * Sets the interactable flag of the Button on the looked-up UI element to Interactable and
 * finishes in the same call.
 */
using Zenlevel.Logging;
using HutongGames.PlayMaker;
using UnityEngine.UI;
using Zenlevel.HOG.Logging;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    public class ButtonInteractabilityAction : ATutorialHighlightAction
    {
        public FsmBool Interactable;

        protected override void Process()
        {
            // A missing element is passed over without a message. Only an element with no Button
            // component logs a warning.
            if (selectedObject != null)
            {
                var button = selectedObject.GetComponent<Button>();
                if (button != null)
                {
                    button.interactable = Interactable.Value;
                }
                else
                {
                    HogLog.LogWarning(
                        string.Format("[ButtonInteractabilityAction] Element id {0} has no Button component!",
                            ElementId), LogChannel.Tutorial);
                }
            }
            Finish();
        }
    }
}
