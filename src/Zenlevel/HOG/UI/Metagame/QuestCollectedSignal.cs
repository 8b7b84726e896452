/*
 * Signal carrying a Quest, dispatched when a quest's rewards are claimed.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.UI.Metagame
{
	public class QuestCollectedSignal : ASignal<Quest>{}
}
