/*
 * PlayMaker action that dispatches SetCameraXYSignal with the x and y fields and finishes
 * immediately.
 */
using UnityEngine;
using HutongGames.PlayMaker;
namespace Zenlevel.HOG
{
    [ActionCategory("Deadline")]
    public class SetCameraAction : FsmStateAction
    {
        public float x;
        public float y;

        public override void OnEnter()
        {
            Messaging.Signals.Get<GameMode.SetCameraXYSignal>().Dispatch(x, y);
            Finish();
        }
    }
}
