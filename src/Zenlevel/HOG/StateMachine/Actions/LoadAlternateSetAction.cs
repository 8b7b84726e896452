/*
 * Instantiates the set into an FSM variable and places the copy at (9000, 9000, 9000), far from
 * the origin, then finishes immediately.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions {
    [ActionCategory("Deadline")]
    public class LoadAlternateSetAction : FsmStateAction {
        public FsmGameObject Set;
        public FsmGameObject VariableToStore;

        public override void OnEnter() {
            VariableToStore.Value = UnityEngine.Object.Instantiate(Set.Value as GameObject);
			VariableToStore.Value.transform.position = new Vector3(9000, 9000, 9000);
            Finish();
        }
    }
}
