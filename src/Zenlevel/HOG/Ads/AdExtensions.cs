/*
 * Finds an ad feature's placement id: its config entry gives a paying or non-paying item id,
 * chosen by the player's status, and that item's AdToken holds the id; a failed lookup returns an
 * empty string.
 */
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Ads {
  public static class AdExtensions {
    public static string GetPlacementId(this AdFeature feature) {
      AdRestrictionConfigEntry configEntry;
      if (ASingleton<ConfigManager>.Instance.AdConfig.TryGetConfigByFeature(feature, out configEntry)) {
        int itemId = Model.ModelManager.Instance.Player.IsPayUser ?
          configEntry.PayingUserItemId :
          configEntry.NonPayingUserItemId;

        AdToken token;
        if (Model.ModelManager.Instance.ItemDatabase.TryGetItemById(itemId, out token)) {
          return token.PlacementId;
        }
      }

      return string.Empty;
    }
  }
}
