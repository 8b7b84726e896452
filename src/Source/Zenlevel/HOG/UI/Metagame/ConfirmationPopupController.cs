/*
 * Shows a localized confirmation popup configured through ConfirmationPopupProperties. When the
 * properties are set, the label and message keys are resolved through Localization. Each button
 * handler closes the dialog and then runs its optional callback. If CancelAction is left null, the
 * popup has a single button.
 */
namespace Source.Zenlevel.HOG.UI.Metagame
{
	using global::Zenlevel.HOG.UI;
	using global::Zenlevel.Loca;
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	[Serializable]
	public class ConfirmationPopupProperties: DialogProperties
	{
		public Action AcceptAction = null;
		public Action CancelAction = null;
		public string AcceptLabelLocaId;
		public string CancelLabelLocaId;
		public string MessageLocaId;

		public ConfirmationPopupProperties() : base(false)
		{}
	}

	public class ConfirmationPopupController : ADialogScreenController<ConfirmationPopupProperties>
	{
		[SerializeField] private Text acceptButtonText;
		[SerializeField] private Text cancelButtonText;
		[SerializeField] private GameObject acceptButton;
		[SerializeField] private GameObject cancelButton;
		[SerializeField] private Text message;
			
		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			// A null or empty label id falls back to the shared OK or Cancel key, so callers pass
			// an id only for custom wording.
			if (string.IsNullOrEmpty(properties.AcceptLabelLocaId))
			{
				acceptButtonText.text = Localization.GetLocaText("ui.global.ok");
			} else
			{
				acceptButtonText.text = Localization.GetLocaText(properties.AcceptLabelLocaId);
			}
			if (string.IsNullOrEmpty(properties.CancelLabelLocaId))
			{
				cancelButtonText.text = Localization.GetLocaText("ui.global.cancel");
			} else
			{
				cancelButtonText.text = Localization.GetLocaText(properties.CancelLabelLocaId);
			}
			message.text = Localization.GetLocaText(properties.MessageLocaId);
			// The cancel button is hidden whenever CancelAction is null, even if a custom cancel
			// label was given.
			cancelButton.SetActive(properties.CancelAction != null);
		}

		public void Accept()
		{
			// Close is called before the callback, so the callback runs after Close has returned.
			// A null callback means the button only closes the popup.
			Close();
			if (properties.AcceptAction != null)
			{
				properties.AcceptAction();
			}
		}

		public void Cancel()
		{
			Close();
			if (properties.CancelAction != null)
			{
				properties.CancelAction();
			}		
		}
	}
}
