/*
 * Mirrors a Toggle's state by showing OnGraphic or OffGraphic and scaling this transform to
 * OnScale or OffScale. The listener is added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Zenlevel.HOG.UI {
    [RequireComponent(typeof(Toggle))]
    public class ToggleSwap : MonoBehaviour {

        [Header("Graphics")]
        [SerializeField]
        private GameObject OffGraphic;
        [SerializeField]
        private GameObject OnGraphic;

        [Header("Scale")]
        [SerializeField]
        private float OffScale = 1f;
        [SerializeField]
        private float OnScale = 1f;

        Toggle toggle;

        void Awake()
        {
            this.toggle = GetComponent<Toggle>();

            this.toggle.onValueChanged.AddListener(this.Set);
        }

        void Start ()
        {
            // The listener only fires on changes, so the initial state is applied here once.
            this.Set(toggle.isOn);
        }

        private void OnDestroy()
        {
            this.toggle.onValueChanged.RemoveListener(this.Set);   
        }

        void Set(bool on)
        {
            this.OnGraphic.SetActive(on);
            this.OffGraphic.SetActive(!on);

            if (on)
            {
                // Only x and y scale, and z is kept at 1.
                this.transform.localScale = new Vector3(OnScale, OnScale, 1);
            }
            else
            {
                this.transform.localScale = new Vector3(OffScale, OffScale, 1);
            }
        }
    }
}
