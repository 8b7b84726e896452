/*
 * Item subtype that adds no data or behavior to Item.
 */
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Inventory.Items
{
    public class Notification : Item
    {
        public Notification()
        {

        }
    }
}
