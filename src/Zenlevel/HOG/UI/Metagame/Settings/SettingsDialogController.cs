/*
 * Settings dialog that copies stored preferences into its controls and writes them back on change:
 * music, sound effects, mobile-data downloads and camera speed, plus support details and the
 * Facebook connection state. Fill reads everything from HOGSettings, the asset bundle loader and
 * the player model. It runs again after a Facebook logout and after a login succeeds, fails or is
 * cancelled. The three toggles are inverted relative to their stored keys, so a toggle that is on
 * means the feature is off. Control and signal listeners are paired in AddListeners and
 * RemoveListeners.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Facebook;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Settings;
using Zenlevel.Loca;
using Facebook.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Zenlevel.HOG.UI.Metagame.Settings
{
	public class SettingsDialogController : ADialogScreenController
	{
		[SerializeField]
		private Toggle music = null;
		[SerializeField]
		private Image musicBg = null;

		[SerializeField]
		private Toggle sfx = null;
		[SerializeField]
		private Image sfxBg = null;

		[SerializeField]
		private Toggle donwload = null;
		[SerializeField]
		private Image downloadBg = null;

		[SerializeField]
		private Slider cameraSpeed = null;

		[Header("Facebook")]
		[SerializeField]
		private RectTransform connectedPanel = null;
		[SerializeField]
		private RectTransform disconnectedPanel = null;
		[SerializeField]
		private Text facebookName = null;
		[SerializeField]
		private RawImage portrait = null;

		[Header("Support")]
		[SerializeField]
		private Text version = null;
		[SerializeField]
		private Text userId = null;
		[SerializeField]
		private Text batmanId = null;
		[SerializeField]
		private Text support = null;

		[SerializeField]
		private string supportLink = "http://www.studio.example/support";
		[SerializeField]
		private string termsAndConditionsLink = "http://www.studio.example/support";

		public void ConnectFacebook()
		{
			// The lock panel stays up until one of the login signal handlers hides it.
			Signals.Get<ShowLockPanelSignal>().Dispatch(Localization.GetLocaText("ui.settings.facebook.connecting"));
			NetworkLayerManager.Instance.LoginWithFacebook(null);
		}

		public void DisconnectFacebook()
		{
			FacebookManager.Instance.Logout();
			// Refreshes the dialog so the Facebook panels match the new login state.
			Fill();
		}

		public void OnSupportClick()
		{
			Application.OpenURL(supportLink);
		}

		public void OnConditionsClick()
		{
			Application.OpenURL(termsAndConditionsLink);
		}

		public override void AddListeners()
		{
			base.AddListeners();

			music.onValueChanged.AddListener(OnMusicToggle);
			sfx.onValueChanged.AddListener(OnSFXToggle);
			donwload.onValueChanged.AddListener(OnDownloadToggle);
			cameraSpeed.onValueChanged.AddListener(OnCameraValueChange);

			Signals.Get<LoginSuccessfulSignal>().AddListener(OnLoginSuccessful);
			Signals.Get<LoginFailedSignal>().AddListener(OnLoginFailed);
			// A cancelled login is handled the same way as a failed one.
			Signals.Get<LoginCancelledSignal>().AddListener(OnLoginFailed);
		}

		private void OnLoginFailed(AuthenticationProvider arg1)
		{
			Signals.Get<HideLockPanelSignal>().Dispatch();
			Fill();
		}

		private void OnLoginSuccessful(AuthenticationProvider arg1)
		{
			Signals.Get<HideLockPanelSignal>().Dispatch();
			Fill();
		}

		public override void RemoveListeners()
		{
			base.RemoveListeners();

			music.onValueChanged.RemoveListener(OnMusicToggle);
			sfx.onValueChanged.RemoveListener(OnSFXToggle);
			donwload.onValueChanged.RemoveListener(OnDownloadToggle);
			cameraSpeed.onValueChanged.RemoveListener(OnCameraValueChange);

			Signals.Get<LoginSuccessfulSignal>().RemoveListener(OnLoginSuccessful);
			Signals.Get<LoginFailedSignal>().RemoveListener(OnLoginFailed);
			Signals.Get<LoginCancelledSignal>().RemoveListener(OnLoginFailed);
		}

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			Fill();
		}

		private void Fill()
		{
			// Camera speed defaults to 1 when no value has been stored.
			cameraSpeed.value = HOGSettings.GetFloat("camera_speed", 1);
			// The stored default of true gives isOn false, and the background image is shown while
			// the toggle is off.
			music.isOn = !HOGSettings.GetBool("settings_music_on", true);
			musicBg.gameObject.SetActive(!music.isOn);
			sfx.isOn = !HOGSettings.GetBool("settings_sfx_on", true);
			sfxBg.gameObject.SetActive(!sfx.isOn);
			// Download state is read from the loader flag, not from the settings key that
			// OnDownloadToggle also writes.
			donwload.isOn = !Zenlevel.AssetBundle.AssetBundleLoader.IsAllowedToDownloadUnderMobileData;
			downloadBg.gameObject.SetActive(!donwload.isOn);

			support.text = supportLink;
			version.text = ASingleton<HOGBootstrap>.Instance.GameConfig.FullVersion;
			userId.text = ASingleton<ModelManager>.Instance.Player.PlayerId;
			batmanId.text = ASingleton<ModelManager>.Instance.Player.BatmanId.ToString();

			// The connected view needs all three: the SDK initialized, a Facebook login, and the
			// player authenticated through Facebook. Any other mix shows the disconnected panel.
			if (FB.IsInitialized && FB.IsLoggedIn && ModelManager.Instance.Player.AuthenticationProvider == AuthenticationProvider.Facebook)
			{
				connectedPanel.gameObject.SetActive(true);
				disconnectedPanel.gameObject.SetActive(false);
				portrait.texture = FacebookManager.Instance.MyProfilePicture;
				facebookName.text = FacebookManager.Instance.MyName;
			}
			else
			{
				connectedPanel.gameObject.SetActive(false);
				disconnectedPanel.gameObject.SetActive(true);
			}
		}

		public void OnMusicToggle(bool value)
		{
			// Stores the inverse, so turning the toggle on saves music as off; the audio manager
			// then reapplies the volumes.
			HOGSettings.SetBool("settings_music_on", !value);
			ASingleton<HOGAudioManager>.Instance.UpdateVolumes();
			musicBg.gameObject.SetActive(!value);
		}

		public void OnSFXToggle(bool value)
		{
			HOGSettings.SetBool("settings_sfx_on", !value);
			ASingleton<HOGAudioManager>.Instance.UpdateVolumes();
			sfxBg.gameObject.SetActive(!value);
		}

		public void OnDownloadToggle(bool value)
		{
		    // Writes both the settings key and the live loader flag, so the loader sees the change
		    // at once and Fill reads it back the next time.
		    HOGSettings.SetBool("settings_3g_download", !value);
		    Zenlevel.AssetBundle.AssetBundleLoader.IsAllowedToDownloadUnderMobileData = !value;
		    downloadBg.gameObject.SetActive(!value);
		}

		public void OnCameraValueChange(float value)
		{
			HOGSettings.SetFloat("camera_speed", value);
		}

		public override void Close()
		{
			ASingleton<ModelManager>.Instance.Player.Save();
			base.Close();
		}
	}
}
