/*
 * Holds serialized references to a photo Image and a caption Text and exposes them read-only for
 * code that fills a polaroid-style picture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class PolaroidFoto : MonoBehaviour
    {
        [SerializeField]
        private Image foto = null;

        [SerializeField]
        private Text text = null;

        public Image Foto
        {
            get { return foto; }
        }

        public Text Text
        {
            get { return text; }
        }
    }
}
