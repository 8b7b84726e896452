// The settings dialog in a game started from the host's Init scene: its toggles reach the audio manager (the FMOD
// stand-in, banks from the stand-in CDN) and outlive a restart; its Facebook connect ends not connected.
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame.Settings;

/// <summary>
/// Each test starts from a fresh engine and save folder, because the assembly-wide NewSession
/// attribute resets everything first; only Restart within a test keeps the save folder.
/// </summary>
public class SettingsTests
{
    /// <summary>Starts (or restarts) the game and opens the settings dialog as its prefab holds it.</summary>
    static SettingsDialogController Open(bool restart = false)
    {
        // Restart resets every object and static but reuses the current save folder, so whatever
        // the reopened dialog shows has to come from what the game saved.
        if (restart) Game.Restart();
        else Game.Boot();
        // The slider's maximum is raised to 2 before the dialog opens, because a Unity slider
        // clamps its value to its range; with the default maximum of 1, the later 1.5 would be
        // stored as 1 and the round-trip check would fail.
        var dialog = ScreenKit.Screen<SettingsDialogController>("SettingsDialog", d => d.Get<Slider>("cameraSpeed").maxValue = 2);
        UIManager.Instance.OpenDialog("SettingsDialog");
        return dialog;
    }

    [Fact]
    public void SettingsReachTheAudioAndOutliveARestart()
    {
        // The metagame music is already playing at full volume, which is the baseline the toggle
        // clicks change.
        var dialog = Open();
        var audio = HOGAudioManager.Instance;
        Assert.True(audio.IsEventPlaying("event:/music/metagame_1"));
        Assert.Equal(1f, audio.GetVcaVolume(HOGAudioManager.VCA_MUSIC));

        // The music toggle alone sets only the music VCA to 0, while the sfx VCA stays at 1 and
        // the global mute stays off.
        EventSystem.SendClick(dialog.Get<Toggle>("music").gameObject);
        Assert.Equal(0f, audio.GetVcaVolume(HOGAudioManager.VCA_MUSIC));
        Assert.Equal(1f, audio.GetVcaVolume(HOGAudioManager.VCA_SFX));
        Assert.False(FMODUnity.RuntimeManager.Muted);
        // Both off mutes everything.
        EventSystem.SendClick(dialog.Get<Toggle>("sfx").gameObject);
        Assert.True(FMODUnity.RuntimeManager.Muted);
        EventSystem.SendClick(dialog.Get<Toggle>("donwload").gameObject);
        Assert.True(AssetBundleLoader.IsAllowedToDownloadUnderMobileData);
        dialog.Get<Slider>("cameraSpeed").value = 1.5f;
        dialog.Close();

        // The static flag is forced back to false before the restart, so reading it as true
        // afterwards shows it was restored from the save and not left over in memory.
        AssetBundleLoader.IsAllowedToDownloadUnderMobileData = false;
        dialog = Open(restart: true);
        Assert.True(FMODUnity.RuntimeManager.Muted);
        Assert.True(AssetBundleLoader.IsAllowedToDownloadUnderMobileData);
        // These expectations mean the audio toggles read on when their sound is off, and the
        // download toggle reads off once mobile downloads are allowed.
        Assert.True(dialog.Get<Toggle>("music").isOn);
        Assert.True(dialog.Get<Toggle>("sfx").isOn);
        Assert.False(dialog.Get<Toggle>("donwload").isOn);
        Assert.Equal(1.5f, dialog.Get<Slider>("cameraSpeed").value);
    }

    [Fact]
    public void FacebookConnectEndsNotConnected()
    {
        var dialog = Open();
        // The lock panel's contents are used as a marker: they turn on when the connect attempt
        // starts and turn off when it finishes.
        var lockPanel = ScreenKit.Screen<LockPanelController>("LockPanel");
        UIManager.Instance.ShowPanel("LockPanel");
        var disconnected = dialog.Get<RectTransform>("disconnectedPanel");
        // The connect button is built on layer 5, Unity's UI layer, under the disconnected panel
        // and wired to ConnectFacebook, so the click goes through the event system.
        var connect = new GameObject("Connect", typeof(RectTransform), typeof(Image), typeof(Button)) { layer = 5 };
        connect.transform.SetParent(disconnected, false);
        connect.GetComponent<Button>().onClick.AddListener(dialog.ConnectFacebook);

        var contents = lockPanel.Get<GameObject>("contents");
        // The contents start off, so seeing them active right after the click shows the connect
        // call turned them on.
        contents.SetActive(false);

        EventSystem.SendClick(connect);
        Assert.True(contents.activeSelf);
        // Up to 600 frames are run until the contents hide again, which marks the end of the
        // connect attempt.
        Assert.True(EngineLoop.Run(() => !contents.activeSelf, maxFrames: 600));

        // With no login, the player stays a guest and the disconnected panel keeps showing.
        Assert.False(FB.IsLoggedIn);
        Assert.Equal(AuthenticationProvider.Guest, ModelManager.Instance.Player.AuthenticationProvider);
        Assert.True(disconnected.gameObject.activeSelf);
        Assert.False(dialog.Get<RectTransform>("connectedPanel").gameObject.activeSelf);
    }
}
