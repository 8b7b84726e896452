/*
 * Compares the name of Unity's active scene with SceneName and sends IsScene on a match or
 * IsNotScene otherwise. The check runs once on entering the state; when EveryFrame is set the
 * action keeps running and OnUpdate repeats it, so the event is sent again each frame until the
 * state is left.
 */
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions
{
    /// <summary>
    /// Checks the current scene loaded.
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CheckCurrentSceneAction : FsmStateAction
    {
        public FsmString SceneName;

        public FsmEvent IsScene;
        public FsmEvent IsNotScene;
        
        public FsmBool EveryFrame;

        public override void OnEnter()
        {
            CheckCurrentScene();

            if (!EveryFrame.Value)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            CheckCurrentScene();
        }

        private void CheckCurrentScene()
        {
            // String.Equals is an ordinal, case-sensitive match, so "Level1" and "level1" count as
            // different scenes.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(SceneName.Value))
            {
                Fsm.Event(IsScene);
            }
            else
            {
                Fsm.Event(IsNotScene);
            }
        }
    }
}
