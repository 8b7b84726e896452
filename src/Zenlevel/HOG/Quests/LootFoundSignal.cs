/*
 * Declares a loot-found signal type whose payload is a HiddenObject and a Loot.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.GameMode;

namespace Zenlevel.HOG.Quests
{
    public class LootFoundSignal : ASignal<HiddenObject, Loot>
    {
    }
}
