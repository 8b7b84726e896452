/*
 * Declares quest signal types: most carry a Quest, the state-change pair also carries QuestState
 * flags, and PlayerClickedClaimQuestSignal carries nothing.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Quests
{
    public class MarkQuestAsActiveSignal : ASignal<Quest>
    {
    }

    public class MarkQuestAsClaimableSignal : ASignal<Quest>
    {
    }

    public class PlayerClickedClaimQuestSignal : ASignal
    {
    }

    public class ClaimQuestSignal : ASignal<Quest>
    { 
    }

    public class QuestStateSetSignal : ASignal<Quest, QuestState>
    {
    }

    public class QuestStateUnsetSignal : ASignal<Quest, QuestState>
    {
    }
}
