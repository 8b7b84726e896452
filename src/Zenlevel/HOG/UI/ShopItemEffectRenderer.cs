/*
 * Holds the icon and label of one effect line under a shop pack; ShopItemRendererComponent
 * instantiates it per pack content and sets both.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
    public class ShopItemEffectRenderer : MonoBehaviour
    {
        #region InEditorProperties

        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text label;

        public Image Icon
        {
            get { return icon; }
        }

        public Text Label
        {
            get { return label; }
        }

        #endregion InEditorProperties
    }
}
