/*
 * Rebuilds a layout group of loot previews. Every current child is destroyed, then one prefab
 * instance is added per loot entry and given that loot's preview sprite. A null list leaves the
 * box empty.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;
using UnityEngine.UI;

public class LootBoxComponent : MonoBehaviour {
    [SerializeField] private LootComponent itemPrefab;
    [SerializeField] private LayoutGroup box;

    public void SetLootFound(IList<Loot> loots)
    {
        foreach (Transform item in box.transform)
        {
            Destroy(item.gameObject);
        }

        if (loots != null) {
            for (int i = 0; i < loots.Count; ++i) {
                var lootItem = Instantiate(itemPrefab);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position.
                lootItem.transform.SetParent(box.transform, false);
                Zenlevel.HOG.SpriteProviderUtils.LoadSprite(lootItem.Image, loots[i].Preview);
            }
        }
    }
}
