/*
 * Popup view that fills its header and body Text by looking up the given localization IDs; the
 * overlay panel calls SetText before growing the popup open.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.Loca;

namespace Zenlevel.HOG.UI
{
    public class InspectablesPopUp : MonoBehaviour
    {
        [SerializeField]
        private Text headerText = null;

        [SerializeField]
        private Text bodyText = null;

        public void SetText(string headerLocaID, string bodyLocaID)
        {
            headerText.text = Localization.GetLocaText(headerLocaID);
            bodyText.text = Localization.GetLocaText(bodyLocaID);
        }
    }
}
