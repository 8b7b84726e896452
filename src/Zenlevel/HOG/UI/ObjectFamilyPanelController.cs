/*
 * Shows a localized message each time the hidden-object family changes. It fills the family name,
 * a fixed highlight colour and the number of objects left into one text template, and hides the
 * regular hidden-object HUD when set up.
 */
using System.Collections.Generic;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{

    [RequireComponent(typeof(RectTransform))]
    public class ObjectFamilyPanelController : APanelScreenController
    {
        [SerializeField]
        private Text label;
        

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            ASingleton<UIManager>.Instance.HidePanel("HiddenObjectHud");
        }

        public override void AddListeners()
        {
            Signals.Get<UpdateHiddenObjectFamilySignal>().AddListener(OnFamilyChange);
        }

        public override void RemoveListeners()
        {
            Signals.Get<UpdateHiddenObjectFamilySignal>().RemoveListener(OnFamilyChange);
        }

        private void OnFamilyChange(ObjectFamilyType familyType, int objectsLeft)
        {
            // The enum name is itself used as a localization key, so a family value turns into its
            // translated name. "%fontcolor%" is always the same yellow hex colour, and
            // "%numobjectsleft%" is the count as text.
            label.text = Localization.GetLocaText("screen.family.panel.change", new[] { new KeyValuePair<string, string>("%familytype%", Localization.GetLocaText(familyType.ToString())), new KeyValuePair<string, string>("%fontcolor%", "#f9dd10ff"),
            new KeyValuePair<string, string>("%numobjectsleft%", objectsLeft.ToString()) });
        }
    }
}
