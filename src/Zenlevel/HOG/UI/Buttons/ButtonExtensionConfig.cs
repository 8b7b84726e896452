/*
 * Base asset for one button effect, run on each pointer down and up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlevel.HOG.UI.Buttons
{
	public abstract class ButtonExtensionConfig : ScriptableObject
	{
		public abstract void Execute(ButtonExtensionComponent button, PointerEventData data);
	}
}
