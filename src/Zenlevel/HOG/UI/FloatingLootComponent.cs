/*
 * Floating loot icon whose glow effects spin about the z axis while active. EnableGlow and
 * DisableGlow toggle the effects object. Update advances its rotation by angularVelocity degrees
 * per second, so the default of 45 makes a full turn in 8 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class FloatingLootComponent : MonoBehaviour 
    {
        [SerializeField]
        protected Image img;
        [SerializeField]
        protected RectTransform effects;
        [SerializeField]
        protected float angularVelocity = 45;
        [SerializeField]
        protected float yieldTime = 1;


        public Image Img
        {
            get { return img; }
        }

        public float YieldTime
        {
            get { return yieldTime; }
        }

        public void EnableGlow()
        {
            effects.gameObject.SetActive(true);
        }

        public void DisableGlow()
        {
            effects.gameObject.SetActive(false);
        }

        private void Update()
        {
            if(effects.gameObject.activeInHierarchy)
            {
                effects.transform.eulerAngles = new Vector3(0, 0, effects.transform.eulerAngles.z + angularVelocity * Time.deltaTime);
            }
        }
    }
}
