// Stand-in for Unity's Animator, AnimatorStateInfo and StateMachineBehaviour: the parameters a controller would read, held as state (no state graph is built or run).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        /// <summary>The parameter's id: a hash of its name (stable while the program runs).</summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(StringToHash(name), out value) && value;
        }

        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }

        /// <summary>Stays set until a transition would use it; none runs here.</summary>
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id) { bools[id] = true; }
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
