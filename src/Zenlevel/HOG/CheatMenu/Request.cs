/*
 * Bundles a connection with a target game object, component and field name list.
 */
using System.Collections.Generic;

namespace Zenlevel.HOG.CheatMenu
{
    public struct Request
    {
        public UserConnection Connection;
        public string GameObject;
        public string Component;
        public List<string> Fields;
    }
}
