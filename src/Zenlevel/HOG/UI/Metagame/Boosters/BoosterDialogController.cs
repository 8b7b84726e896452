/*
 * Builds the pre-session dialog for a location. BoosterDialogProperties carries the session value
 * object, the start callback, the dialog state and the per-booster selection flags between opens.
 * When properties are set, the controller loads the location background, title and mastery level,
 * then refreshes one BoosterComponent per database booster. It then shows either the game-mode
 * list (for replays) or the booster view for the chosen mode. StartGameSession clears the stored
 * flags, spends one unit of each active booster through a transaction, marks the successful ones
 * on the session value object and hands that object to the start callback.
 */
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using Zenlevel.Loca;
using Zenlevel.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame.Boosters
{
    /// <summary>
    /// Survives between opens. boostersSelectionStates is padded to the booster count in
    /// DisplayBoosterComponents, and dialogState decides which view the next open shows.
    /// </summary>
    [Serializable]
    public class BoosterDialogProperties : DialogProperties
    {
        public Action<GameSessionVO> StartSessionAction;
        public GameSessionVO GameSessionVo;
        public BoosterDialogState dialogState;
        public List<bool> boostersSelectionStates = new List<bool>();

        public BoosterDialogProperties() : base(false)
        {
        }
    }

    /// <summary>
    ///   This class represents <see cref="ADialogScreenController&lt;T&gt;" /> instance for the booster dialog.
    /// </summary>
    public class BoosterDialogController : ADialogScreenController<BoosterDialogProperties>
    {
        [SerializeField]
        private LayoutGroup layoutGroup;
        [SerializeField]
        private LayoutGroup gameModeGroup;
        [SerializeField]
        private Image levelSlider;
        [SerializeField]
        private Text levelText;
        [SerializeField]
        private Text title;
        [SerializeField]
        private Image gameModeIcon;
        [SerializeField]
        private Text gameModeLabel;
        [SerializeField]
        private Image background;
        [SerializeField]
        private BoosterComponent boosterComponentPrefab;
        [SerializeField]
        private GameModeComponent gameModeComponentPrefab;
        [SerializeField]
        private Button playButton;
        /// <summary>
        /// Tiles are reused by index across opens; this list only grows.
        /// </summary>
        private List<BoosterComponent> boosterComponents = new List<BoosterComponent>();
        /// <summary>
        /// The mode shown in the booster view, taken from the session value object when properties
        /// are set.
        /// </summary>
        private HOGGameModeType selectedGameModeType;
        /// <summary>
        /// Remembered so that a background from a different location can be dropped from the sprite
        /// cache before the new one loads.
        /// </summary>
        private string previousBgSprite;

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();
            Location location;
            if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(properties.GameSessionVo.LocationItemId, out location))
            {
                string spriteName = Utils.GetSpriteName(location, "bg");
                // A sprite with the same name stays cached, so reopening the same location does
                // not reload it. Clearing background.sprite first keeps the image from pointing at
                // the evicted sprite.
                if (!string.IsNullOrEmpty(previousBgSprite) && !previousBgSprite.Equals(spriteName))
                {
                    background.sprite = null;
                    ASingleton<AsyncSpriteProvider>.Instance.RemoveFromCache(previousBgSprite);
                }
                previousBgSprite = spriteName;
                SpriteProviderUtils.LoadSprite(background, spriteName);
                title.text = Localization.GetLocaText(Utils.GetLocaId(location));
                long locationValue =
                    ASingleton<ModelManager>.Instance.Player.GetItemValue(location.Id, PlayerInventoryType.Inventory);
                // The integer part of the mastery level is the displayed level and the fractional
                // part fills the slider. For example, 3.4 shows level 3 with the bar 0.4 full; the
                // (int) cast matches Floor for non-negative levels.
                float locationMasteryLevel = location.CalculateMasteryLevel(locationValue);
                levelText.text = Mathf.Floor(locationMasteryLevel).ToString();
                levelSlider.fillAmount = locationMasteryLevel - (int)locationMasteryLevel;
            }

            // Runs before the view choice, so the tiles are set up even when the game-mode list is
            // shown.
            DisplayBoosterComponents();

            // Replays start with the game-mode list unless the dialog was already in booster
            // selection or the location lookup failed.
            if (properties.GameSessionVo.IsReplay && properties.dialogState != BoosterDialogState.BoosterSelection && location != null)
            {
                properties.dialogState = BoosterDialogState.GameModeSelection;
                DisplayGameModes(location);
            }
            else
            {
                // The booster view takes its mode from the session value object; for replays, that
                // mode was written there by an earlier mode choice.
                properties.dialogState = BoosterDialogState.BoosterSelection;
                selectedGameModeType = properties.GameSessionVo.HOGGameModeType;
                DisplayBoosters();
            }
        }

        /// <summary>
        /// Counterpart of DisplayGameModes: hides the mode list and shows the tiles, the play
        /// button, and the icon and label for selectedGameModeType.
        /// </summary>
        private void DisplayBoosters()
        {
            gameModeGroup.gameObject.SetActive(false);
            layoutGroup.gameObject.SetActive(true);
            playButton.gameObject.SetActive(true);
            gameModeIcon.gameObject.SetActive(true);
            gameModeLabel.gameObject.SetActive(true);
            HOGGameModeType gameModeType = selectedGameModeType;

            gameModeLabel.text = Localization.GetLocaText(Utils.GetLocaId(gameModeType));
            SpriteProviderUtils.LoadSprite(gameModeIcon, Utils.GetSpriteName(gameModeType));
        }

        /// <summary>
        /// One tile per booster of the item database, created once and set up on every open with
        /// its selection state.
        /// </summary>
        private void DisplayBoosterComponents()
        {
            List<Booster> boosters = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Booster>(ItemType.Booster);
            for (int i = 0; i < boosters.Count; i++)
            {
                if (i >= boosterComponents.Count)
                {
                    BoosterComponent boosterComponent = Instantiate(boosterComponentPrefab);
                    boosterComponent.transform.SetParent(layoutGroup.transform, false);
                    boosterComponents.Add(boosterComponent);
                }

                // Selection flags are padded with false, so a booster that is new to the database
                // starts unselected and flag indices stay aligned with the tiles.
                if (i >= properties.boostersSelectionStates.Count)
                {
                    properties.boostersSelectionStates.Add(false);
                }

                // Flags and tiles are matched to boosters by position, so the database order must
                // stay the same between opens.
                boosterComponents[i].Setup(boosters[i], properties.boostersSelectionStates[i]);
            }
        }

        private void HandleBoosterComponentCreated(BoosterComponent boosterComponent)
        {
            int boosterIndex = boosterComponents.IndexOf(boosterComponent);
            properties.boostersSelectionStates[boosterIndex] = !properties.boostersSelectionStates[boosterIndex];
        }

        private void DisplayGameModes(Location location)
        {
            gameModeGroup.gameObject.SetActive(true);
            layoutGroup.gameObject.SetActive(false);
            playButton.gameObject.SetActive(false);
            gameModeIcon.gameObject.SetActive(false);
            gameModeLabel.gameObject.SetActive(false);
            List<bool> availabilities;
            // availabilities is read with the same index as the mode list, so both lists must have
            // the same length.
            var allGameModes = location.GetAllAvailableModes(out availabilities);

            for (int i = 0; i < allGameModes.Count; i++)
            {
                var gameModeType = allGameModes[i];
                GameModeComponent gameModeComponent;
                // Existing children are reused by index and new ones created only past the current
                // count; extra children from a longer earlier list are hidden.
                if (i >= gameModeGroup.transform.childCount)
                {
                    gameModeComponent = Instantiate(gameModeComponentPrefab) as GameModeComponent;
                    gameModeComponent.transform.SetParent(gameModeGroup.transform, false);
                }
                else
                {
                    gameModeComponent = gameModeGroup.transform.GetChild(i).GetComponent<GameModeComponent>();
                    gameModeComponent.gameObject.SetActive(true);
                }

                // Every mode card gets StartGameSession as its play callback and the location's
                // energy cost as its price.
                gameModeComponent.Setup(gameModeType, availabilities[i], StartGameSession,
                    ASingleton<EnergyManager>.Instance.GetLocationEnergyCost(location.Id));
            }

            for (int i = allGameModes.Count; i < gameModeGroup.transform.childCount; i++)
            {
                gameModeGroup.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        private void HandleGameModeSelected(GameModeComponent gameModeComponent)
        {
            properties.dialogState = BoosterDialogState.BoosterSelection;
            selectedGameModeType = gameModeComponent.GameModeType;
            properties.GameSessionVo.HOGGameModeType = gameModeComponent.GameModeType;
            properties.GameSessionVo.TriggerUIElement = gameModeComponent.GetComponent<RectTransform>();
            properties.StartSessionAction.Invoke(properties.GameSessionVo);
        }

        /// <summary>
        /// Called from a game mode card's Play. It sets the mode and marks the session as a mastery
        /// play before any boosters are spent.
        /// </summary>
        public void StartGameSession(GameModeComponent gameModeComponent)
        {
            properties.GameSessionVo.HOGGameModeType = gameModeComponent.GameModeType;
            properties.GameSessionVo.IsMasteryPlay = true;

            // reset boosters states for next open dialog
            for (int i = 0; i < properties.boostersSelectionStates.Count; i++)
            {
                properties.boostersSelectionStates[i] = false;
            }

            // Without a start callback, no boosters are spent and no session starts, but the mode,
            // the mastery flag and the cleared selection flags stay on the properties.
            if (properties.StartSessionAction != null)
            {
                for (int i = 0; i < boosterComponents.Count; i++)
                {
                    if (boosterComponents[i].BoosterActive)
                    {
                        var transaction = new Transaction();
                        // Each active booster costs exactly one unit. A failed transaction only
                        // logs a warning, and the session still starts without that booster.
                        transaction.Debits.Add(new TransactionElement(boosterComponents[i].Booster.Id, 1));
                        if (ASingleton<TransactionManager>.Instance.AttemptTransaction (transaction))
                        {
                            // BoosterType is ORed in as a flag, so several boosters can be active
                            // in one session.
                            properties.GameSessionVo.ActiveBoosters |= boosterComponents[i].Booster.BoosterType;
                        }
                        else
                        {
                            HogLog.LogWarning("Booster transaction was not successful", LogChannel.Profile);
                        }
                    }
                }

                // The price button's currency image is passed as the UI element that triggered the
                // session start.
                properties.GameSessionVo.TriggerUIElement = gameModeComponent.CommonPriceButton.CurrencyImageRectTransform;
                properties.StartSessionAction (properties.GameSessionVo);
            }
        }

        /// <summary>
        /// Only the sprite reference is dropped here. previousBgSprite keeps the name, so the next
        /// open can still evict it from the cache if the location changes.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            background.sprite = null;
        }
    }
}
