/*
 * Cheat menu item whose button methods, each labelled with a CheatMenu.Button attribute, inspect
 * or change the current player's profile. They reach shared game state through ASingleton
 * instances: ModelManager for the player and item database, ConfigManager for configuration, and
 * TransactionManager to apply changes. Apart from the erase button, which clears the player
 * directly, every method that changes the profile builds one Transaction of credits, debits or
 * overwrites and passes it to AttemptTransaction once. The two dump buttons only read the profile:
 * one writes it to the debug log, the other opens a mailto link carrying a JSON copy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Zenlevel.HOG;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using UnityEngine;

public class DebugPlayerProfile : CheatMenu.Item
{
    #region Public Functions

    [CheatMenu.Button("Erase Player Profile")]
    public void EraseProfile()
    {
        // Clear runs before Quit, so the profile is emptied first; in the Unity editor
        // Application.Quit is ignored, so the session carries on with the cleared player.
        Zenlevel.HOG.ASingleton<ModelManager>.Instance.Player.Clear();
        Application.Quit();
    }

    [CheatMenu.Button("Dump Player Profile")]
    public void DumpPlayerInventory()
    {
        // The profile data is private, so reflection reads it from an instance field named exactly
        // data; if that field is renamed, GetField returns null and the GetValue call below
        // throws.
        FieldInfo field = Zenlevel.HOG.ASingleton<ModelManager>.Instance.Player.GetType().GetField(
          "data", BindingFlags.Instance | BindingFlags.NonPublic);

        // The as cast yields null instead of throwing when the field holds another type, and
        // data.Inventories would then throw.
        PlayerProfileData data = field.GetValue(Zenlevel.HOG.ASingleton<ModelManager>.Instance.Player) as PlayerProfileData;
        List<PlayerInventory> inventories = data.Inventories;

        StringBuilder sb = new StringBuilder();
        sb.Append(string.Format("Version :{0}\n", data.V));
        sb.Append(string.Format("Pid :{0}\n", data.Pid));

        sb.Append(string.Format("Pts :{0}\n", data.Pts));

        sb.Append("Player Inventories\n");

        for (int i = 0; i < inventories.Count; ++i)
        {
            // Each list index is printed as a PlayerInventoryType, so the list order has to match
            // the enum values: index 0 prints the member whose value is 0.
            sb.Append(string.Format("{0}\n", (PlayerInventoryType)i));
            foreach (PlayerProfileItem inventory in inventories[i].Items)
            {
                sb.Append(inventory.ToString());
                sb.Append("\n");
            }
        }

        sb.Append("Transactions\n");
        foreach (TransactionStep transaction in data.PndTrns)
        {
            sb.Append(transaction.ToString());
            sb.Append("\n");
        }

        // The whole dump goes out as a single Debug-level log entry, not one entry per line.
        Zenlevel.Logging.HogLog.Log(sb.ToString(), Zenlevel.Logging.LogLevel.Debug);
    }

    [CheatMenu.Button("Email Profile Dump")]
    public void DumpProfileEmail()
    {
        string msg = string.Empty;

        // The dump works on a copy of the profile data; a null copy or one without items leaves
        // msg empty.
        PlayerProfileData ppData = Zenlevel.HOG.ASingleton<ModelManager>.Instance.Player.GetPlayerProfileDataCopy(false);
        if (ppData != null && ppData.HasItems())
        {
            msg += JsonUtility.ToJson(ppData);
            Debug.LogWarning("[Profile Dump] Dumped PlayerProfileData copied to the clipboard.");
        }
        else
        {
            Debug.LogWarning("[Profile Dump] The curent Player Profile is either corrupt or has no items in it!");
        }

        string subject = string.Format("HOG Player Profile Dump: {0} - {1} (Player: {2}, v {3})", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString(), Zenlevel.HOG.ASingleton<ModelManager>.Instance.Player.PlayerId, Zenlevel.HOG.ASingleton<HOGBootstrap>.Instance.GameConfig.Version);

        // The body is URL-escaped before %0A%0A is appended, so those two encoded line feeds are
        // not escaped a second time; with an empty dump the body is just the two line feeds.
        msg = Utils.EscapeURL(msg) + "%0A%0A";

        // Opening a mailto URL hands the message to the device's mail client; the recipient comes
        // from the debug config, and the subject is escaped separately.
        Application.OpenURL(string.Format(
          "mailto:{0}?subject={1}&body={2}",
          Zenlevel.HOG.ASingleton<ConfigManager>.Instance.DebugConfig.DebugEmail,
          Utils.EscapeURL(subject),
          msg));
    }

    [CheatMenu.Button("Storybeat up")]
    public void StorybeatUp()
    {
        Zenlevel.HOG.Transactions.Transaction trans = new Zenlevel.HOG.Transactions.Transaction();

        StoryBeat activeBeatConfig, lastStoryBeatConfig;
        StoryBeat nextStoryBeat = null, activeStoryBeat = null;

        // The chapter object returned from the config is then replaced, through the out argument,
        // by the player's inventory copy, and that copy's Quantity is used as the index of the
        // current beat.
        Chapter activeChapter = ChaptersConfig.GetLatestUnlockedChapter(out activeBeatConfig);
        ASingleton<ModelManager>.Instance.Player.TryGetItem(activeChapter.Id, out activeChapter, PlayerInventoryType.Inventory);

        // Example: for a chapter with 4 beats and Quantity 2, lastStoryBeatConfig is the beat at
        // index 3 and activeStoryBeat the beat at index 2.
        activeChapter.TryGetStoryBeatConfigByIndex(activeChapter.StoryBeatCount - 1, out lastStoryBeatConfig);
        activeChapter.TryGetStoryBeatConfigByIndex((int)activeChapter.Quantity, out activeStoryBeat);
        activeChapter.TryGetStoryBeatConfigByIndex((int)activeChapter.Quantity + 1, out nextStoryBeat);

        // Three cases follow. On the last beat, the next chapter's unlock item is credited. When
        // the beat at Quantity is not the config's active beat, that beat's unlock item is
        // credited. Otherwise the chapter item itself is credited 1.
        if (activeBeatConfig == lastStoryBeatConfig)
        {
            // Grab the next chapter to unlock
            Chapter nextChapter = null;

            Zenlevel.HOG.Config.ChapterListConfig chaptersConfig = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters;
            for (int i = 0; i < chaptersConfig.Count; i++)
            {
                // The i + 1 < Count test stops at the final chapter and leaves nextChapter null,
                // so the transaction is then attempted with no elements.
                if (activeChapter == chaptersConfig[i].Chapter && i + 1 < chaptersConfig.Count)
                {
                    nextChapter = chaptersConfig[i + 1].Chapter;
                    break;
                }
            }

            if (nextChapter != null)
            {
                trans.Credits.Add(new TransactionElement(nextChapter.UnlockedByItemId, 1));
            }
        }
        else if (activeStoryBeat != activeBeatConfig)
        {
            // lest move from <unlocked, locked> to <beatX, locked> 
            trans.Credits.Add(new TransactionElement(activeStoryBeat.UnlockedByItemId, 1));
        }
        else
        {
            // lest move from <beatX, locked> to <unlocked, unlocked>
            trans.Credits.Add(new TransactionElement(activeChapter.Id, 1));
        }

        // At most one element is ever added, so each press advances by one step at most.
        ASingleton<TransactionManager>.Instance.AttemptTransaction(trans);
    }

    [CheatMenu.Button("Storybeat down")]
    public void StorybeatDown()
    {
        Zenlevel.HOG.Transactions.Transaction trans = new Zenlevel.HOG.Transactions.Transaction();

        StoryBeat activeBeatConfig, firstStoryBeatConfig;
        StoryBeat activeStoryBeat;
        Chapter activeChapter = ChaptersConfig.GetLatestUnlockedChapter(out activeBeatConfig);

        ASingleton<ModelManager>.Instance.Player.TryGetItem(activeChapter.Id, out activeChapter, PlayerInventoryType.Inventory);

        activeChapter.TryGetStoryBeatConfigByIndex(0, out firstStoryBeatConfig);
        activeChapter.TryGetStoryBeatConfigByIndex((int)activeChapter.Quantity, out activeStoryBeat);

        // This mirrors StorybeatUp with index 0 as the boundary; both reset branches overwrite a
        // value with 0, so pressing again in the same state sets the same value again.
        if (activeBeatConfig == firstStoryBeatConfig)
        {
            // beat0 unlocked -> beat0 in progress
            trans.Overwrites.Add(new TransactionElement(activeChapter.UnlockedByItemId, 0)); // reset the released-state; as the shown-at-start beat is now inactive
        }
        else if (activeStoryBeat == activeBeatConfig)
        {
            // beatX current -> beatX in progress
            trans.Overwrites.Add(new TransactionElement(activeStoryBeat.UnlockedByItemId, 0));  // reset the unlocked-state while we are at it
        }
        else
        {
            // beatX in progress -> beatX current
            trans.Debits.Add(new TransactionElement(activeChapter.Id, 1));
        }

        Zenlevel.HOG.ASingleton<TransactionManager>.Instance.AttemptTransaction(trans);
    }

    [CheatMenu.Button("Unlock all chapters")]
    public void UnlockAllChapters()
    {
        Zenlevel.HOG.Transactions.Transaction trans = new Zenlevel.HOG.Transactions.Transaction();
        var chapterList = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Chapter>(ItemType.Chapter);
        for (int i = 0; i < chapterList.Count; ++i)
        {
            // An UnlockedByItemId of -1 marks a chapter without an unlock item, and such chapters
            // are skipped. Credits add to the current values, so pressing twice credits each
            // unlock item twice.
            if (chapterList[i].UnlockedByItemId != -1)
                trans.Credits.Add(new TransactionElement(chapterList[i].UnlockedByItemId, 1));
        }

        ASingleton<TransactionManager>.Instance.AttemptTransaction(trans);
    }

    [CheatMenu.Button("Unlock all chapters and Beats")]
    public void UnlockAllChaptersAndBeats()
    {
        Zenlevel.HOG.Transactions.Transaction trans = new Zenlevel.HOG.Transactions.Transaction();
        var chapterList = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Chapter>(ItemType.Chapter);
        for (int i = 0; i < chapterList.Count; ++i)
        {
            // Here Overwrites set every chapter and beat unlock to exactly 1, so repeated presses
            // give the same result.
            if (chapterList[i].UnlockedByItemId != -1)
                trans.Overwrites.Add(new TransactionElement(chapterList[i].UnlockedByItemId, 1));

            for (int j = 0; j < chapterList[i].StoryBeats.Count; ++j)
            {
                if (chapterList[i].StoryBeats[j].UnlockedByItemId != -1)
                    trans.Overwrites.Add(new TransactionElement(chapterList[i].StoryBeats[j].UnlockedByItemId, 1));
            }
            
            // The chapter's own value is set to its beat count, for example 4 for a 4-beat
            // chapter, one past the last beat index 3.
            trans.Overwrites.Add(new TransactionElement(chapterList[i].Id, chapterList[i].StoryBeatCount));
        }

        ASingleton<TransactionManager>.Instance.AttemptTransaction(trans);
    }
    
    [CheatMenu.Button("Finish Tutorial")]
    public void FinishTutorial()
    {
        Zenlevel.HOG.Transactions.Transaction trans = new Zenlevel.HOG.Transactions.Transaction();
        var tutorials = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Tutorial>(ItemType.Tutorial);
        for (int i = 0; i < tutorials.Count; ++i)
        {
            // Each tutorial's item value is overwritten with the numeric value of
            // TutorialState.Finished.
            trans.Overwrites.Add(new TransactionElement(tutorials[i].Id, (int)TutorialState.Finished));
        }

        ASingleton<TransactionManager>.Instance.AttemptTransaction(trans);

        // The flush signal is dispatched with true only after the transaction has been attempted.
        Zenlevel.HOG.Messaging.Signals.Get<Zenlevel.HOG.TutorialSystem.FlushTutorialSystemSignal>().Dispatch(true);
    }

    #endregion Public Functions
}
