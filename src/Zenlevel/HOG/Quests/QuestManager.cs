/*
 * Keeps one QuestPool per character, routes quest signals to the matching pool, and runs the quest
 * side of a hidden-object session. Initialize builds the pools. OnGameModeStarted gathers the
 * active quests for the session's mode type and starts the observer with any probability overrides
 * set through SetSessionLootProbability. EndSession closes the observer; on success it credits the
 * dropped loot to the player and then completes quests whose loot the player now holds.
 * GetLootsFound exposes the loot from the last successful session until the next game mode start.
 */
using System.Collections.Generic;
using Zenlevel.HOG;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Transactions;
using UnityEngine;

namespace Zenlevel.HOG.Quests
{
    public class QuestManager : ASingleton<QuestManager>, IHOGInitializable
    {
        /// <summary>
        /// Keyed by character Id and filled only by Initialize, so lookups before Initialize find
        /// nothing.
        /// </summary>
        private readonly Dictionary<int, QuestPool> characterQuests = new Dictionary<int, QuestPool>();
        /// <summary>
        /// Set at each hidden-object game mode start and read by ValidateQuests; reset to null at
        /// every game mode start.
        /// </summary>
        private List<Quest> sessionQuests;
        /// <summary>
        /// Assigned only by a successful EndSession, so it stays null after a failed session.
        /// </summary>
        private List<Loot> sessionLoots;
        /// <summary>
        /// Applies to the next started session only; cleared at game mode start unless that start
        /// returns early for story mode or a missing session.
        /// </summary>
        private readonly Dictionary<Loot, float> overwrittenProbabilities = new Dictionary<Loot, float>();
        /// <summary>
        /// True only while the observer holds an open session, which requires at least one active
        /// quest; EndSession does nothing otherwise.
        /// </summary>
        private bool hasSessionOpened = false;
        private readonly QuestObserver observer = new QuestObserver();

        protected override void Awake()
        {
            base.Awake();
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<MarkQuestAsActiveSignal>().AddListener(MarkQuestAsActivate);
            Signals.Get<MarkQuestAsClaimableSignal>().AddListener(MarkQuestAsClaimable);
            Signals.Get<ClaimQuestSignal>().AddListener(ClaimQuest);
        }

        private void OnDestroy()
        {
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<MarkQuestAsActiveSignal>().RemoveListener(MarkQuestAsActivate);
            Signals.Get<MarkQuestAsClaimableSignal>().RemoveListener(MarkQuestAsClaimable);
            Signals.Get<ClaimQuestSignal>().RemoveListener(ClaimQuest);
        }

        /// <summary>
        /// Null entries are skipped, and a repeated character Id replaces the earlier pool.
        /// </summary>
        public void Initialize()
        {
            List<Character> characters = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<Character>(ItemType.Character);
            for (int i = 0; i < characters.Count; i++)
            {
                Character character = characters[i];
                if (null != character)
                {
                    characterQuests[character.Id] = new QuestPool(character);
                }
            }
        }

        /// <summary>
        /// Setting the same loot twice keeps the last value. A value above zero replaces every
        /// per-turn probability of that loot in the next session.
        /// </summary>
        public void SetSessionLootProbability(Loot loot, float f)
        {
            overwrittenProbabilities[loot] = f;
        }

        /// <summary>
        /// Returns a new empty list for an unknown character, so callers need no null check.
        /// </summary>
        public List<Quest> GetQuestsByCharacter(int characterId)
        {
            QuestPool questPool = GetCharacterPool(characterId);
            return questPool != null ? questPool.GetVisibleQuests() : new List<Quest>();
        }

        public QuestPool GetCharacterPool(int characterId)
        {
            QuestPool pool;
            characterQuests.TryGetValue(characterId, out pool);
            return pool;
        }

        public List<Quest> GetAllActiveQuests(HOGGameModeType hogGameModeType)
        {
            List<Quest> result = new List<Quest>();
            foreach (KeyValuePair<int, QuestPool> characterQuest in characterQuests)
            {
                result.AddRange(characterQuest.Value.GetActiveQuests(hogGameModeType));
            }

            return result;
        }

