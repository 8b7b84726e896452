/*
 * Destroys the GameObject stored in an FSM variable and finishes. Unity's Object.Destroy acts at
 * the end of the frame, and the variable is not cleared.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions
{
    [ActionCategory("Deadline")]
    public class UnloadAlternateSetAction : FsmStateAction
    {
        public FsmGameObject StorageVariable;

        public override void OnEnter()
        {
            UnityEngine.Object.Destroy(StorageVariable.Value);
            Finish();
        }
    }
}
