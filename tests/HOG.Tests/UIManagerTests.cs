// UIManager queues a lower-priority dialog behind the open one, shows it when a click closes the first, and closes back to it.
using Source.Zenlevel.HOG.UI.Metagame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;

/// <summary>
/// Checks UIManager's dialog queue with three notification popups that Popup registers, each fading
/// out through a CanvasGroup when its Accept button calls Accept. A second dialog with no priority
/// waits behind the open one and becomes current as soon as the first starts closing. The first is
/// deactivated only after its fade has run, and DialogClosedSignal fires once for it. A third
/// dialog opened over the current one hides it, and closing the third shows it again.
/// </summary>
public class UIManagerTests
{
    static NotificationPopupDialogController Popup(string id, out Button accept)
    {
        var go = new GameObject(id, typeof(RectTransform), typeof(CanvasGroup));
        var popup = go.AddComponent<NotificationPopupDialogController>();
        // The animOut fade is set to fade out, which the test sees as the closed popup ending at
        // alpha 0.
        popup.Set("animOut", go.AddComponent<FadeScreenTransition>().Set("fadeOut", true));
        accept = new GameObject("Accept", typeof(RectTransform)).AddComponent<Button>();
        accept.transform.SetParent(go.transform, false);
        accept.onClick.AddListener(popup.Accept);
        UIManager.Instance.RegisterScreen(id, popup, go.transform);
        return popup;
    }

    [Fact]
    public void DialogsQueueByPriorityAndCloseBack()
    {
        var canvas = new GameObject("MainUI", typeof(RectTransform), typeof(Canvas));
        new GameObject("Panels", typeof(RectTransform), typeof(PanelUILayer)).transform.SetParent(canvas.transform, false);
        var dialogs = new GameObject("Dialogs", typeof(RectTransform), typeof(DialogUILayer)).GetComponent<DialogUILayer>();
        dialogs.transform.SetParent(canvas.transform, false);
        // UIManager is added only after the Panels and Dialogs layers are children of the canvas.
        canvas.AddComponent<UIManager>();
        Button firstAccept, unused;
        var first = Popup("First", out firstAccept);
        var second = Popup("Second", out unused);
        var third = Popup("Third", out unused);

        UIManager.Instance.OpenDialog("First");
        // Priority None with SuppressPrefabProperties puts Second in the queue instead of over
        // First, so it stays inactive.
        UIManager.Instance.OpenDialog("Second", new NotificationPopupProperties { DialogPriority = DialogPriority.None, HideOnForegroundLost = true, SuppressPrefabProperties = true });
        Assert.True(first.IsVisible);
        Assert.False(second.gameObject.activeSelf);

        int firstClosed = 0;
        Signals.Get<DialogClosedSignal>().AddListener(dialog => firstClosed += ReferenceEquals(dialog, first) ? 1 : 0);
        EventSystem.SendClick(firstAccept.gameObject);
        // Second becomes current at once, while First stays active during its fade.
        Assert.Same(second, UIManager.Instance.CurrentDialog);
        Assert.True(first.gameObject.activeSelf);
        // Frames run until First has deactivated and the Dialogs layer has no transition in
        // progress.
        Assert.True(EngineLoop.Run(() => !first.gameObject.activeSelf && !dialogs.ScreenTransitionInProgress));
        Assert.Equal(0f, first.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, firstClosed);

        UIManager.Instance.OpenDialog("Third");
        Assert.False(second.IsVisible);
        // Closing Third returns to Second, which is visible and current again.
        UIManager.Instance.CloseDialog("Third");
        Assert.True(second.IsVisible);
        Assert.Same(second, UIManager.Instance.CurrentDialog);
    }
}
