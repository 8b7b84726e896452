using UnityEngine;

namespace Zenlevel.Loca
{
    /// <summary>
    /// Marks a string field that holds a loca id.
    /// </summary>
    public class LocalizationFieldAttribute : PropertyAttribute
    {
    }
}