        /// <summary>
        /// Cleared first, so GetLootsFound returns an empty list as soon as any new mode starts.
        /// </summary>
        private void OnGameModeStarted(GameModeType gameMode, IGameModeStartupData data)
        {
            sessionLoots = null;
            sessionQuests = null;
            // Returning here skips the Clear below, so overrides wait for the next non-story
            // start.
            if (GameSessionController.Instance.GameSessionInfo == null || GameSessionController.Instance.GameSessionInfo.SessionVO.IsStoryMode)
            {
                return;
            }

            if (gameMode == observer.GameModeType)
            {
                var hogData = data as HOGameModeData;
                sessionQuests = GetAllActiveQuests(hogData.HOGGameModeType);
                // With no active quests no observer session opens, and EndSession later returns at
                // once.
                hasSessionOpened = sessionQuests.Count > 0;
                if (hasSessionOpened)
                {
                    observer.StartSession(GameSessionController.Instance.GameSessionInfo.SessionVO.LocationItemId,
                        hogData.HiddenObjects, sessionQuests, overwrittenProbabilities);
                }
            }

            overwrittenProbabilities.Clear();
        }

        /// <summary>
        /// A failed session closes the observer and discards its loot. Only a successful
        /// hidden-object session credits loot and checks quests.
        /// </summary>
        public void EndSession(GameModeType gameMode, bool succeded)
        {
            if (!hasSessionOpened)
            {
                return;
            }

            if (!succeded)
            {
                observer.CloseSession();
            }
            else if (gameMode == observer.GameModeType && hasSessionOpened)
            {
                // sessionLoots is stored before validation, so GetLootsFound still reports the
                // drops even if the credit transaction fails.
                ValidateQuests(sessionLoots = observer.CloseSession());
            }

            hasSessionOpened = false;
        }

        /// <summary>
        /// The pool only marks the quest claimed when the quest's transaction succeeds; a failed
        /// transaction leaves its state unchanged.
        /// </summary>
        private void ClaimQuest(Quest quest)
        {
            bool success = TransactionManager.Instance.AttemptTransaction(quest.GetQuestTransaction());
            if (!success)
            {
                return;
            }

            QuestPool pool = GetCharacterPool(quest.Character.Id);
            if (pool != null)
            {
                pool.Claim(quest);
            }
        }

        private void MarkQuestAsActivate(Quest quest)
        {
            QuestPool pool = GetCharacterPool(quest.Character.Id);
            if (pool != null)
            {
                pool.Activate(quest);
            }
        }

        private void MarkQuestAsClaimable(Quest quest)
        {
            QuestPool pool = GetCharacterPool(quest.Character.Id);
            if (pool != null)
            {
                pool.Claimable(quest);
            }
        }

        /// <summary>
        /// Each dropped loot is credited as one unit. For example, drops [A, A, B] add A twice and
        /// B once. If the transaction fails, no quest is completed.
        /// </summary>
        private void ValidateQuests(List<Loot> loots)
        {
            if (loots == null || loots.Count == 0)
            {
                return;
            }

            Transaction transaction = new Transaction();
            for (int i = 0; i < loots.Count; i++)
            {
                Loot loot = loots[i];
                transaction.Credits.Add(new TransactionElement(loot.Id, 1));
            }

            bool success = TransactionManager.Instance.AttemptTransaction(transaction);
            if (!success)
            {
                return;
            }

            // Completion checks the player's total holdings of every LootItem, not only this
            // session's drops. A quest with no LootItems passes, because the flag starts true. The
            // sound plays once per completed quest.
            for (int i = 0; i < sessionQuests.Count; i++)
            {
                Quest quest = sessionQuests[i];
                if (quest.HasStateActive(QuestState.Completed))
                    continue;
                bool shouldValidateQuest = true;
                for (int j = 0; j < quest.LootItems.Count; j++)
                {
                    shouldValidateQuest = shouldValidateQuest && ModelManager.Instance.Player.HasAmount(quest.LootItems[j].Item,
                                               quest.LootItems[j].Value);
                }

                if (!shouldValidateQuest)
                    continue;
                QuestPool pool = GetCharacterPool(quest.Character.Id);
                if (pool != null)
                {
                    HOGAudioManager.Instance.PlayEvent("event:/music/music_character_quest_complete");
                    pool.Complete(quest);
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<Loot> GetLootsFound()
        {
            if (observer == null || sessionLoots == null)
            {
                return new List<Loot>();
            }

            return sessionLoots;
        }
    }
}
