/*
 * Pairs a dialog controller with the properties it was opened with, so that Show can reopen it
 * with the same properties.
 */
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.UI
{
    public class DialogHistoryEntry
    {
        public DialogHistoryEntry(IDialogScreenController screen, IDialogProperties properties)
        {
            Screen = screen;
            Properties = properties;
        }

        /// <summary>
        /// Properties stays null here, so Show passes null to the screen.
        /// </summary>
        public DialogHistoryEntry(IDialogScreenController screen)
        {
            Screen = screen;
        }

        public IDialogScreenController Screen { get; set; }

        public IDialogProperties Properties { get; set; }

        public void Show()
        {
            Screen.Show(Properties);
        }
    }
}
