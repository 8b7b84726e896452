/*
 * Instantiates the configured set, stores the copy in an FSM variable and moves it to the position
 * of a root object found by name. It then deactivates every scene object named in ObjectsToHide.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions {
    [ActionCategory("Deadline")]
    public class EndgameCutsceneAction : FsmStateAction {
        public FsmGameObject Set;
        public FsmGameObject VariableToStore;
        public FsmString RootObject;


        [ArrayEditor(VariableType.String)]
        public FsmArray ObjectsToHide;

        public override void OnEnter() {
            VariableToStore.Value = UnityEngine.Object.Instantiate(Set.Value as GameObject);
            GameObject gameRoot = GameObject.Find(RootObject.Value);


            VariableToStore.Value.transform.position = gameRoot.transform.position;

            foreach(string str in ObjectsToHide.stringValues) {
                // GameObject.Find searches only active objects, so each name must match an object
                // that is active when the state is entered.
                GameObject tobehidden = GameObject.Find(str);
                tobehidden.SetActive(false);
            }

            Finish();
        }
    }
}
