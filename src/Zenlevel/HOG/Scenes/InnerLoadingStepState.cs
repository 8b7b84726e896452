/*
 * Internal loading step names for manifest, scene and dependency loading, plus done.
 */
using UnityEngine;

using Zenlevel.AssetBundle;

namespace Zenlevel.HOG.Scenes
{
    internal enum InnerLoadingStepState
    {
        None,
        LoadingManifest,
        LoadingScene,
        LoadingDependencies,
        Done
    }
}
