/*
 * Holds the image for one evidence entry in the results and lets other code read or replace it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HOG.UI.HiddenObject
{
    public class ResultEvidenceComponent : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        public Image Image
        {
            get { return image; }
            set { this.image = value; }
        }
    }
}
