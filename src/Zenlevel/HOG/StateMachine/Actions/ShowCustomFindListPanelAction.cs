/*
 * Opens the panel named CustomHiddenObjectListPanel through the UI manager, passing
 * LocalizationKey in its properties, and finishes in the same frame without waiting for the panel.
 */
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using HutongGames.PlayMaker;
using Source.Zenlevel.HOG.UI.HiddenObject.Panel;

namespace Zenlevel.HOG.StateMachine.Actions
{
    [ActionCategory("Deadline")]
    public class ShowCustomFindListPanelAction : FsmStateAction
    {
        [LocalizationField]
        public string LocalizationKey;

        public override void OnEnter()
        {
            UIManager.Instance.ShowPanel("CustomHiddenObjectListPanel", new CustomHiddenObjectListPanelProperties(LocalizationKey));

            Finish();
        }
    }
}
