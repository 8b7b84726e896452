/*
 * Unity Button subclass that carries serialized references to an icon Image and a label Text. Both
 * are exposed as read-write properties so callers can swap or restyle them.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Zenlevel.HOG.UI {
    public class IconButton : Button {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private Text label;
        
        public Image Icon {
            get { return icon; }
            set { icon = value; }
        }

        public Text Label {
            get { return label; }
            set { label = value; }
        }
    }
}
