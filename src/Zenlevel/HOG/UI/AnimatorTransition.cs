/*
 * Drives an Animator's "Open" bool, flipping it on each Animate call so that calls alternate
 * between opening and closing. The finish callback is stored and runs when OnFinish is called, or
 * at once if no Animator was found in Awake.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	[RequireComponent(typeof(Animator))]
	public class AnimatorTransition : ATransitionComponent
	{
		private Animator animator;

		private Action onFinishAction;
        
		private bool isOpen;

		public Action OnFinishAction
		{
			get
			{
				return onFinishAction;
			}
		}
		
		public Animator Animator
		{
			get
			{
				if(animator==null)
				{
					animator = GetComponent<Animator>();
				}
				return animator;
			}
		}
		
		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public override void Animate(Transform target, Action callWhenFinished)
		{
			isOpen = !isOpen;
			onFinishAction = callWhenFinished;

			if (animator != null)
			{
				animator.SetBool("Open", isOpen);
			}
		    else if (onFinishAction != null)
			{
				onFinishAction();
			}
		}

		public void OnFinish()
		{
			if (OnFinishAction != null)
			{
				OnFinishAction();
			}
		}
	}
}
