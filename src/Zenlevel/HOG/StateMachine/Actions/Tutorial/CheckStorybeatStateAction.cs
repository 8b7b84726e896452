/*
 * Resolves a story beat from a Chapter item and a beat index, then sends IsUnlocked or IsLocked
 * depending on whether the player owns the beat's unlocking item. The beat is looked up once and
 * cached in targetBeat. Each later check, including per-frame checks when EveryFrame is set, only
 * tests the inventory.
 */
using Zenlevel.HOG.Profile;
using HutongGames.PlayMaker;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.Logging;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Checks a storybeat state (available to the user or not)
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CheckStorybeatStateAction : FsmStateAction
    {
        public FsmInt BeatNumber;

        public FsmBool EveryFrame;

        public FsmEvent IsUnlocked;
        public FsmEvent IsLocked;
        public int ChapterItem = -1;

        private StoryBeat targetBeat;

        public override void OnEnter()
        {
            Check();

            if (!EveryFrame.Value)
            {
                Finish();
            }
        }

        private void Check()
        {
            // While the lookup fails nothing is cached. An error is logged and the action finishes
            // without sending an event.
            if (targetBeat == null)
            {
                Chapter chapterItem;
                if (!ModelManager.Instance.ItemDatabase.TryGetItemById(ChapterItem, out chapterItem))
                {
                    HogLog.LogError("[CheckStorybeatStateAction] Chapter not found!", LogChannel.Tutorial);
                    Finish();
                    return;
                }

                if (!chapterItem.TryGetStoryBeatConfigByIndex(BeatNumber.Value, out targetBeat))
                {
                    HogLog.LogError("[CheckStorybeatStateAction] Beat not found!", LogChannel.Tutorial);
                    Finish();
                    return;
                }
            }

            // A beat whose UnlockedByItemId is -1 needs no item and always counts as unlocked. Any
            // other id is checked in the player's main inventory: if id 42 is held the action
            // sends IsUnlocked, otherwise IsLocked.
            if (targetBeat.UnlockedByItemId == -1)
            {
                Fsm.Event(IsUnlocked);
            }
            else
            {
                Fsm.Event(ModelManager.Instance.Player.HasItem(targetBeat.UnlockedByItemId, PlayerInventoryType.Inventory)
                    ? IsUnlocked
                    : IsLocked);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            Check();
        }
    }
}
