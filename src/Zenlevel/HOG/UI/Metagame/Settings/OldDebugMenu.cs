/*
 * Adds a cheat menu button that opens the dialog registered as SettingsDialogOld and then toggles
 * the cheat menu's visibility.
 */
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;

using UnityEngine;

namespace Zenlevel.HOG.UI.Metagame.Settings
{
    public class OldDebugMenu : CheatMenu.CheatMenu.Item
    {
	[CheatMenu.CheatMenu.Button("Open Old Settings")]
	public void Open()
	{
	    ASingleton<UIManager>.Instance.OpenDialog("SettingsDialogOld");
	    ASingleton<CheatMenu.CheatMenu>.Instance.ToggleShow();
	}
    }

}
