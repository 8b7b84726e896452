using System;
using DG.Tweening;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// DOTween based transition component: Moves a UI Element from an out to an in position in a given time frame.
	/// </summary>
	public class TweenTransitionComponent : ATransitionComponent
	{
		[SerializeField]
		private float tweenDuration = 0.5f;

		[SerializeField]
		private Vector2 outPosition;

		[SerializeField]
		private Vector2 inPosition;

		private Tween currentTween;

		public override void Animate(Transform target, Action callWhenFinished)
		{
			// The target must be a RectTransform, or the cast throws.
			RectTransform rectTarget = (RectTransform)target;
			rectTarget.anchoredPosition = this.outPosition;
			// The element jumps to outPosition and then moves to inPosition.
			this.currentTween = rectTarget.DOAnchorPos(this.inPosition, this.tweenDuration);
			this.currentTween.OnComplete(() => { callWhenFinished(); });
		}
	}
}
