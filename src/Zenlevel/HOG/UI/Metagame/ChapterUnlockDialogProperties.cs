/*
 * Read-only dialog data holding the Unlock to present and the chapter number used in the title; it
 * passes false to the DialogProperties base constructor.
 */
using Zenlevel.HOG.Inventory.Items;
using System;


namespace Zenlevel.HOG.UI.Metagame {
    [Serializable]
    public class ChapterUnlockDialogProperties : DialogProperties {
        public readonly Unlock Unlock;
        public readonly int ChapterNumber;

        public ChapterUnlockDialogProperties(Unlock unlock, int chapterNumber) : base(false) {
            Unlock = unlock;
            ChapterNumber = chapterNumber;
        }
    }
}
