using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
    /// <summary>
    /// Navigation panel dependent transition.
    /// 
    /// This component uses the transition of the NavigationPanelController and plays it within
    /// the dynamic element animations
    /// </summary>
    public class NavigationPanelDependentTransition : ATransitionComponent {

        // request out or in transition
        [SerializeField]
        protected bool outTransition;

        /// <summary>
        /// This forwards to the shared static transitions of NavigationPanelController.
        /// </summary>
        public override void Animate(Transform target, Action callWhenFinished)
        {
            if (outTransition)
            {
                // If that transition is null, nothing plays and callWhenFinished is never called,
                // so a caller waiting on it stays blocked.
                if (NavigationPanelController.OutTransitionStatic != null)
                {
                    NavigationPanelController.OutTransitionStatic.Animate(target, callWhenFinished);
                }
            }
            else
            {
                if (NavigationPanelController.InTransitionStatic != null)
                {
                    NavigationPanelController.InTransitionStatic.Animate(target, callWhenFinished);
                }
            }
        }
    }
}
