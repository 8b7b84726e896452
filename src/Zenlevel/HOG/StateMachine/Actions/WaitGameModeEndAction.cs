/*
 * Waits for a specific game mode to end. OnEnter listens to GameModeEndedSignal and OnExit removes
 * the listener. When the ended mode matches GameMode, it fires EventOnEnded if set and otherwise
 * finishes the action. Endings of other modes and the end data object are ignored.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions
{
    [ActionCategory("Deadline")]
    public class WaitGameModeEndAction : FsmStateAction
    {
        public GameModeType GameMode;
        public FsmEvent EventOnEnded;

        public override void OnEnter()
        {
            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);
        }

        public override void OnExit()
        {
            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);
        }

        private void OnGameModeEnded(GameModeType gameMode, GameModeEndedVO endVo)
        {
            if (gameMode == GameMode)
            {
                if (!FsmEvent.IsNullOrEmpty(EventOnEnded))
                {
                    Fsm.Event(EventOnEnded);
                }
                else
                {
                    Finish();
                }
            }
        }
    }
}
