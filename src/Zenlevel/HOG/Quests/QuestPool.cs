/*
 * Tracks one character's quests as QuestState flag sets, keeping a list per state plus a list of
 * visible quests. The constructor loads each of the character's quest ids, locks or unlocks it by
 * its unlock requirements, files it under every set flag, and registers transaction listeners for
 * quests that may become available later. Every state change goes through ChangeState or Unlock,
 * which move the quest between lists first and then call OverwriteState. OverwriteState commits
 * the whole flag set as one transaction and dispatches QuestStateSetSignal and
 * QuestStateUnsetSignal with the gained and lost bits.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlevel.HOG.Quests
{
	public class QuestPool
	{
		/// <summary>
		/// Cheat that gathers the quests of every character, queues each loot item as an overwrite
		/// in one transaction, and marks each quest Completed through its character's pool before
		/// attempting that transaction once.
		/// </summary>
		public class QuestCheats : CheatMenu.CheatMenu.Item
		{
			[CheatMenu.CheatMenu.Button("Give all current Quest loots")]
			public void GiveQuests()
			{
				List<Character> chars = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Character>(ItemType.Character);
				List<Quest> quests = new List<Quest>();
				for (int i = 0; i < chars.Count; i++)
				{
					List<Quest> charlist = ASingleton<QuestManager>.Instance.GetQuestsByCharacter(chars[i].Id);
					quests.AddRange(charlist);
				}

				Transaction t = new Transaction();

				for (int i = 0; i < quests.Count; i++)
				{
					for (int j = 0; j < quests[i].LootItems.Count; j++)
					{
						t.Overwrites.Add(new TransactionElement(quests[i].LootItems[j].Item, quests[i].LootItems[j].Value));
					}

					QuestPool pool = ASingleton<QuestManager>.Instance.GetCharacterPool(quests[i].Character.Id);
					if (pool != null)
					{
						pool.Complete(quests[i]);
					}
				}

				ASingleton<TransactionManager>.Instance.AttemptTransaction(t);
			}
		}

		private readonly Character character;

		/// <summary>
		/// Requirement item id to the quests still waiting on it; OnRequirementTransactionMade
		/// reads it to decide which quests to unlock.
		/// </summary>
		private readonly Dictionary<int, List<Quest>> requirement2Quests = new Dictionary<int, List<Quest>>();

		/// <summary>
		/// The constructor creates a list for every state except None, Mastered and Visible;
		/// GetPool adds any other state on first use.
		/// </summary>
		private readonly Dictionary<QuestState, List<Quest>> pools = new Dictionary<QuestState, List<Quest>>();

		private readonly List<Quest> visibles = new List<Quest>();

		public QuestPool(Character character)
		{
			this.character = character;

			// Visible is skipped here because visibility is tracked in the separate visibles list
			// through IsAnyActive.
			IEnumerable<QuestState> all_states = Enum.GetValues(typeof(QuestState)).Cast<QuestState>();

			foreach (QuestState s in all_states)
			{
				if (s == QuestState.None || s == QuestState.Mastered || s == QuestState.Visible)
					continue;
				pools[s] = new List<Quest>();
			}

			for (int i =  0; i < character.QuestsUids.Length; i++)
			{
				Quest q;
				if (!ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById<Quest>(character.QuestsUids[i], out q))
					continue;

				q.Character = this.character;

				QuestState s = q.AllStates;

				// Reconciles the stored Locked flag with the requirements as they stand now: a
				// missing flag is added by Lock, and a stale one is cleared by Unlock in
				// initialization mode.
				if (IsLocked(q))
				{
					if (!QuestUtils.IsActive(s, QuestState.Locked))
					{
						this.Lock(q);
					}
				}
				else
				{
					if (QuestUtils.IsActive(s, QuestState.Locked))
					{
						this.Unlock(q, true);
					}
				}

				// Reread because Lock or Unlock may have rewritten the state; the lists they already
				// added q to are skipped.
				s = q.AllStates;
				foreach (KeyValuePair<QuestState, List<Quest>> pool in pools)
				{
					if (!QuestUtils.IsActive(s, pool.Key) || pool.Value.Contains(q))
						continue;

					pools[pool.Key].Add(q);
				}

				// The Contains check matters because Unlock may already have added q to visibles a
				// few lines above.
				if (QuestUtils.IsAnyActive(s, QuestState.Visible) && !visibles.Contains(q))
				{
					visibles.Add(q);
				}

				// Claimed random-draw quests and locked quests can return later, so both wait on
				// their requirement items.
				if ((q.RandomDraw && QuestUtils.IsActive(s, QuestState.Claimed)) || QuestUtils.IsActive(s, QuestState.Locked))
				{
					ListenToAvailability(q);
				}
			}
		}
		/// <summary>
		/// Always returns a list, creating and storing an empty one for a state seen for the first
		/// time.
		/// </summary>
		List<Quest> GetPool(QuestState state)
		{
			List<Quest> pool;

			if (pools.TryGetValue(state, out pool))
				return pool;

			pools[state] = pool = new List<Quest>();

			return pool;
		}

		// Adding transaction listeners for filling available pool
		private void ListenToAvailability(Quest q)
		{
			for (int i = 0; i < q.UnlockRequirements.Count; i++)
			{
				ItemValue iv = q.UnlockRequirements[i];

				List<Quest> list;
				if (!requirement2Quests.TryGetValue(iv.Item, out list))
				{
					requirement2Quests[iv.Item] = list = new List<Quest>();
				}

				// A quest is recorded once per item, and the listener is registered each time a
				// new quest is recorded.
				if (list.Contains(q))
					continue;

				list.Add(q);
				ASingleton<TransactionManager>.Instance.AddListener(iv.Item, OnRequirementTransactionMade, PlayerInventoryType.Inventory);
			}
		} 

		// Respond if availability changes
		private void OnRequirementTransactionMade(int itemId, long value, TransactionStepType type)
		{
			List<Quest> qlist;

			if (!requirement2Quests.TryGetValue(itemId, out qlist))
			{
				ASingleton<TransactionManager>.Instance.RemoveListener(itemId, OnRequirementTransactionMade, PlayerInventoryType.Inventory);
				return;
			}

			// Iterates over a copy because unlocked quests are removed from qlist inside the loop.
			List<Quest> l = new List<Quest>(qlist);


			for (int i = 0; i < l.Count; i++)
			{
				Quest q = l[i];
				// Only quests that still carry Locked but now meet every requirement are unlocked;
				// all others stay in the waiting list.
				if (!q.HasStateActive(QuestState.Locked) || IsLocked(q))
					continue;

				this.Unlock(q, false);

				qlist.Remove(q);
			}

			if (qlist.Count == 0)
			{
				ASingleton<TransactionManager>.Instance.RemoveListener(itemId, OnRequirementTransactionMade, PlayerInventoryType.Inventory);
			}
		}

		private bool IsLocked(Quest q)
		{
			PlayerProfile p = ASingleton<ModelManager>.Instance.Player;

			// Returns true at the first unmet requirement; requirements naming an unknown item are
			// skipped, and an empty list means unlocked.
			for (int i = 0; i < q.UnlockRequirements.Count; i++)
			{
				ItemValue o = q.UnlockRequirements[i];

				bool fulfilled;

				// For a value of zero or more, a quest item must have Completed in the player's
				// stored flags for it, and any other item needs HasAmount; a negative value only
				// needs the item to be held, so (item 5, -1) is met by owning item 5 at all.
				if (o.Value >= 0)
				{
					Item reqItem;
					if (!ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById<Item>(o.Item, out reqItem))
						continue;

					if (reqItem.Type == ItemType.Quest)
					{
						fulfilled = (((QuestState)p.GetItemValue(o.Item, PlayerInventoryType.Inventory) & QuestState.Completed) == QuestState.Completed);
					}
					else
					{
						fulfilled = p.HasAmount(o.Item, o.Value, PlayerInventoryType.Inventory);
					}
				}
				else
				{
					fulfilled = p.HasItem(o.Item, PlayerInventoryType.Inventory);
				}

				if (!fulfilled)
					return true;
			}

			return false;
		}

		public List<Quest> GetActiveQuests(HOGGameModeType hogGameModeType = HOGGameModeType.None)
		{
			List<Quest> activeQuests = new List<Quest>();
			List<Quest> pool = GetPool(QuestState.Active);

			for (int i = 0; i < pool.Count; ++i)
			{
				Quest q = pool[i];

				// A quest is kept only if its mode has every bit of the filter; with the default
				// None, mask & None is always None, so every active quest passes.
				if ((q.HOGGameMode & hogGameModeType) != hogGameModeType)
				{
					continue;
				}

				activeQuests.Add(q);
			}

			return activeQuests;
		}

		public List<Quest> GetVisibleQuests()
		{
			List<Quest> quests = new List<Quest>();

			if (visibles.Count > 0)
			{
				quests.AddRange(visibles);
			}
			else
			{
				// When nothing is visible, a random claimed random-draw quest is drawn and
				// unlocked, which also puts it in visibles.
				Quest q = GetARandomQuestFromGraveyard();

				if (null != q)
				{
					this.Unlock(q, false);

					quests.Add(q);
				}
			}

			if (quests.Count > 0)
			{
				// Puts Active quests first, then MadeAvailable ones; List.Sort is unstable, so
				// quests that tie may change order.
				quests.Sort((Quest x, Quest y) =>
				{
					if (x.HasStateActive(QuestState.Active) && !y.HasStateActive(QuestState.Active))
						return -1;
					if (y.HasStateActive(QuestState.Active) && !x.HasStateActive(QuestState.Active))
						return 1;
					if (x.HasStateActive(QuestState.MadeAvailable) && !y.HasStateActive(QuestState.MadeAvailable))
						return -1;
					if (y.HasStateActive(QuestState.MadeAvailable) && !x.HasStateActive(QuestState.MadeAvailable))
						return 1;
					return 0;
				});
			}

			return quests;
		}

		Quest GetARandomQuestFromGraveyard()
		{
			List<Quest> randoms = new List<Quest>();

			List<Quest> pool = GetPool(QuestState.Claimed);

			for (int i = 0; i < pool.Count; i++)
			{
				if (pool[i].RandomDraw)
					randoms.Add(pool[i]);
			}

			return randoms.PickRandom();
		}

		void ChangeState(Quest q, QuestState from, QuestState to)
		{
			List<Quest> added = GetPool(to);

			QuestState allstates = q.AllStates;

			// With from set to None nothing is removed, so Lock only adds the Locked bit. Activate
			// on Unlocked moves q to the Active list and turns Unlocked into Active.
			if (from != QuestState.None)
			{
				List<Quest> removed = GetPool(from);
				removed.Remove(q);
				allstates &= ~from;
			}

			allstates |= to;
			added.Add(q);

			OverwriteState(q, allstates);
		}

		public void Lock(Quest q){ ChangeState(q, QuestState.None, QuestState.Locked); }	


		/// <summary>
		/// Outside initialization, q is removed from the Locked and Claimed lists. Locked, Completed
		/// and Claimed are cleared so a redrawn quest starts over.
		/// </summary>
		private void Unlock(Quest q, bool isInitialization = false)
		{
			List<Quest> unlocked = GetPool(QuestState.Unlocked);

			if (!isInitialization)
			{
				// Check locked quests and completed quests if we want to unlock them by progress
				List<Quest> locked = GetPool(QuestState.Locked);
				List<Quest> completed = GetPool(QuestState.Claimed);

				locked.Remove(q);
				completed.Remove(q);
			}

			unlocked.Add(q);
			visibles.Add(q);

			OverwriteState(q, (q.AllStates | QuestState.Unlocked) & ~QuestState.Locked & ~QuestState.Completed & ~QuestState.Claimed);
		}

		/// <summary>
		/// Together these form the chain Unlocked, Active, Completed, Claimable, Claimed, each step
		/// clearing the previous flag.
		/// </summary>
		public void Activate(Quest q) { ChangeState(q, QuestState.Unlocked, QuestState.Active); }
		public void Complete(Quest q) { ChangeState(q, QuestState.Active, QuestState.Completed); }
		public void Claimable(Quest q) { ChangeState(q, QuestState.Completed, QuestState.Claimable); }

		public void Claim(Quest q) 
		{
			ChangeState(q, QuestState.Claimable, QuestState.Claimed);
			// Leaving visibles lets GetVisibleQuests draw a random-draw quest again once nothing
			// else is visible.
			visibles.Remove(q);
		}


		void OverwriteState(Quest q, QuestState state)
		{
			QuestState oldstate = q.AllStates;

			// Callers have already moved q between lists before this transaction is attempted; if
			// it fails, no signal is sent.
			bool success = ASingleton<TransactionManager>.Instance.AttemptTransaction(q.GetStateTransaction((int)state));
			if (!success)
				return;
			
			// gained states
			QuestState added = state & ~oldstate;
			if (added != QuestState.None)
				Signals.Get<QuestStateSetSignal>().Dispatch(q, added);

			// lost states
			QuestState rem = oldstate & ~state;
			if (rem != QuestState.None)
				Signals.Get<QuestStateUnsetSignal>().Dispatch(q, rem);
		}
	}
}
