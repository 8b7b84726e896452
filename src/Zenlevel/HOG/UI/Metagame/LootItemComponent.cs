/*
 * Renders one entry of a quest and is set up in one of two modes. SetLoot shows progress toward a
 * required loot count; while that count is unmet, the button starts a hidden-object session at a
 * randomly chosen location of the loot. SetReward shows a quest reward; once the quest is
 * claimable, the button collects it. Collecting first checks whether a character reward would
 * reach a trust requirement, and if so routes through the trust popup with GiveRewards as its
 * callback. GiveRewards then invokes OnCloseAction and dispatches the claim and collected signals.
 */
using System;
using Zenlevel.Loca;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.Model;

namespace Zenlevel.HOG.UI.Metagame
{
    public class LootItemComponent : MonoBehaviour
    {
        [SerializeField] private Text lootItemTitle;
        [SerializeField] private Text quantity;
        [SerializeField] private Image progressMask;
        [SerializeField] private Text status;
        [SerializeField] private Image lootIcon;
        [SerializeField] private Text energy;
        [SerializeField] private RectTransform lootItemEnergyContainer;
        [SerializeField] private Image background;
        [SerializeField] private Button button;
        [SerializeField] private RectTransform playButton;
        [SerializeField] private Sprite completedSprite;
        [SerializeField] private Color completedColor = Color.green;
        [SerializeField] private Color claimableColor = Color.yellow;

        /// <summary>
        /// Only SetLoot assigns loot, modeType and locationId; SetReward only sets quest, so
        /// OnOpenScene depends on SetLoot having run.
        /// </summary>
        private Loot loot;
        private HOGGameModeType modeType;
        private Quest quest;
        /// <summary>
        /// Picked once per SetLoot call, so the energy cost shown and the location opened on click
        /// are the same one.
        /// </summary>
        private int locationId;

        /// <summary>
        /// Invoked by GiveRewards just before the claim and collected signals are dispatched.
        /// </summary>
        public Action OnCloseAction;

        private void OnDestroy()
        {
            // Clears whichever of OnOpenScene or Collect was wired by SetLoot or SetReward.
            button.onClick.RemoveAllListeners();
        }

        private void OnOpenScene()
        {
            if (loot.LocationsUId.Length == 0)
            {
                return;
            }

            Location location;
            // If the picked id is not found in the item database, the click does nothing.
            if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(locationId, out location))
            {
                GameSessionVO gameSessionData =
                    new GameSessionVO(location.Id, location.GetSceneName(), -1, GameModeType.HiddenObject, false);

                gameSessionData.HOGGameModeType = modeType;
                gameSessionData.Destination = NavbarDestination.Quests;
                // The loot's session probability is set on the quest manager before the start
                // signal is dispatched.
                ASingleton<QuestManager>.Instance.SetSessionLootProbability(loot, 10);

                Signals.Get<StartGameSessionSignal>().Dispatch(gameSessionData);
                quest.QuickOpen = true;
            }
        }

        private void Collect()
        {
            if (CheckTrustLevelUp())
            {
                var trustPopupProperties = new TrustPopupProperties();
                // On this path rewards are given only when the popup calls back, not here.
                trustPopupProperties.CallOnClaimed = GiveRewards;
                trustPopupProperties.CharacterId = quest.Character.Id;

                ASingleton<UIManager>.Instance.OpenDialog("TrustPopup", trustPopupProperties);
            }
            else
            {
                GiveRewards();
            }
        }

