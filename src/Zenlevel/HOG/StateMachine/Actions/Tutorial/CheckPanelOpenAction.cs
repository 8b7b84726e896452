/*
 * Asks the UI manager whether the panel with ScreenId is open and sends PanelVisible or
 * PanelNotVisible. The check runs on entry and, when EveryFrame is set, again on each update, so
 * the event repeats every frame until the state changes.
 */
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Checks the desired panel state and sends an event accordingly
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CheckPanelOpenAction : FsmStateAction
    {
        public string ScreenId;

        public FsmEvent PanelVisible;
        public FsmEvent PanelNotVisible;

        public FsmBool EveryFrame;

        public override void OnEnter()
        {
            Check();

            if (!EveryFrame.Value)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            Check();
        }

        private void Check()
        {
            if (UIManager.Instance.IsPanelOpen(ScreenId))
            {
                Fsm.Event(PanelVisible);
            }
            else
            {
                Fsm.Event(PanelNotVisible);
            }
        }
    }
}
