/*
 * Tweens a button's scale: an event with a null pointerPress scales it to scaleAmount, and any
 * other event returns it to 1, each over animDuration with scaleEase.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Zenlevel.HOG.UI.Buttons
{
	[CreateAssetMenu(fileName = "ScaleButtonExtension", menuName = "Configuration/UI/Button Extensions/Scale")]
	public class ScaleButtonExtensionConfig : ButtonExtensionConfig
	{
		[SerializeField]
		private float scaleAmount;

		[SerializeField]
		private float animDuration = 0.1f;
		
		[SerializeField]
		private Ease scaleEase = Ease.Linear;

		/// <summary>
		/// One tween per asset, shared by every button using it; Kill(true) jumps an unfinished
		/// tween to its end before the next starts.
		/// </summary>
		Tween lastTween;
		
		public override void Execute(ButtonExtensionComponent button, PointerEventData data)
		{
			if(lastTween != null&&!lastTween.IsComplete())
			{
				lastTween.Kill(true);
			}
			
			if(data.pointerPress==null)
			{
				lastTween = button.transform.DOScale(scaleAmount,animDuration).SetEase(scaleEase);
			}
			else
			{
				lastTween = button.transform.DOScale(1f,animDuration).SetEase(scaleEase);
			}
		}
	}
}
