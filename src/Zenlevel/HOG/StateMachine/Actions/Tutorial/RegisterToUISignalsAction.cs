/*
 * PlayMaker action that turns dialog opened and dialog closed UI signals into FSM events. Register
 * adds a listener only for each event that is configured, and Unregister removes listeners under
 * the same checks, so the two stay paired. Each handler checks its event again before firing it.
 * The dialog passed with the signal is not used.
 */
using HutongGames.PlayMaker;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Registers to UI signals
    /// </summary>
	[ActionCategory("Deadline - Tutorial")]
    public class RegisterToUISignalsAction : ASignalRegisterAction
    {
        /// <summary>
        /// Fsm event to fire when dialog opened signal has been fired
        /// </summary>
        public FsmEvent OnDialogOpen = null;

        public FsmEvent OnDialogClose = null;

        /// <summary>
        /// Register and Unregister are overrides of ASignalRegisterAction; this class contains no
        /// calls to either.
        /// </summary>
        public override void Register()
        {
            if (!FsmEvent.IsNullOrEmpty(OnDialogOpen))
            {
                Signals.Get<DialogOpenedSignal>().AddListener(OnDialogOpened);
            }
            if (!FsmEvent.IsNullOrEmpty(OnDialogClose))
            {
                Signals.Get<DialogClosedSignal>().AddListener(OnDialogClosed);
            }
        }

        /// <summary>
        /// The dialog argument is ignored; any dialog opening fires OnDialogOpen.
        /// </summary>
        private void OnDialogOpened(IDialogScreenController dialog)
        {
            if (!FsmEvent.IsNullOrEmpty(OnDialogOpen))
            {
                Fsm.Event(OnDialogOpen);
            }
        }

        private void OnDialogClosed(IDialogScreenController dialog)
        {
            if (!FsmEvent.IsNullOrEmpty(OnDialogClose))
            {
                Fsm.Event(OnDialogClose);
            }
        }

        public override void Unregister()
        {
            if (!FsmEvent.IsNullOrEmpty(OnDialogOpen))
            {
                Signals.Get<DialogOpenedSignal>().RemoveListener(OnDialogOpened);
            }
            if (!FsmEvent.IsNullOrEmpty(OnDialogClose))
            {
                Signals.Get<DialogClosedSignal>().RemoveListener(OnDialogClosed);
            }
        }
    }
}
