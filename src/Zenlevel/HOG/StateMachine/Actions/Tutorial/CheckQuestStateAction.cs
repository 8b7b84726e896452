/*
 * Looks up the Quest item by id in the item database. It sends IsEqual when the quest has
 * QuestState active and IsNotEqual otherwise; with EveryFrame set, the check repeats each update.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.Logging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Checks the state of the quest
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CheckQuestStateAction : FsmStateAction
    {
        public FsmInt Quest = -1;

        public QuestState QuestState;

        public FsmEvent IsEqual;
        public FsmEvent IsNotEqual;

        public FsmBool EveryFrame;

        private Quest quest;

        public override void OnEnter()
        {
            Check();

            if (!EveryFrame.Value)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            Check();
        }

        private void Check()
        {
            // The quest is fetched again on every check rather than reused. If the id is not
            // found, an error is logged and the action finishes without sending either event, so
            // the state moves on only through its other transitions.
            if (!ModelManager.Instance.ItemDatabase.TryGetItemById(Quest.Value, out quest))
            {
                HogLog.LogError("[CheckQuestStateAction] Quest not found!", LogChannel.Tutorial);
                Finish();
                return;
            }

            if (quest.HasStateActive(QuestState))
            {
                Fsm.Event(IsEqual);
            }
            else
            {
                Fsm.Event(IsNotEqual);
            }
        }
    }
}
