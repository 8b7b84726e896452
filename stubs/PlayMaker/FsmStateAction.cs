// Stand-in for PlayMaker's FsmStateAction: the base of the actions a state runs (OnEnter, OnUpdate until Finish, OnExit).
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmStateAction
    {
        [NonSerialized] internal Fsm fsm;
        [NonSerialized] internal bool finished;

        public Fsm Fsm { get { return fsm; } }
        public GameObject Owner { get { return fsm.GameObject; } }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        /// <summary>Marks the action done; the state sends FINISHED once all its actions are.</summary>
        public void Finish() { finished = true; }
    }
}
