/*
 * Fires the animator's "Walk" trigger again and again, waiting a random time drawn from
 * minMaxInterval between firings. The countdown is paused while the SceneEffects feature is
 * restricted: Awake reads the current restriction, and a RestrictionChangedSignal listener,
 * removed in OnDestroy, keeps the flag in step afterwards.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.Timer;
using UnityEngine;

namespace Zenlevel.HOG.FX
{
    public class JailSilhouetteComponent : MonoBehaviour
    {
        [SerializeField]
        private Vector2 minMaxInterval;

        [SerializeField]
        private Animator animator;
        
        private float timer;
        private int animatorHash;
        private bool shouldAnimate = true;

        private void Awake()
        {
            timer = UnityEngine.Random.Range(minMaxInterval.x, minMaxInterval.y);
            animatorHash = Animator.StringToHash("Walk");

            Signals.Get<RestrictionChangedSignal>().AddListener(OnRestrictionChanged);

            this.shouldAnimate = !RestrictionManager.Instance.IsFeatureRestricted(RestrictableFeature.SceneEffects);
        }

        private void OnDestroy()
        {
            Signals.Get<RestrictionChangedSignal>().RemoveListener(OnRestrictionChanged);
        }

        private void OnRestrictionChanged(RestrictableFeature feature, bool isRestricted)
        {
            if(feature == RestrictableFeature.SceneEffects)
            {
                shouldAnimate = !isRestricted;
            }
        }

        private void Update()
        {
            if(!shouldAnimate) {return;}

            // Scaling by TimerManager.TimeScale makes the wait stretch or stop with that scale;
            // with minMaxInterval (2, 5) and a scale of 1, the trigger fires every 2 to 5 seconds.
            timer -= Time.deltaTime * TimerManager.TimeScale;
            if ( timer < 0)
            {
                animator.SetTrigger(animatorHash);
                timer = UnityEngine.Random.Range(minMaxInterval.x, minMaxInterval.y);
            }
        }
    }
}
