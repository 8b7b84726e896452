// Stand-in for PlayMaker's Fsm and its graph (states, transitions, events): serializable data plus the runner that enters states, updates actions and follows transitions.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Internal;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class Fsm
    {
        public string StartState;
        public FsmState[] States = new FsmState[0];
        public FsmTransition[] GlobalTransitions = new FsmTransition[0];
        public List<NamedVariable> Variables = new List<NamedVariable>();

        [NonSerialized] private GameObject owner;
        [NonSerialized] private FsmState active, next;
        [NonSerialized] private bool bound, busy, finishedSent;

        public GameObject GameObject { get { return owner; } }
        public string GameObjectName { get { return owner.name; } }
        public string ActiveStateName { get { return active == null ? null : active.Name; } }

        /// <summary>Follows the global, else the active state's, transition on this event; inside an action call the switch waits for that call to return.</summary>
        public void Event(FsmEvent fsmEvent)
        {
            if (active == null || FsmEvent.IsNullOrEmpty(fsmEvent)) return;
            // Transitions are only looked up by event name, so any event named FINISHED also
            // counts as the finished event.
            FsmState to = Target(GlobalTransitions, fsmEvent) ?? Target(active.Transitions, fsmEvent);
            if (to == null) return;
            next = to;
            Run();
        }

        internal void Start(GameObject go)
        {
            owner = go;
            if (!bound) Bind();
            next = Array.Find(States, s => s.Name == StartState);
            Run();
        }

        internal void Stop()
        {
            FsmState s = active;
            active = next = null;
            if (s != null) foreach (FsmStateAction a in s.Actions) a.OnExit();
        }

        /// <summary>
        /// Only OnUpdate is driven each frame in this stub, whereas PlayMaker can also run
        /// fixed-update and late-update hooks for the actions that ask for them.
        /// </summary>
        internal void Update()
        {
            FsmState s = active;
            if (s == null || busy) return;
            busy = true;
            try
            {
                foreach (FsmStateAction a in s.Actions)
                {
                    if (a.finished) continue;
                    a.OnUpdate();
                    if (next != null || active != s) break;
                }
                CheckFinished(s);
            }
            finally { busy = false; }
            Run();
        }

        private void Run()
        {
            if (busy) return;
            busy = true;
            try
            {
                // This stub follows transitions with no cap, so states that keep sending each
                // other events loop here forever; PlayMaker stops such an FSM after a set number
                // of loops.
                while (next != null)
                {
                    FsmState s = next;
                    next = null;
                    if (active != null) foreach (FsmStateAction a in active.Actions) a.OnExit();
                    active = s;
                    finishedSent = false;
                    foreach (FsmStateAction a in s.Actions) a.finished = false;
                    foreach (FsmStateAction a in s.Actions)
                    {
                        a.OnEnter();
                        if (next != null || active != s) break;
                    }
                    CheckFinished(s);
                }
            }
            finally { busy = false; }
        }

        private void CheckFinished(FsmState s)
        {
            if (active != s || next != null || finishedSent || !Array.TrueForAll(s.Actions, a => a.finished)) return;
            finishedSent = true;
            Event(FsmEvent.Finished);
        }

        private FsmState Target(FsmTransition[] transitions, FsmEvent fsmEvent)
        {
            FsmTransition t = Array.Find(transitions, x => x.FsmEvent != null && x.FsmEvent.Name == fsmEvent.Name);
            return t == null ? null : Array.Find(States, s => s.Name == t.ToState);
        }

        /// <summary>Gives each action its Fsm and fills its variable fields; a named one becomes the Fsm's variable of that name (added on first use).</summary>
        private void Bind()
        {
            bound = true;
            foreach (FsmState s in States)
                foreach (FsmStateAction a in s.Actions)
                {
                    a.fsm = this;
                    foreach (FieldInfo f in SerializationRules.Fields(a.GetType()))
                    {
                        if (!typeof(NamedVariable).IsAssignableFrom(f.FieldType)) continue;
                        NamedVariable v = (NamedVariable)f.GetValue(a) ?? (NamedVariable)Activator.CreateInstance(f.FieldType);
                        if (!string.IsNullOrEmpty(v.Name))
                        {
                            // PlayMaker links a named field only to a variable declared on the
                            // FSM, while this stub adds the action's own object to Variables the
                            // first time a name appears.
                            NamedVariable shared = Variables.Find(x => x.Name == v.Name && x.GetType() == v.GetType());
                            if (shared == null) Variables.Add(v);
                            else v = shared;
                        }
                        ArrayEditorAttribute editor = f.GetCustomAttribute<ArrayEditorAttribute>();
                        if (editor != null) ((FsmArray)v).ElementType = editor.VariableType;
                        f.SetValue(a, v);
                    }
                }
        }
    }

    [Serializable]
    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];
        public FsmTransition[] Transitions = new FsmTransition[0];
    }

    [Serializable]
    public class FsmTransition
    {
        public FsmEvent FsmEvent;
        public string ToState;
    }

    [Serializable]
    public class FsmEvent
    {
        public static readonly FsmEvent Finished = new FsmEvent("FINISHED");

        public string Name;

        public FsmEvent() { }
        public FsmEvent(string name) { Name = name; }

        public static bool IsNullOrEmpty(FsmEvent fsmEvent) { return fsmEvent == null || string.IsNullOrEmpty(fsmEvent.Name); }
    }
}
