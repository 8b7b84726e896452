/*
 * Tutorial item that names the tutorial state machine to run, and optionally a chapter and beat
 * after which the tutorial counts as outdated. Its progress state is kept in the item's Quantity,
 * cast to and from TutorialState. GetTransaction overwrites that quantity with a new state instead
 * of adding to it.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.StateMachine;
using Zenlevel.HOG.Transactions;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
    public class Tutorial : Item
    {
        [ObjectName(typeof(TutorialStateMachineComponent))]
        [SerializeField]
        private string tutorialFSM;

        [SerializeField]
        [ForeignKey(typeof(Chapter))]
        private int outdateChapter = -1;

        [SerializeField]
        private int outdateBeat = -1;

        public string TutorialFsm
        {
            get { return tutorialFSM; }
            set { tutorialFSM = value; }
        }

        public bool IsOutdated
        {
            get { return TutorialIsOutdated(); }
        }

        public TutorialState State
        {
            get { return (TutorialState) Quantity; }
            set { this.Quantity = (int) value; }
        }

        public Transaction GetTransaction(TutorialState state)
        {
            var result = new Transaction();

            result.Overwrites.Add(new TransactionElement(Id, (int) state));
            return result;
        }

        /// <summary>
        /// Returns true only when both outdateChapter and outdateBeat are non-negative, the chapter
        /// resolves to an unlocked Chapter, and either the beat is 0 or HasAmount reports the
        /// player holds outdateBeat of the chapter item. For example, beat 3 checks for an amount
        /// of 3.
        /// </summary>
        private bool TutorialIsOutdated()
        {
            if (outdateChapter < 0 || outdateBeat < 0)
            {
                return false;
            }

            var chapter = Utils.GetItem(outdateChapter) as Chapter;

            if (chapter != null && chapter.IsUnlocked())
            {
                //if its a first chapter/beat overwrite
                if(outdateBeat == 0 || ModelManager.Instance.Player.HasAmount(outdateChapter, outdateBeat, PlayerInventoryType.Inventory))
                    return true;
            }

            return false;
        }
    }
}
