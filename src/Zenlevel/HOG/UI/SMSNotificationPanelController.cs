/*
 * Panel wrapper around the SMS notification. When a notification arrives while the SMS panel is
 * open, this panel hides. Otherwise it sets the character, starts ringing and goes straight to
 * DisplayPhone, which switches from this panel to the SMS panel. Other handlers hide the panel
 * when a session ends and reopen it after a chat that did not end from the FSM.
 */
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
    public class SMSNotificationPanelController : APanelScreenController
    {
        [SerializeField]
        private SMSNotificationComponent notification;

        private bool displayChatHistory;

        public override void AddListeners()
        {
            base.AddListeners();
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();
        }

        private void OnSessionEnded(bool succesful)
        {
            // The notification is hidden first and its picture is cleared afterwards.
            Hide(true);
            notification.Flush();
        }

        private void OnHideSMSNotification()
        {
            UIManager.Instance.HidePanel("SMSNotificationPanel");
        }

        private void OnPhoneChatEnded(bool fromFSM, bool autoClose)
        {
            // Only a chat that did not end from the FSM brings the notification panel back.
            if (!fromFSM)
            {
                UIManager.Instance.ShowPanel("SMSNotificationPanel");
            }
        }

        private void OnDisplaySMSNotification(SMSCharacterConfiguration character)
        {
            if (UIManager.Instance.IsPanelOpen("SMSPanel"))
            {
                Hide(true);
            }
            else
            {
                notification.SetCharacter(character);
                notification.Ring();
            DisplayPhone();
            }
        }

        public void DisplayPhone()
        {
            // The shake loop is stopped before the panels switch, so Ring's OnComplete cannot keep
            // restarting on a hidden widget.
            notification.StopRinging();
            // The camera is told to hide its buttons before the SMS panel opens, and this panel
            // closes afterwards.
            Signals.Get<CameraHideButtonsSignal>().Dispatch();
            UIManager.Instance.ShowPanel("SMSPanel");
            UIManager.Instance.HidePanel("SMSNotificationPanel");
        }
    }
}
