/*
 * Shows a panel whose text comes from a localization id passed in its properties, and hides the
 * panel when a game mode ends. Setting properties resolves the text and moves the panel to the end
 * of its sibling list, which in Unity UI draws it over its siblings. The game-mode-ended listener
 * is registered and removed together with the base listeners.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;
using Utils = Zenlevel.HOG.Utils;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.GameMode;

namespace Source.Zenlevel.HOG.UI.HiddenObject.Panel
{
    public class CustomHiddenObjectListPanelProperties : PanelProperties
    {
        public string LocalizationId;

        public CustomHiddenObjectListPanelProperties(string localizationId)
        {
            LocalizationId = localizationId;
        }
    }

    public class CustomHiddenObjectListPanelController : APanelScreenController<CustomHiddenObjectListPanelProperties>
    {
        [SerializeField]
        private Text text;

        public override void AddListeners()
        {
            base.AddListeners();

            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();

            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);
        }

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            text.text = properties.LocalizationId.GetLocaText();

            transform.SetAsLastSibling();
        }

        private void OnGameModeEnded(GameModeType arg1, GameModeEndedVO arg2)
        {
            // Both signal arguments are ignored, so any game mode ending hides the panel.
            Hide(true);
        }
    }
}
