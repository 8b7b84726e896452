/*
 * Sprite provider that returns the serialized fallbackSprite whenever the base name lookup yields
 * null, so a missing name still gets a sprite.
 */
using UnityEngine;

namespace Zenlevel.HOG.AssetProvider {
  [System.Serializable]
  public class YeOldeSpriteProvider : AAssetProvider<Sprite> {
    public const string ASSET_NAME = "SpriteProvider";

    [SerializeField]
    public Sprite fallbackSprite;

    public override Sprite GetAsset(string name) {
      Sprite sprite = base.GetAsset(name);
      if (null == sprite) {
        return fallbackSprite;
      }

      return sprite;
    }
  }
}
