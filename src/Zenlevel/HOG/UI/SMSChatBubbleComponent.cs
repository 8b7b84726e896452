/*
 * Animates a chat bubble coming in: a loading widget stands in for the text or image for delay
 * seconds, then it is destroyed and the real content pops in with a punch scale. Start builds one
 * DOTween sequence that begins with the interval and then gets one callback for each element that
 * is set. Only the image branch reports completion through OnCompleteAction, and it passes false.
 */
using System;
using Zenlevel.HOG.UI.Component;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class SMSChatBubbleComponent : MonoBehaviour
    {
        [SerializeField] private Text message;
        [SerializeField] private Image image;
        /// <summary>
        /// Exposed through MaxWidth only and not read anywhere in this class.
        /// </summary>
        [SerializeField] private float maxWidth = 600;
        /// <summary>
        /// Used both as the wait before the content appears and, halved, as the punch length; for
        /// example, 0.5 gives a 0.25 s punch.
        /// </summary>
        [SerializeField] private float delay = 0.5f;
        [SerializeField] private Vector3 punch = new Vector3(0.2f, 0.2f, 0.2f);
        [SerializeField] LoadingWidget loadingWidget;

        private Action<bool> onCompleteAction;

        public Text Message
        {
            get { return message; }
        }

        public Image Image
        {
            get { return image; }
        }

        public float MaxWidth
        {
            get { return maxWidth; }
        }

        public Action<bool> OnCompleteAction
        {
            get { return onCompleteAction; }
            set { onCompleteAction = value; }
        }

        private void Start()
        {
            // A single widget instance serves both branches, so when both Message and Image are
            // set, the second SetParent leaves it under the image's parent.
            LoadingWidget widget = Instantiate(loadingWidget);
            Sequence sequence = DOTween.Sequence();
            // The interval goes first, so every callback appended after it fires only once the
            // delay has passed.
            sequence.AppendInterval(delay);
            if(Message!=null)
            {
            Message.gameObject.SetActive(false);
            widget.transform.SetParent(Message.transform.parent,false);
                sequence.AppendCallback(() =>
                {
                    Destroy(widget.gameObject);
                    Message.gameObject.SetActive(true);
                    // The punch uses vibrato 10 and elasticity 1.
                    Message.transform.DOPunchScale(punch, delay / 2.0f, 10, 1);
                });
            }
            if(Image!=null)
            {
                Image.gameObject.SetActive(false);
                widget.transform.SetParent(Image.transform.parent, false);
                sequence.AppendCallback(() =>
                {
                    Destroy(widget.gameObject);
                    Image.gameObject.SetActive(true);
                    Image.transform.DOPunchScale(punch, delay / 2.0f, 10, 1).OnComplete(() =>
                        {
                            // This is the only place OnCompleteAction is called, so a text-only
                            // bubble never reports completion.
                            if(OnCompleteAction != null)
                                OnCompleteAction(false);
                        });
                });
            }
        }
    }
}
