// Stand-in for Unity's UnityEngine.MonoBehaviour: a script component whose lifecycle methods EngineLoop calls, running coroutines.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;

        /// <summary>Runs the routine at once up to its first yield, then on the player loop; no handle (null) for a routine that has already ended.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(co);
            co.Step();
            return co.done ? null : co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in EngineLoop.coroutines.Where(c => c.owner == this && c.root == routine)) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in EngineLoop.coroutines.Where(c => c.owner == this)) co.done = true;
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
