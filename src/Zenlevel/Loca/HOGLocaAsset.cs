using UnityEngine;

namespace Zenlevel.Loca
{
    /// <summary>
    /// One loca file as a bundle asset, named as the file: texts[i] is the text of ids[i].
    /// </summary>
    public class HOGLocaAsset : ScriptableObject
    {
        [SerializeField] private string[] ids;
        [SerializeField] private string[] texts;

        public string[] Ids { get { return this.ids; } }
        public string[] Texts { get { return this.texts; } }
    }
}
