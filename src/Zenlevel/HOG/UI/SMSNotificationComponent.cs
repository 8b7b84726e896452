/*
 * Drives the incoming-SMS notification widget. SetCharacter fills in the icon and the "message
 * from" caption and caches the localized name, which Explode later reuses, so SetCharacter must
 * run first. Ring shakes the accept button in a self-restarting loop until StopRinging kills it.
 * Flush clears the caller picture.
 */
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class SMSNotificationComponent : MonoBehaviour
    {
        [SerializeField]
        private Button acceptButton;

        [SerializeField]
        private Image callerPicture;

        [SerializeField]
        private Text callerLabel;

        [SerializeField]
        private Image pictureBackground;

        [SerializeField]
        private Text newLabel;

        [SerializeField]
        private RectTransform background;

        [SerializeField]
        private float labelMinSize = 700;

        /// <summary>
        /// The localized name is kept so Explode can replace the caption with the bare name.
        /// </summary>
        private string characterName;

        public void SetCharacter(SMSCharacterConfiguration character)
        {
            callerPicture.sprite = character.CharacterIcon;

            characterName = Localization.GetLocaText(character.CharacterName);
            callerLabel.text = Localization.GetLocaText("ui.sms.message.from") + " " + characterName;
        }

        public void Explode()
        {
            pictureBackground.transform.DOScale(0, 0.5f);
            callerLabel.text = characterName;
            // Tweens the label's LayoutElement minimum size to labelMinSize wide and 0.5 high over
            // 0.5 s; the label needs a LayoutElement or GetComponent returns null.
            callerLabel.GetComponent<LayoutElement>().DOMinSize(new Vector2(labelMinSize, 0.5f), 0.5f);
            newLabel.gameObject.SetActive(false);
        }

        public void Ring()
        {
            if (acceptButton != null)
            {
                // A 2.5 s horizontal shake (strength 10, vibrato 10, randomness 90, fading out)
                // whose OnComplete calls Ring again, so the shaking repeats.
                acceptButton.transform.DOShakePosition(2.5f, new Vector3(10, 0, 0), 10, 90, false, true)
                    .OnComplete(Ring);
            }
        }

        public void StopRinging()
        {
            if (acceptButton != null)
            {
                // Kills the shake without completing it, so its OnComplete does not restart Ring.
                acceptButton.transform.DOKill();
                acceptButton.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
            }
        }

        public void Flush()
        {
            callerPicture.sprite = null;
        }
    }
}
