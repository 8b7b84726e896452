using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Sets a bool if the current screen is equal to the selected one
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CheckCurrentDialogAction : FsmStateAction
    {
        public string ScreenId;

        public FsmEvent IsEqual;
        public FsmEvent IsNotEqual;
        public FsmBool EveryFrame;

        /// <summary>
        /// Code that runs on entering the state.
        /// </summary>
        public override void OnEnter()
        {
            // Each check fires either IsEqual or IsNotEqual; with EveryFrame off, the action
            // finishes after this single check.
            Check();

            if (!EveryFrame.Value)
            {
                Finish();
            }
        }

        /// <summary>
        /// Code that runs when action should update.
        /// </summary>
        public override void OnUpdate()
        {
            Check();
        }

        private void Check()
        {
            // The null check comes first, so having no open dialog counts as not equal rather than
            // throwing.
            if (UIManager.Instance.CurrentDialog != null && UIManager.Instance.CurrentDialog.ScreenId.Equals(ScreenId))
            {
                Fsm.Event(IsEqual);
            }
            else
            {
                Fsm.Event(IsNotEqual);
            }
        }
    }
}
