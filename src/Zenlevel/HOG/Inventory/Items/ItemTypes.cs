/*
 * Defines item kinds and small serialized entries for the item database, most of them
 * inspector-filled fields behind read-only properties. Chapter links to its StoryBeat list and,
 * through each beat's location id, to Location items in the ModelManager database, which it uses
 * to pick its background. CurrencyPack and CurrencyTypeExtensions work together: spending a pack
 * credits the Wallet that the extension finds for the pack's CurrencyType. That wallet lookup is
 * cached on first use, so it must not run before ModelManager has loaded the item database.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using UnityEngine;
using Zenlevel.HOG.GameMode;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;

namespace Zenlevel.HOG.Inventory.Items
{
    /// <summary> Pair of an item id and a value.</summary>
    [Serializable]
    public class ItemValue : AReorderableListEntry
    {
        /// <summary> Item </summary>
        [SerializeField] [ForeignKey(typeof(Item))] private int item;
        
        /// <summary> Value </summary>
        [SerializeField] private int value;       
        
        public ItemValue(int itemId, int itemValue)
        {
            item = itemId;
            value = itemValue;
        }

        public int Item { get { return item; } set { item = value; } }

        public int Value { get { return value; } set { this.value = value; } }
    }

    [Serializable]
    public class ReorderableListValue : ReorderableList<ItemValue>
    {
    }

    /// <summary>
    /// Read-only data: cap and placement id come only from serialized values.
    /// </summary>
    public class AdToken : Item
    {
        /// <summary>
        /// Cap is a float here, unlike the int cap of Hint.
        /// </summary>
        [SerializeField] private float cap;
        [SerializeField] private string placementId;

        public float Cap
        {
            get
            {
                return cap;
            }
        }

        public string PlacementId
        {
            get
            {
                return placementId;
            }
        }
    }

    public class Booster : Item, IUnlockable, IPurchasable
    {
        /// <summary>
        /// Pairs item ids with amounts through ItemValue entries.
        /// </summary>
        [SerializeField] private ReorderableListValue costs;
        [SerializeField] private float multiplier;
        [SerializeField] private BoosterType boosterType;
        /// <summary>
        /// Stays -1 unless an Unlock item is assigned in the inspector.
        /// </summary>
        [SerializeField] [ForeignKey(typeof(Unlock))] private int unlockItem = -1;

        public int UnlockedByItemId
        {
            get { return unlockItem; }
        }

        /// <summary> The list of Costs </summary>
        public ReorderableListValue Costs
        {
            get { return costs; }
        }

        /// <summary> The multiplier of the Boost"<see cref="Zenlevel.HOG.Inventory.Items.Booster"/> </summary>
        public float Multiplier
        {
            get { return multiplier; }
        }

        /// <summary> The type of the Boost"<see cref="Zenlevel.HOG.Inventory.Items.Booster"/> </summary>
        public BoosterType BoosterType
        {
            get { return boosterType; }
        }
    }

    public class Chapter : Item, IUnlockable
    {
        [SerializeField] private ReorderableListStoryBeat storyBeats;
        [SerializeField] [ForeignKey(typeof(Unlock))] private int unlockItem = -1;

        /// <summary>
        /// Gives the item its id and name; the story beat list and the unlock id keep their field
        /// defaults.
        /// </summary>
        public Chapter(int id, string name) : base(ItemType.Chapter)
        {
            Id = id;
            ItemName = name;
        }

        public int UnlockedByItemId
        {
            get { return unlockItem; }
        }

        public bool IsAvailable
        {
            // IsUnlocked is reached through the IUnlockable view of this chapter.
            get { return((IUnlockable)this).IsUnlocked(); }
        }

        public ReorderableListStoryBeat StoryBeats
        {
            get { return storyBeats; }
        }

        public string BackgroundImage
        {
            get
            {
                // The chapter's Quantity, cast to int, is read as the index of the current story
                // beat: with Quantity 2, the background is the BGImage of beat 2's Location.
                string prefabName = GetStoryBeatBGPrefab((int)Quantity);
                if (prefabName != null)
                {
                    return prefabName;
                }

                // Used when the index is out of range or the beat's location id finds no Location
                // in the database.
                return Utils.GetSpriteName(this, "bg");
            }
        }

        public int StoryBeatCount
        {
            // Counts serialized beats, so the last index BackgroundImage can resolve is
            // StoryBeatCount - 1.
            get { return storyBeats.Count; }
        }

        public string GetStoryBeatBGPrefab(int storyBeatIndex)
        {
            StoryBeat storyBeat;
            Location location;
            // Both steps must succeed; if either fails, the result is null, which BackgroundImage
            // takes as the cue to fall back.
            if (TryGetStoryBeatConfigByIndex(storyBeatIndex, out storyBeat) && ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(storyBeat.LocationId, out location))
            {
                return location.BGImage;
            }

            return null;
        }

        /// <summary>
        /// An index equal to the count, such as a Quantity past the last beat, returns false.
        /// </summary>
        public bool TryGetStoryBeatConfigByIndex(int index, out StoryBeat storyBeat)
        {
            // Both bounds are checked before the list indexer is reached.
            if (index >= 0 && index < storyBeats.Count)
            {
                storyBeat = storyBeats[index];
                return true;
            }
            storyBeat = null;
            return false;
        }
    }

    /// <summary> A story beat of a chapter.</summary>
    [Serializable]
    public class StoryBeat : AReorderableListEntry, IUnlockable
    {
        /// <summary> Location </summary>
        [SerializeField] [ForeignKey(typeof(Location))] private int location;

        /// <summary> Story FSM file name </summary>
        [SerializeField] [ObjectName(typeof(StateMachine.StateMachineComponent))] private string storyFSM;

        /// <summary> Unlock item FSM file name </summary>
        [SerializeField] [ObjectName(typeof(StateMachine.StateMachineComponent))] private string unlockFSM;

        /// <summary> Score </summary>
        [SerializeField] private int score;

        /// <summary> The unlock item </summary>
        [SerializeField] [ForeignKey(typeof(Unlock))] private int isUnlockedBy = -1;

        /// <summary> The score </summary>
        public int Score { get { return score; } }

        /// <summary> Location ID </summary>
        public int LocationId { get { return location; } }

        /// <summary> Non-serializable; get from database, do not cache (as assets change on runtime!) </summary>
        public string SceneName { get { Location l; return ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(location, out l) ? l.GetSceneName() : null; } }

        /// <summary> Used for loading the story master file. </summary>
        public string StoryFSMAssetName { get { return storyFSM; } }

        /// <summary> Used for loading the skip master file. </summary>
        public string UnlockFSMAssetName { get { return unlockFSM; } }

        /// <summary>
        /// The Unlock id that IUnlockable reads for this beat; it is -1 when none is set.
        /// </summary>
        public int UnlockedByItemId
        {
            get { return isUnlockedBy; }
        }
    }

    [Serializable]
    public class ReorderableListStoryBeat : ReorderableList<StoryBeat> { }

    [Serializable]
    public class CurrencyPack : Item
    {
        /// <summary> The type of currency offered (gold, gems, ...).</summary>
        public CurrencyType CurrencyType;

        /// <summary> The amount of currencies offered.</summary>
        public int PackQuantity;

        /// <summary>
        /// Copies every field of the template, PackQuantity included.
        /// </summary>
        public CurrencyPack(CurrencyPack template)
        {
            // Copies each field the template exposes, so the new pack stands for the same item id
            // and currency.
            Type = template.Type;
            CurrencyType = template.CurrencyType;
            PackQuantity = template.PackQuantity;
            Id = template.Id;
            Quantity = template.Quantity;
            ItemName = template.ItemName;
        }

        /// <summary>
        /// One transaction debits one of this pack and credits PackQuantity of the Wallet mapped to
        /// CurrencyType, and the result is whatever AttemptTransaction returns. If the currency has
        /// no wallet, GetItemId gives -1 and the credit names item -1.
        /// </summary>
        public bool Consume()
        {
            Transaction transaction = new Transaction();
            transaction.Debits.Add(new TransactionElement(Id, 1));
            transaction.Credits.Add(new TransactionElement(CurrencyType.GetItemId(), PackQuantity));
            return ASingleton<TransactionManager>.Instance.AttemptTransaction(transaction);
        }
    }

    public static class CurrencyTypeExtensions
    {
        /// <summary>
        /// Filled once, on the first GetItem or GetItemId call, and never rebuilt, so wallets added
        /// to the database later are not seen.
        /// </summary>
        static Dictionary<CurrencyType, Wallet> currencyItemMapping;
        public static Wallet GetItem(this CurrencyType curr)
        {
            if (currencyItemMapping == null)
            {
                CacheMapping();
            }
            // An unmapped currency logs a warning and returns null here, and -1 in GetItemId.
            if (!currencyItemMapping.ContainsKey(curr))
            {
                Debug.LogWarning("CurrencyType " + curr + " is not present in the dictionary.");
                return null;
            }

            return currencyItemMapping[curr];
        }

        public static int GetItemId(this CurrencyType curr)
        {
            if (currencyItemMapping == null)
            {
                CacheMapping();
            }
            if (!currencyItemMapping.ContainsKey(curr))
            {
                Debug.LogWarning("CurrencyType " + curr + " is not present in the dictionary.");
                return -1;
            }

            return currencyItemMapping[curr].Id;
        }

        static void CacheMapping()
        {
            if (!ASingleton<ModelManager>.Instance.IsInitialized)
            {
                // Only logs: the mapping is still built and cached from whatever the database
                // holds at this point.
                HogLog.LogError("Currency mapping caching called before ModelManager is initialized!", LogChannel.Initialization);
            }
            currencyItemMapping = new Dictionary<CurrencyType, Wallet>();
            List<Wallet> currencyItems = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Wallet>(ItemType.Wallet);
            for (int i = 0; i < currencyItems.Count; ++i)
            {
                // Add throws on a repeated key, so each CurrencyType may belong to at most one
                // Wallet.
                currencyItemMapping.Add(currencyItems[i].CurrencyType, currencyItems[i]);
            }
        }
    }

    public class Wallet : Item
    {
        [SerializeField] private CurrencyType currencyType;

        /// <summary>
        /// Builds a wallet with its id and name; its CurrencyType stays at the enum's default until
        /// serialized data sets it.
        /// </summary>
        public Wallet(int id, string name) : base(ItemType.Wallet)
        {
            Id = id;
            ItemName = name;
        }

        public CurrencyType CurrencyType
        {
            get
            {
                return currencyType;
            }
        }
    }

    public class Hint : Item, IUnlockable
    {
        /// <summary>
        /// May hold several GameModeType flags combined.
        /// </summary>
        [SerializeField] [EnumFlags] private GameModeType gameModeType;
        [SerializeField] private HintType hintType;
        [SerializeField] private int maxUses;
        [SerializeField] private int ammount;
        [SerializeField] private float duration;
        [SerializeField] private float activationDelay;
        [SerializeField] private HiddenObjectDifficulty priority;
        /// <summary>
        /// Unlike the other unlock fields, this one defaults to 0, not -1, when nothing is
        /// assigned.
        /// </summary>
        [SerializeField] [ForeignKey(typeof(Unlock))] private int unlockedBy;
        /// <summary>
        /// -1 means no cap: Cap turns it into int.MaxValue, so callers can compare against it as a
        /// plain limit, while a cap of 3 reads as 3.
        /// </summary>
        [SerializeField] private int cap = -1;

        public HintType HintType
        {
            get { return hintType; }
        }

        public GameModeType GameModeType
        {
            get { return gameModeType; }
        }

        public int MaxUses
        {
            get { return maxUses; }
        }

        public float ActivationDelay
        {
            get { return activationDelay; }
        }

        public float Duration
        {
            get { return duration; }
        }

        public int Amount
        {
            get { return ammount; }
        }

        public HiddenObjectDifficulty Priority
        {
            get { return priority; }
        }
        public int Cap
        {
            get { return cap == -1 ? int.MaxValue : cap; }
        }

        public int UnlockedByItemId
        {
            get { return unlockedBy; }
            private set { unlockedBy = value; }
        }
    }
}
