using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component used for showing the energy packs. This is used for testing purporsed only.
/// </summary>
public class EnergyPackListComponent : MonoBehaviour
{
    /// <summary>
    /// The list scroll rect.
    /// </summary>
    [SerializeField]
    private Zenlevel.HOG.UI.ScrollRectManager listScrollRect;

    /// <summary>
    /// The template.
    /// </summary>
    [SerializeField]
    private CurrencyPackComponent template;

    /// <summary>
    /// The packs.
    /// </summary>
    private List<CurrencyPackComponent> packs;

    /// <summary>
    /// Refreshes the component.
    /// </summary>
    public void Refresh()
    {
        // The list is built only once, on the first Refresh; later calls only refresh the existing
        // entries, so packs added to the database afterwards never appear.
        if (this.packs != null)
        {
            for (int i = 0; i < this.packs.Count; i++)
            {
                this.packs[i].Refresh();
            }
        }
        else
        {
            this.packs = new List<CurrencyPackComponent>();
            var allItems = Zenlevel.HOG.Model.ModelManager.Instance.ItemDatabase.GetAllItemsOfType<Zenlevel.HOG.Inventory.Items.CurrencyPack>(Zenlevel.HOG.Inventory.ItemType.CurrencyPack);
            for (int i = 0; i < allItems.Count; i++)
            {
                // Only energy currency packs are listed.
                if (allItems[i].CurrencyType == Zenlevel.HOG.Inventory.Items.CurrencyType.Energy)
                {
                    var pack = Instantiate<CurrencyPackComponent>(this.template);
                    // The false argument keeps the template's local layout instead of its world
                    // position.
                    pack.transform.SetParent(this.listScrollRect.ScrollRect.content, false);
                    pack.SetCurrencyPack(allItems[i]);
                    this.packs.Add(pack);
                }
            }

        }
    }
}
