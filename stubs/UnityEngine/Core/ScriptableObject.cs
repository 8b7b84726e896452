// Stand-in for Unity's UnityEngine.ScriptableObject: a data object outside any scene.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Internal.SerializationRules.New(typeof(T));
            so.name = "";
            Internal.SerializationRules.FillNulls(so);
            EngineLoop.Call(so, "Awake");
            EngineLoop.Call(so, "OnEnable");
            return so;
        }
    }
}
