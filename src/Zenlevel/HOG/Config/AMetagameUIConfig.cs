/*
 * Shared base for UI config assets, holding a serialized id and display name that subclasses set
 * and callers read through read-only properties.
 */
using UnityEngine;


namespace Zenlevel.HOG.Config
{
    public abstract class AMetagameUIConfig : ScriptableObject
    {
        [SerializeField]
        protected string id;

        [SerializeField]
        protected string displayName;

        public string Id
        {
            get { return this.id; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
        }
    }
}