        private bool CheckTrustLevelUp()
        {
            // Only rewards that resolve to Character items are checked. For each one, the player's
            // current xp for that character plus the reward value is compared with the requirement
            // at index floor(CalculateTrustLevel(0)) of its trust list. For example, 80 xp plus a
            // reward of 30 against a requirement of 100 gives 110 ≥ 100, so the check returns
            // true. The first match ends the loop.
            for (int i = 0; i < quest.Rewards.Count; ++i) {
                Item rewardItem;
                if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(quest.Rewards[i].Item, out rewardItem) && rewardItem.Type == ItemType.Character) {
                    Character characterItem = rewardItem as Character;

                    long charXp = ASingleton<ModelManager>.Instance.Player.GetItemValue(characterItem.Id, PlayerInventoryType.Inventory);
                    int trustLevelIndex = Mathf.FloorToInt(characterItem.CalculateTrustLevel(0));
                    long xpRequirementForLevelUp = characterItem.TrustLevelList[trustLevelIndex].TrustRequirement;
                    
                    if (charXp + quest.Rewards[i].Value >= xpRequirementForLevelUp)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void GiveRewards()
        {
            FlyingElementVO flyingVO;
            flyingVO = new FlyingElementVO();
            flyingVO.Origin = lootIcon.transform as RectTransform;
            // The button is disabled right away so a second click cannot collect again while the
            // fly animation runs.
            button.interactable = false;
            flyingVO.PingWhenFinished = true;
            // For wallet rewards, the callback that clears listeners and dispatches the claim
            // signals runs only when the flying currency animation finishes.
            flyingVO.ElementFinishedAnimating = (vo) =>
            {
                button.onClick.RemoveAllListeners();
                if (OnCloseAction != null)
                {
                    OnCloseAction();
                }
                Signals.Get<ClaimQuestSignal>().Dispatch(quest);
                Signals.Get<QuestCollectedSignal>().Dispatch(quest);
            };

            // Only the first reward drives the animation amount and the branch taken below, so
            // Rewards must hold at least one entry.
            flyingVO.AmountDelta = quest.Rewards[0].Value;
            Item rewardItem = null;
            if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(quest.Rewards[0].Item, out rewardItem))
            {
                // Wallet rewards animate first; any other item type runs the same close and claim
                // steps immediately. If the id is not in the database, neither branch runs and the
                // button stays non-interactable.
                if (rewardItem is Wallet)
                {
                    flyingVO.Currency = (rewardItem as Wallet).CurrencyType;
                    Signals.Get<AnimateCurrencyAddSignal>().Dispatch(flyingVO);
                }
                else
                {
                    button.onClick.RemoveAllListeners();
                    if (OnCloseAction != null)
                    {
                        OnCloseAction();
                    }
                    Signals.Get<ClaimQuestSignal>().Dispatch(quest);
                    Signals.Get<QuestCollectedSignal>().Dispatch(quest);
                }
            }
        }

        public void SetReward(Quest quest, Item reward, int amount)
        {
            this.quest = quest;
            SpriteProviderUtils.LoadSprite(lootIcon, reward.GetSpriteName("icon"));
            quantity.text = amount.ToString();

            // A claimable quest gets the completed styling and the Collect handler. Otherwise the
            // Button behaviour itself is disabled.
            if (quest.HasStateActive(QuestState.Claimable))
            {
                button.onClick.RemoveAllListeners();
                background.sprite = completedSprite;
                lootItemTitle.color = claimableColor;
                quantity.color = claimableColor;
                button.onClick.AddListener(Collect);
                status.gameObject.SetActive(true);
            }
            else
            {
                button.enabled = false;
            }

            if (playButton != null)
            {
                // The play button follows button.enabled, so it is hidden whenever the reward is
                // not claimable.
                playButton.gameObject.SetActive(button.enabled);
            }
        }

        public void SetLoot(Quest quest, Loot loot, int required, HOGGameModeType hogType)
        {
            this.quest = quest;
            this.loot = loot;
            modeType = hogType;

            // The player's inventory count of this loot is compared against required below.
            long current = ASingleton<ModelManager>.Instance.Player.GetItemValue(loot.Id, PlayerInventoryType.Inventory);

            SpriteProviderUtils.LoadSprite(lootIcon, loot.Preview);

            string lootItemNameLocaId = loot.GetLocaId();
            lootItemTitle.text = Localization.GetLocaText(lootItemNameLocaId);
            // The item registers itself in the UI registry under the loot's localization id, so
            // the GameObject needs a UIRegistryComponent.
            var rc = gameObject.GetComponent<UIRegistryComponent>();
            rc.ElementId = lootItemNameLocaId;
            rc.Register();

            locationId = loot.LocationsUId.PickRandom();
            // Clamping keeps the display within range. For example, current 7 with required 5
            // shows "5/5" with full fill and hides the energy cost. Current 2 shows "2/5" with a
            // fill of 0.4.
            float visualProgress = Mathf.Clamp(current, 0, required);
            quantity.text = string.Format("{0:0}/{1:0}", visualProgress, required);
            progressMask.fillAmount = visualProgress / required;

            lootItemEnergyContainer.gameObject.SetActive(visualProgress != required);
            // The cost of the picked location is formatted to two digits, so 5 shows as "05".
            energy.text = ASingleton<EnergyManager>.Instance.GetLocationEnergyCost(locationId).ToString("00");

            // This uses the unclamped count, but the outcome matches the clamped display since
            // both only differ once current ≥ required.
            if (current < required)
            {
                button.onClick.AddListener(OnOpenScene);
                status.text = Localization.GetLocaText("loot.play.scene");
                playButton.gameObject.SetActive(true);
            }
            else
            {
                status.text = Localization.GetLocaText("loot.collected");
                background.color = completedColor;
                button.enabled = false;
                playButton.gameObject.SetActive(false);
            }
        }
    }
}
