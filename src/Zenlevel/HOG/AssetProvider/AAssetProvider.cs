using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.AssetProvider {
  /// <summary>
  /// Base for asset providers. Each asset provider ships with an array of assets,
  /// intended to be shipped as part of an asset bundle. The provider provides these
  /// assets per their name, as said name might be changed based on some indexing.
  /// </summary>
  public abstract class AAssetProvider<T> : ASingleton <AAssetProvider<T> > where T: Object {
    public const string BUNDLE_NAME = "asset_providers";

    [SerializeField]
    private T[] assets;
    protected readonly Dictionary<string, T> cache = new Dictionary<string, T>();

    protected AAssetProvider() { }

    /// <summary>
    /// Must run before GetAsset, or every lookup misses. Duplicate names keep the asset that comes
    /// last in the array. A null entry in the array throws on its name.
    /// </summary>
    public void Initialize() {
      for (int i = 0; i < assets.Length; ++i) {
        Object asset = assets[i];
        cache[asset.name] = (T) asset;
      }
    }

    /// <summary>
    /// Returns null when the name was never cached. Subclasses may replace the miss with a
    /// fallback.
    /// </summary>
    public virtual T GetAsset(string name) {
      T asset;
      if (cache.TryGetValue(name, out asset)) {
        return asset;
      }

      return null;
    }
  }
}
