/*
 * Turns a PlayMaker state into a camera jump-back with an optional dolly. The inspector fields are
 * copied into a CamController.JumpAndDollyParams and sent with the duration on JumpAndDollySignal.
 * The state stays unfinished until JumpAndDollyDoneSignal arrives.
 */
using UnityEngine;
using HutongGames.PlayMaker;
namespace Zenlevel.HOG
{
    [ActionCategory("Deadline")]
    public class CameraJumpAndDollyAction : FsmStateAction
    {
        public float jumpBackDistance = 1f;
        public bool doDolly;
        public float dollyDistance = 1f;
        public float durationSecs = 1f;
        public bool originalCameraIsDollyTarget;

        public override void OnEnter()
        {
            var param = new CamController.JumpAndDollyParams();
            param.jumpBackDist = this.jumpBackDistance;
            param.doDolly = this.doDolly;
            param.dollyDist = this.dollyDistance;
            param.originalCameraIsDollyTarget = this.originalCameraIsDollyTarget;

            // The listener is added before dispatching so that a done signal raised during
            // Dispatch is not missed. The handler removes itself, so each entry into the state
            // listens only once.
            Messaging.Signals.Get<GameMode.JumpAndDollyDoneSignal>().AddListener(OnJumpOutThenDollyDone);
            Messaging.Signals.Get<GameMode.JumpAndDollySignal>().Dispatch(param, this.durationSecs);
        }

        private void OnJumpOutThenDollyDone()
        {
            // finish playmaker action when effects are done
            Messaging.Signals.Get<GameMode.JumpAndDollyDoneSignal>().RemoveListener(OnJumpOutThenDollyDone);
            Finish();
        }

    }
}
