/*
 * Forwards both pointer down and pointer up on a Button to its template config, which runs every
 * extension in it. Events are dropped when no template is set or the Button is disabled or not
 * interactable. Extensions get the same call for down and up and tell them apart from the event
 * data.
 */
using Zenlevel.HOG.UI.Buttons;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Buttons
{
	[RequireComponent(typeof(Button))]
	public class ButtonExtensionComponent : MonoBehaviour,IPointerUpHandler, IPointerDownHandler
	{
		[SerializeField]
		private ButtonExtensionTemplateConfig template;

		private Button button;

		public Button Button
		{
			get
			{
				if(button==null)
				{
					button = GetComponent<Button>();
				}
				return button;
			}
		}
		
		public void OnPointerDown(PointerEventData eventData)
		{
			if(template!=null&&Button.enabled&&Button.interactable)
			{
				template.Execute(this, eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(template!=null&&Button.enabled&&Button.interactable)
			{
				template.Execute(this, eventData);
			}
		}

		public ButtonExtensionTemplateConfig Template
		{
			set
			{
				template = value;
			}

			get
			{
				return template;
			}
		}
	}
}
