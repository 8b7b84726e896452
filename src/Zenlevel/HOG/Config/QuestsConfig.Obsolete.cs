/*
 * Deprecated asset type that holds only a default loading-screen configuration. Its Obsolete
 * attribute makes every use raise a compiler warning.
 */
using System;
using UnityEngine;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Config
{
    [Obsolete("Migrate to shops or dialogues to work with local configs")]
    [CreateAssetMenu]
    public class QuestsConfig : ScriptableObject
    {
        public Zenlevel.HOG.UI.SceneLoader.ALoadingScreenConfig DefaultLoadingConfig;
    }

}
