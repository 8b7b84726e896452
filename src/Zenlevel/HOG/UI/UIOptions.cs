/*
 * A cheat menu item whose Toggle UI button switches the main canvas object on or off, depending on
 * whether it is active in the hierarchy.
 */
namespace Zenlevel.HOG.UI
{
    using Zenlevel.HOG.CheatMenu;
    public class UIOptions : CheatMenu.Item
    {
        [CheatMenu.Button("Toggle UI")]
        public void ToggleUI()
        {
            UIManager.Instance.MainCanvas.gameObject.SetActive(!UIManager.Instance.MainCanvas.gameObject.activeInHierarchy);
        }
    }
}
