/*
 * Listens for the signal identified by SignalHash and turns each dispatch into the OnSignal FSM
 * event. The base class registers the listener once on first entry and removes it when the owning
 * state machine component is destroyed.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class RegisterToSignalAction : ASignalRegisterAction
    {
        private bool alreadyRegistered;

        public FsmEvent OnSignal;

        public string SignalHash;

        public override void Register()
        {
            Signals.AddListenerToHash(SignalHash, OnSignalDispatched);
        }

        public override void Unregister()
        {
            Signals.RemoveListenerFromHash(SignalHash, OnSignalDispatched);
        }

        private void OnSignalDispatched()
        {
            Fsm.Event(OnSignal);
        }
    }
}
