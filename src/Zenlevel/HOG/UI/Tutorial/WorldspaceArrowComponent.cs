/*
 * Floats this object above a hidden object in world space, bobbing up and down, and destroys it
 * once that object is found. It subscribes to ObjectFoundSignal in Awake and unsubscribes only in
 * OnDestroy, so it stays subscribed while disabled.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.UI.Tutorial
{
    public class WorldspaceArrowComponent : MonoBehaviour
    {
        [SerializeField]
        protected HiddenObject hiddenObject;

        [SerializeField]
        private float distance = 1.0f;

        [SerializeField]
        private float speed = 1.0f;

        [SerializeField]
        private float amplitude = 0.01f;

        private void Awake()
        {
            Signals.Get<ObjectFoundSignal>().AddListener(OnObjectFound);
        }

        public void Setup(HiddenObject hiddenObject, float distance = 1.0f, float speed = 1.0f, float amplitude = 0.01f)
        {
            this.distance = distance;
            this.speed = speed;
            this.amplitude = amplitude;

            this.hiddenObject = hiddenObject;

            this.transform.position = hiddenObject.transform.position + new Vector3(0, this.distance, 0);
        }

        private void OnEnable()
        {
            if (this.hiddenObject != null)
            {
                // Re-enabling snaps the arrow back above its object using the stored values.
                this.Setup(this.hiddenObject, this.distance, this.speed, this.amplitude);
            }
        }

        private void Update()
        {
            if (this.hiddenObject != null)
            {
                // Example: distance 1 and amplitude 0.01 keep the arrow between 1.0 and 1.01 above
                // the object.
                var amplitude = (Mathf.Sin(Time.time * this.speed) * 0.5f + 0.5f) * this.amplitude;

                this.transform.position = this.hiddenObject.transform.position + new Vector3(0, this.distance + amplitude, 0);
            }
        }

        private void OnObjectFound(HiddenObject hiddenObject)
        {
            if (this.hiddenObject != null)
            {
                // Matches by Id, not by reference, so another instance with the same Id also
                // removes this arrow.
                if (this.hiddenObject.Id == hiddenObject.Id)
                {
                    this.hiddenObject = null;

                    Destroy(gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            Signals.Get<ObjectFoundSignal>().RemoveListener(OnObjectFound);
        }
    }
}
