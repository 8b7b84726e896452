/*
 * Drives the phone chat panel from signals. A start signal spawns an incoming-call notification,
 * and accepting it (a click, or startTheCall) clears old bubbles, slides the notification to the
 * top as the header, and dispatches PhoneCallAcceptedSignal. Message signals spawn typed chat
 * bubbles whose completion, like clicks, goes through Next, which reports the line finished or,
 * once the end signal has set complete, closes the panel. Other signals swap the background
 * sprite, the character expression and the online-status colour. Scene blur is switched on at chat
 * start and off in ClosePanel.
 */
using System;
using System.Collections.Generic;
using Zenlevel.Loca;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.DialogueSystem.Actions;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Messaging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace Zenlevel.HOG.UI
{
    public class SMSPanelController : APanelScreenController, IPointerClickHandler
    {
        [SerializeField]
        private SMSChatBubbleComponent receivedMessagePrefab;

        [SerializeField]
        private SMSChatBubbleComponent sentMessagePrefab;

        [SerializeField]
        private SMSChatBubbleComponent notificationMessagePrefab;

        [SerializeField]
        private SMSChatBubbleComponent receivedPhotoMessagePrefab;

        [SerializeField]
        private SMSChatBubbleComponent sentPhotoMessagePrefab;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private RectTransform notificationsPanel;

        [SerializeField]
        private SMSNotificationComponent notification;

        [SerializeField]
        private DialogueCharacterConfiguration characterConfiguration;

        [SerializeField]
        private DialogueCharacterComponent dialogueCharacterComponent;

        [SerializeField]
        private Image background;

        [SerializeField]
        private Image onlineStatus;

        /// <summary>
        /// Notification accepted as the current call header. Clear scales it away and destroys it.
        /// </summary>
        private SMSNotificationComponent header;

        /// <summary>
        /// Cleared by the start signal and set by the end signal. When set, Next closes the panel
        /// instead of advancing the chat.
        /// </summary>
        private bool complete;

        /// <summary>
        /// Pending call acceptance. While it is non-null, a click accepts the call instead of
        /// advancing.
        /// </summary>
        private Action acceptCallAction;

        private SMSCharacterConfiguration nextCharacter;

        private bool nextDisplayChatHistory;

        Dictionary<string, List<DialogueBoxVO>> history = new Dictionary<string, List<DialogueBoxVO>>();

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();
            // The background stays hidden until a background signal supplies a sprite.
            background.enabled = false;
            dialogueCharacterComponent.SetupCharacter(characterConfiguration);
            // Each properties assignment resets to the "default" expression; signal-driven changes
            // pass true instead.
            dialogueCharacterComponent.SetExpression("default", false);
        }

        public override void AddListeners()
        {
            base.AddListeners();
            Signals.Get<ShowPhoneChatBoxSignal>().AddListener(OnShowPhoneChatBox);
            Signals.Get<StartPhoneChatSignal>().AddListener(OnStartPhoneChatSignal);
            Signals.Get<EndPhoneChatSignal>().AddListener(OnEndPhoneChatSignal);
            Signals.Get<EndGameSessionSignal>().AddListener(OnEndGameSessionSignal);
            Signals.Get<SetSMSBackgroundActionSignal>().AddListener(OnSetSMSBackgroundAction);
            Signals.Get<SetSMSExpressionActionSignal>().AddListener(OnSetSMSExpressionAction);
            Signals.Get<SetPhoneOnlineStatusSignal>().AddListener(OnSetPhoneOnlineStatus);
        }

        /// <summary>
        /// Must unsubscribe the same handlers that AddListeners adds, otherwise a hidden panel
        /// keeps reacting to chat signals.
        /// </summary>
        public override void RemoveListeners()
        {
            Signals.Get<ShowPhoneChatBoxSignal>().RemoveListener(OnShowPhoneChatBox);
            Signals.Get<StartPhoneChatSignal>().RemoveListener(OnStartPhoneChatSignal);
            Signals.Get<EndPhoneChatSignal>().RemoveListener(OnEndPhoneChatSignal);
            Signals.Get<EndGameSessionSignal>().RemoveListener(OnEndGameSessionSignal);
            Signals.Get<SetSMSBackgroundActionSignal>().RemoveListener(OnSetSMSBackgroundAction);
            Signals.Get<SetSMSExpressionActionSignal>().RemoveListener(OnSetSMSExpressionAction);
            Signals.Get<SetPhoneOnlineStatusSignal>().RemoveListener(OnSetPhoneOnlineStatus);
        }

        private void OnSetSMSExpressionAction(string expression)
        {
            dialogueCharacterComponent.SetExpression(expression, true);
        }

        /// <summary>
        /// Tints the contact's online indicator with the colour the narrative sets.
        /// </summary>
        private void OnSetPhoneOnlineStatus(Color status)
        {
            onlineStatus.color = status;
        }

        private void OnSetSMSBackgroundAction(Sprite arg)
        {
            // A null sprite hides the background image rather than showing an empty one.
            if (arg == null)
            {
                background.enabled = false;
            }
            else
            {
                background.enabled = true;
                background.sprite = arg;
            }
        }

        /// <summary>
        /// Both arguments are ignored: any session end wipes the bubbles, the notifications and the
        /// history.
        /// </summary>
        private void OnEndGameSessionSignal(bool arg1, bool skipResultsScreen)
        {
            history.Clear();
            Flush();
        }

        private void OnEndPhoneChatSignal()
        {
            // Set before the delayed close so that any Next arriving in between also closes
            // instead of dispatching another line.
            complete = true;
            Flush();
            // ClosePanel runs from a DOTween sequence 0.1 seconds later, not within this call.
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(0.1f);
            sequence.AppendCallback(ClosePanel);
        }

        private void OnStartPhoneChatSignal(SMSCharacterConfiguration characterConfiguration, bool startTheCall)
        {
            complete = false;
            DisplayCallNotification(characterConfiguration, startTheCall);
            // The blur enabled here is turned off again in ClosePanel.
            SetSceneBlur(true);
        }

        private void DisplayCallNotification(SMSCharacterConfiguration characterConfiguration, bool startTheCall)
        {
            // Clones the notification template; the template itself stays in place and is flushed
            // in Flush.
            SMSNotificationComponent smsNotificationComp = (SMSNotificationComponent)UnityEngine.Object.Instantiate(notification);
            smsNotificationComp.transform.SetParent(notificationsPanel, false);
            smsNotificationComp.SetCharacter(characterConfiguration);
            smsNotificationComp.gameObject.SetActive(true);
            RectTransform notificationTransform = smsNotificationComp.transform as RectTransform;
            // Places the notification just below the panel: with a panel height of 600, y starts
            // at -600.
            notificationTransform.anchoredPosition = new Vector3(0f, -notificationsPanel.rect.height, 0f);

            if (!startTheCall)
            {
                // Without auto-start it slides up by its own height so it peeks in at the bottom:
                // a 120-high notification in a 600-high panel moves from -600 to -480 over 0.5 s.
                notificationTransform.DOAnchorPos(new Vector3(0, -notificationsPanel.rect.height + notificationTransform.rect.height, 0), 0.5f).SetEase(Ease.InOutSine);
            }

            // Nulls itself first so that a second click advances the chat rather than accepting
            // again.
            acceptCallAction = () =>
            {
                acceptCallAction = null;
                // Existing bubbles and the previous header are cleared before this notification
                // becomes the header.
                Clear(() =>
                {
                    header = smsNotificationComp;
                    Sequence sequence = DOTween.Sequence();
                    // Slides the notification to anchored position zero, the top, then dispatches
                    // the acceptance and explodes the notification.
                    sequence.Append(notificationTransform.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.InOutSine));
                    sequence.AppendCallback(() =>
                    {
                        Signals.Get<PhoneCallAcceptedSignal>().Dispatch();
                        smsNotificationComp.Explode();
                    });
                    if (startTheCall)
                    {
                        // Complete(true) jumps the slide to its end and fires the callback now, so
                        // an auto-started call is accepted without waiting 0.5 s.
                        sequence.Complete(true);
                    }
                });
            };

            // An auto-started call is accepted at once, with no click.
            if (startTheCall)
            {
                acceptCallAction();
                acceptCallAction = null;
            }
        }

        /// <summary>
        /// Joins one tween per bubble so all of them fly up to the content height together in 0.25
        /// s and each destroys itself. The header shrink is appended after them, then onComplete.
        /// With nothing to remove, the sequence still runs onComplete.
        /// </summary>
        public void Clear(Action onComplete)
        {
            Sequence sequence = DOTween.Sequence();

            for (int i = 0; i < scrollRect.content.childCount; ++i)
            {
                Transform child = scrollRect.content.GetChild(i);
                RectTransform rectTransform = child as RectTransform;
                sequence.Join(rectTransform.DOAnchorPosY(scrollRect.content.rect.height, 0.25f).SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        Destroy(rectTransform.gameObject);
                    }));
            }
            // A local copy, so the destroy callback removes this header even after the accept
            // closure assigns a new one to the field.
            SMSNotificationComponent header = this.header;
            if (header != null)
            {
                (header.transform as RectTransform).pivot = new Vector2(0.5f, 0.5f);
                sequence.Append(header.transform.DOScale(0f, 0.25f).OnComplete(() =>
                {
                    Destroy(header.gameObject);
                }));
            }
            sequence.AppendCallback(() => onComplete());
        }

        /// <summary>
        /// Picks the prefab by message type and whether a sprite is attached, playing a sound for
        /// received and sent messages only. Notification and unknown types share the notification
        /// prefab and play no sound. The bubble is parented under the scroll content and its text
        /// is localized.
        /// </summary>
        SMSChatBubbleComponent CreateChatBubble(DialogueBoxVO vo)
        {
            SMSChatBubbleComponent chatPrefab;

            switch (vo.MessageType)
            {
                case SMSMessageType.Received:
                    ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/phone/phone_sms_recieved");
                    if (vo.Sprite != null)
                    {
                        chatPrefab = (SMSChatBubbleComponent)UnityEngine.Object.Instantiate(receivedPhotoMessagePrefab);
                        chatPrefab.Image.sprite = vo.Sprite;
                    }
                    else
                    {
                        chatPrefab = (SMSChatBubbleComponent)UnityEngine.Object.Instantiate(receivedMessagePrefab);
                    }
                    break;
                case SMSMessageType.Sent:
                    ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/phone/phone_sms_send");
                    if (vo.Sprite != null)
                    {
                        chatPrefab = (SMSChatBubbleComponent)UnityEngine.Object.Instantiate(sentPhotoMessagePrefab);
                        chatPrefab.Image.sprite = vo.Sprite;
                    }
                    else
                    {
                        chatPrefab = (SMSChatBubbleComponent)UnityEngine.Object.Instantiate(sentMessagePrefab);
                    }
                    break;
                case SMSMessageType.Notification:
                    chatPrefab = (SMSChatBubbleComponent)UnityEngine.Object.Instantiate(notificationMessagePrefab);
                    break;
                default:
                    chatPrefab = (SMSChatBubbleComponent)UnityEngine.Object.Instantiate(notificationMessagePrefab);
                    break;
            }

            chatPrefab.transform.SetParent(scrollRect.content, false);

            // Some prefabs may have no Message text, so text and width handling is skipped for
            // them.
            if (chatPrefab.Message != null)
            {
                chatPrefab.Message.text = Localization.GetLocaText(vo.LocalizationValue);

                // Forces a layout pass so the rect width reflects the new text before it is
                // compared.
                Canvas.ForceUpdateCanvases();

                // Long text is pinned to MaxWidth: with a MaxWidth of 400 and a measured width of
                // 520, preferredWidth becomes 400. Shorter text keeps its natural width.
                if (((RectTransform) chatPrefab.Message.transform).rect.width > chatPrefab.MaxWidth)
                {
                    chatPrefab.Message.GetComponent<LayoutElement>().preferredWidth = chatPrefab.MaxWidth;
                }
            }

            // When the bubble reports completion it calls Next, which advances or closes the chat.
            chatPrefab.OnCompleteAction = Next;
            return chatPrefab;
        }

        private void OnShowPhoneChatBox(DialogueBoxVO vo)
        {
            
            CreateChatBubble(vo);

            // 0 is the bottom of a ScrollRect, so the view jumps to the newest bubble.
            scrollRect.verticalNormalizedPosition = 0.0f;

            Canvas.ForceUpdateCanvases();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Moves the panel to last among its siblings so it draws above them.
            transform.SetAsLastSibling();

            scrollRect.verticalNormalizedPosition = 0.0f;

            Canvas.ForceUpdateCanvases();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click accepts a pending call first; otherwise it advances with skip set.
            if (acceptCallAction != null)
            {
                acceptCallAction();
            }
            else
            {
                Next(true);
            }
        }

        public void ClosePanel()
        {
            Signals.Get<PhoneChatClosedSignal>().Dispatch();
            Signals.Get<CameraUnhideButtonsSignal>().Dispatch();

            // The panel is hidden by the id "SMSPanel", which must match its registration in
            // UIManager.
            ASingleton<UIManager>.Instance.HidePanel("SMSPanel");

            SetSceneBlur(false);
        }

        public void Next(bool skip = false)
        {
            // While the chat runs, the finished line is reported with the skip flag; after the end
            // signal, the same call closes the panel.
            if (!complete)
            {
                Signals.Get<PhoneChatLineFinishedSignal>().Dispatch(skip);
            }
            else if (complete)
            {
                ClosePanel();
            }
        }

        public void Flush()
        {
            // Clears the template's state, the chat bubbles, the spawned notifications and the
            // history.
            notification.Flush();
            Utils.ClearListContent(scrollRect.content);
            Utils.ClearListContent(notificationsPanel);
            history.Clear();
        }

        void SetSceneBlur(bool newState)
        {
            // With no main camera, the blur is left unchanged.
            if(Camera.main == null)
            {
                return;
            }

            GraphicsConfig graphicsConfig = Camera.main.GetComponent<GraphicsConfig>();
            // Cameras without GraphicsConfig are skipped.
            if (graphicsConfig != null)
            {
                Camera.main.GetComponent<GraphicsConfig>().Blur = newState;
            }
        }
    }
}
