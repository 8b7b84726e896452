using System;
using Zenlevel.HOG.CheatMenu;
using UnityEngine;

namespace HOG.NativePopup
{
    public static class NativePopupWrapper
    {
        public static void Alert(string title, string message, string ok, Action OKCallback = null)
        {
            MNPopup popup = new MNPopup(title, message);
            popup.AddAction(ok, () =>
            {
                if (OKCallback != null)
                {
                    OKCallback();
                }
            });
            popup.Show();
        }
    }

#if UNITY_EDITOR || CHEATS
    class NativePopupWrapperCheat : CheatMenu.Item {
        [CheatMenu.Button("Test Alert")]
	    public void Test()
	    {
            NativePopupWrapper.Alert("Test", "testing alert!",  "OK");
	    }
    }
#endif
}
