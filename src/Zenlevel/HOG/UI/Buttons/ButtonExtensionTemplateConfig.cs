/*
 * Asset bundling button extensions; Execute runs each extension in list order, passing on the same
 * button and pointer event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlevel.HOG.UI.Buttons
{
	[CreateAssetMenu(fileName = "ButtonExtensionTemplate", menuName = "Configuration/UI/Button Template")]
	public class ButtonExtensionTemplateConfig : ScriptableObject
	{
		[SerializeField]
		private ButtonExtensionConfigList extensions;
		
		public void Execute(ButtonExtensionComponent button, PointerEventData data)
		{
			for(int i=0; i<extensions.Count; i++)
			{
				extensions[i].ExtensionConfig.Execute(button,data);
			}
		}
	}
}
