/*
 * Shakes a button's anchored position by shakeAmount over animDuration on each pointer down and
 * up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Zenlevel.HOG.UI.Buttons
{
	[CreateAssetMenu(fileName = "ShakeButtonExtension", menuName = "Configuration/UI/Button Extensions/Shake")]
	public class ShakeButtonExtensionConfig : ButtonExtensionConfig
	{
		[SerializeField]
		private float shakeAmount;

		[SerializeField]
		private float animDuration = 0.1f;
		
		/// <summary>
		/// Shared by every button using this asset; an unfinished shake is completed before a new
		/// one starts.
		/// </summary>
		Tween lastTween;
		
		public override void Execute(ButtonExtensionComponent button, PointerEventData data)
		{
			if(lastTween != null&&!lastTween.IsComplete())
			{
				lastTween.Kill(true);
			}

			lastTween = button.GetComponent<RectTransform>().DOShakeAnchorPos(animDuration,shakeAmount);
		}
	}
}
