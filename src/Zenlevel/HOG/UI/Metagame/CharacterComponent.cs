/*
 * Shows one character's portrait, name and trust progress, and hands clicks to whoever subscribed
 * to OnOpenCharacter. Assigning Character redraws the whole card. An unlocked character shows its
 * localized name and trust bar. A locked one shows a black silhouette, a lock icon and a generic
 * unknown name.
 */
namespace Zenlevel.HOG.UI.Metagame
{
    using System;
    using Zenlevel.HOG.Inventory.Items;
    using Zenlevel.Loca;
    using UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class CharacterComponent : MonoBehaviour
    {
        /// <summary>
        /// Backing field for Character; it is only set through the property setter, so the card's
        /// visuals always match it.
        /// </summary>
        protected Character character;
        
        [Header("Character Data")]
        [SerializeField]
        protected Text nameText;

        [SerializeField]
        protected Image imageCharacter;

        [SerializeField]
        protected Image imageLocked;

        [SerializeField]
        protected Button questButton;

        [Header("Trust")]
        [SerializeField]
        protected Image trustLevel;

        [SerializeField]
        protected Text trustLevelText;

        /// <summary>
        /// Trust level of the current character; the whole part is the displayed level and the
        /// fractional part is progress towards the next one.
        /// </summary>
        protected float level;

        public Action<Character> OnOpenCharacter;

        public Character Character
        {
            get
            {
                return this.character;
            }

            set
            {
                this.character = value;

                // The portrait is loaded for locked characters too; only its tint differs.
                SpriteProviderUtils.LoadSprite(this.imageCharacter, this.character.GetSpriteName("portrait"));

                var unlocked = this.character.IsUnlocked();
                // Only unlocked characters can open their quests.
                this.questButton.interactable = unlocked;

                if (unlocked)
                {
                    this.imageCharacter.color = Color.white;
                    this.trustLevel.gameObject.SetActive(true);
                    this.nameText.text = Localization.GetLocaText(this.character.GetLocaId());

                    this.level = this.character.CalculateTrustLevel();

                    this.trustLevelText.text = Mathf.Floor(this.level).ToString();
                    // Fills the bar with the fractional part, never below 0.05 so it doesn't look
                    // empty; e.g. level 3.42 shows "3" and fill 0.42, level 2.0 shows "2" and fill
                    // 0.05.
                    this.trustLevel.fillAmount = Mathf.Max(0.05f, this.level - (int)(this.level));
                    this.imageLocked.gameObject.SetActive(false);
                }
                else
                {
                    this.imageLocked.gameObject.SetActive(true);
                    this.imageCharacter.color = Color.black;
                    this.trustLevel.gameObject.SetActive(false);
                    this.nameText.text = Localization.GetLocaText("ui.character.unknown");
                }
            }
        }

        public void OpenCharacter()
        {
            // Listeners are optional; with none attached a click does nothing.
            if (this.OnOpenCharacter != null)
            {
                this.OnOpenCharacter(this.character);
            }
        }
    }
}
