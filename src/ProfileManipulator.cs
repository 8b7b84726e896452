/*
 * MonoBehaviour that lets a transaction be composed in the inspector as three item-value lists
 * (credits, debits and overwrites) plus a target inventory, and then applied to the player.
 * ExecuteTransaction copies the lists into one Transaction and hands it to TransactionManager, and
 * clears the lists afterwards when clearAfterTransaction is set. Import fills the lists from the
 * item chosen by importItemId, as the two help strings describe.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

public class ProfileManipulator : MonoBehaviour
{
    public static string IMPORT_UNLOCK_HELP = "Will import the unlock transaction";
    public static string IMPORT_CHAPTER_HELP = "Will bump beat by 1";

    [HideInInspector]
    [ForeignKey(typeof(Item))]
    [SerializeField]
    private int importItemId;

    [HideInInspector]
    [SerializeField]
    private bool clearAfterTransaction = false;

    [HideInInspector]
    [SerializeField]
    private bool logTransactions = false;

    [SerializeField]
    private PlayerInventoryType inventory;

    [Space(5), SerializeField]
    private ReorderableListValue credits;

    [SerializeField]
    private ReorderableListValue debits;

    [SerializeField]
    private ReorderableListValue overwrites;

    [HideInInspector]
    [SerializeField]
    private int numTransToList = 10;

    public Zenlevel.HOG.Inventory.ItemType ImportItemType
    {
        get
        {
            Item item;
            // ItemType.None is returned when importItemId is not found in the item database.
            if (Zenlevel.HOG.ASingleton<Zenlevel.HOG.Model.ModelManager>.Instance.ItemDatabase.TryGetItemById(importItemId, out item))
                return item.Type;

            return Zenlevel.HOG.Inventory.ItemType.None;
        }
    }

    public void Clear()
    {
        credits.Items.Clear();
        debits.Items.Clear();
        overwrites.Items.Clear();
    }

    public void ExecuteTransaction()
    {
        Zenlevel.HOG.Transactions.Transaction trans = new Zenlevel.HOG.Transactions.Transaction();
        // The target inventory is set on the transaction here, and each list's entries are copied
        // in their list order with their Item id and Value.
        trans.Inventory = inventory;
        for (int i = 0; i < credits.Count; ++i)
        {
            trans.Credits.Add(new TransactionElement(credits[i].Item, credits[i].Value));
        }

        for (int i = 0; i < debits.Count; ++i)
        {
            trans.Debits.Add(new TransactionElement(debits[i].Item, debits[i].Value));
        }

        for (int i = 0; i < overwrites.Count; ++i)
        {
            trans.Overwrites.Add(new TransactionElement(overwrites[i].Item, overwrites[i].Value));
        }

        Zenlevel.HOG.ASingleton<Zenlevel.HOG.Transactions.TransactionManager>.Instance.AttemptTransaction(trans);

        // Clearing happens after AttemptTransaction returns, so the lists are emptied whatever the
        // transaction's outcome.
        if (clearAfterTransaction)
        {
            Clear();
        }
    }

    public void Import()
    {
        Item item;
        // An id of -1 is skipped before the database lookup; item types other than Unlock and
        // Chapter leave the lists unchanged.
        if (importItemId != -1 && Zenlevel.HOG.ASingleton<Zenlevel.HOG.Model.ModelManager>.Instance.ItemDatabase.TryGetItemById(importItemId, out item))
        {
            switch (item.Type)
            {
                case Zenlevel.HOG.Inventory.ItemType.Unlock:
                    // The unlock's transaction for a quantity of 1 replaces all three lists.
                    FillTransaction(((Unlock)item).GetTransaction(1));
                    break;
                case Zenlevel.HOG.Inventory.ItemType.Chapter:
                    Clear();
                    // A chapter import becomes a single credit of 1 on the chapter id, matching
                    // IMPORT_CHAPTER_HELP.
                    credits.Items.Add(new ItemValue(item.Id, 1));
                    break;
            }
        }
    }

    public void FillTransaction(Zenlevel.HOG.Transactions.Transaction trans)
    {
        // New list objects replace the old ones instead of being filled in place.
        credits = GetElementAsList(trans.Credits);
        debits = GetElementAsList(trans.Debits);
        overwrites = GetElementAsList(trans.Overwrites);
    }

    private ReorderableListValue GetElementAsList(List<TransactionElement> transElements)
    {
        ReorderableListValue list = new ReorderableListValue();
        for (int i = 0; i < transElements.Count; ++i)
        {
            // Quantity is converted with an int cast because ItemValue takes an int value.
            list.Items.Add(new ItemValue(transElements[i].ItemId, (int)transElements[i].Quantity));
        }

        return list;
    }
}
