/*
 * Abstract MonoBehaviour contract: animate a Transform, then invoke the supplied Action.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
    public abstract class ATransitionComponent : MonoBehaviour
    {
        public abstract void Animate(Transform target, Action callWhenFinished);
    }
}
