/*
 * Shows and hides a lock overlay through two signals. ShowLockPanelSignal carries the message
 * text: the panel moves to the top of its sibling order, activates its contents and displays the
 * message. HideLockPanelSignal only deactivates the contents. Both handlers are attached and
 * detached in the controller's AddListeners and RemoveListeners overrides.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.TutorialSystem;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShowLockPanelSignal : ASignal<string>
{

}

public class HideLockPanelSignal : ASignal
{

}

public class LockPanelController : Zenlevel.HOG.UI.APanelScreenController
{
    [SerializeField] private GameObject contents;
    [SerializeField] private Text lockText;

    public override void AddListeners()
    {
        base.AddListeners();
        Signals.Get<ShowLockPanelSignal>().AddListener(OnShowLock);
        Signals.Get<HideLockPanelSignal>().AddListener(OnHideLock);
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();
        Signals.Get<ShowLockPanelSignal>().RemoveListener(OnShowLock);
        Signals.Get<HideLockPanelSignal>().RemoveListener(OnHideLock);
    }

    private void OnHideLock()
    {
        contents.SetActive(false);
    }

    private void OnShowLock(string lockMessage)
    {
        // Unity UI draws the last sibling on top, so the overlay covers other screens under the
        // same parent even if they were opened after it.
        transform.SetAsLastSibling();
        contents.SetActive(true);
        lockText.text = lockMessage;
    }
}
