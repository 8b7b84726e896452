/*
 * Base for actions that subscribe to something once per action instance. OnEnter calls the
 * subclass's Register only the first time and hooks Unregister to the destruction event of the
 * owner's StateMachineComponent. A second entry logs an error and skips registering, so looping
 * back into the state does not stack listeners.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    public abstract class ASignalRegisterAction : FsmStateAction
    {
        #region non SDK apis

        private bool alreadyRegistered;

        #endregion

        public override void OnEnter()
        {
            if (!alreadyRegistered)
            {
                Register();
                Owner.GetComponent<StateMachineComponent>().ComponentDestruction += OnDestroy;
                alreadyRegistered = true;
            }
            else
            {
                HogLog.LogError("This action already registered once! Aborting. Do you have a loop in your setup state?", LogChannel.Tutorial);
            }
            Finish();
        }

        public abstract void Register();
        public abstract void Unregister();

        private void OnDestroy()
        {
            if (alreadyRegistered)
            {
                Unregister();
            }
        }
    }
}
