// Stand-in for FMODUnity.RuntimeManager.LoadBank(TextAsset): the asset's text is the bank.
using UnityEngine;

namespace FMODUnity
{
    public static partial class RuntimeManager
    {
        public static void LoadBank(TextAsset asset, bool loadSamples = false)
        {
            studioSystem.Load(asset.name, asset.text);
        }
    }
}
