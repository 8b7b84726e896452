/*
 * Provides a generic accept/cancel popup. The caller fills NotificationPopupProperties with
 * localization ids and optional callbacks. When the properties are set, the controller writes
 * localized text into whichever labels are assigned. Accept and Cancel each call Close before
 * invoking their own callback.
 */
using System;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace Source.Zenlevel.HOG.UI.Metagame
{
    [Serializable]
    public class NotificationPopupProperties : DialogProperties
    {
        /// <summary>
        /// Both callbacks may be null, in which case the matching button only closes the popup.
        /// </summary>
        public Action AcceptAction;
        public Action CloseAction;
        public string AcceptLabelLocaId;
        public string CancelLabelLocaId;
        public string MessageLocaId;

        public NotificationPopupProperties() : base(false) { }
    }

    public class NotificationPopupDialogController : ADialogScreenController<NotificationPopupProperties>
    {
        [SerializeField] private Text acceptButtonText;
        [SerializeField] private Text cancelButtonText;
        [SerializeField] private Text message;

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            // Every label is optional, so a prefab can leave a Text unassigned and the matching id
            // is simply not looked up.
            if (acceptButtonText != null)
            {
                acceptButtonText.text = Localization.GetLocaText(properties.AcceptLabelLocaId);
            }
            if (cancelButtonText != null)
            {
                cancelButtonText.text = Localization.GetLocaText(properties.CancelLabelLocaId);
            }
            if (message != null)
            {
                message.text = Localization.GetLocaText(properties.MessageLocaId);
            }
        }

        public void Accept()
        {
            // Close is called before the callback, so anything the callback opens comes after this
            // dialog's close request.
            Close();

            if (properties.AcceptAction != null)
            {
                properties.AcceptAction();
            }
        }

        public void Cancel()
        {
            Close();

            if (properties.CloseAction != null)
            {
                properties.CloseAction();
            }
        }
    }
}
