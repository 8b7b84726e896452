/*
 * A Unity property attribute that carries no data and only marks a field.
 */
using UnityEngine;

namespace Zenlevel.HOG
{
    public class EnumFlagsAttribute : PropertyAttribute
    {
        public EnumFlagsAttribute()
        {
        }
    }
}
