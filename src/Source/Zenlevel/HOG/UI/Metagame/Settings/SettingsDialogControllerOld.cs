namespace Source.Zenlevel.HOG.UI.Metagame.Settings
{
    using global::Zenlevel.HOG.Settings;
    using global::Zenlevel.AssetBundle;
    using global::Zenlevel.HOG.UI;
    using global::Zenlevel.HOG.Messaging;
    using global::Zenlevel.HOG.Model;
    using global::Zenlevel.HOG.Network;
    using global::Zenlevel.HOG.Facebook;
    using global::Zenlevel.HOG.Transactions;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Settings dialog that is used to setup connection to Facebook or SNS login.
    /// </summary>
    public class SettingsDialogControllerOld : ADialogScreenController
    {
        #region Buttons

        /// <summary>
        /// Button used for guest login.
        /// </summary>
        [SerializeField] private Button guestLogin;

        /// <summary>
        /// Button used for facebook login.
        /// </summary>
        [SerializeField] private Button loginButton;

        /// <summary>
        /// Button used for facebook logout.
        /// </summary>
        [SerializeField] private Button logoutButton;

        #endregion

        /// <summary>
        /// The paige.
        /// </summary>
        [SerializeField] private Image paige;

        /// <summary>
        /// The bat sprite.
        /// </summary>
        [SerializeField] private Sprite batSprite;

        /// <summary>
        /// The paige sprite.
        /// </summary>
        [SerializeField] private Sprite paigeSprite;

        #region Inputs

        /// <summary>
        /// The guest id.
        /// </summary>
        [SerializeField] private InputField guestId;

        /// <summary>
        /// The sync interval.
        /// </summary>
        [SerializeField] private InputField syncInterval;

        /// <summary>
        /// The sync size.
        /// </summary>
        [SerializeField] private InputField syncBatchSize;

        /// <summary>
        /// The mobile data.
        /// </summary>
        [SerializeField]
        private Toggle mobileData;

        /// <summary>
        /// The radio button for audio on or off.
        /// </summary>
        [SerializeField]
        private Toggle audioOn;

        #endregion

        #region ADialogScreen

        /// <summary>
        /// Called when properties set.
        /// </summary>
        protected override void OnPropertiesSet()
        {
            // Fill runs after the base class has applied the properties, so the dialog shows the
            // player and connection state current at that moment.
            base.OnPropertiesSet();

            this.Fill();
        }

        /// <summary>
        /// Adds the listeners.
        /// </summary>
        public override void AddListeners()
        {
            base.AddListeners();

            // Either outcome of a login attempt refills the dialog, which brings back the buttons
            // that were made non-interactable when the attempt started.
            Signals.Get<LoginFailedSignal>().AddListener(this.OnLoginFailed);
            Signals.Get<LoginSuccessfulSignal>().AddListener(this.OnLoginSuccessful);

            // The toggle is set before its listener is attached, so this initial assignment does
            // not fire MobileDataChanged and does not write the setting back.
            this.mobileData.isOn = AssetBundleLoader.IsAllowedToDownloadUnderMobileData;
            this.mobileData.onValueChanged.AddListener(this.MobileDataChanged);
            
            // Music defaults to on when the "settings_music_on" key has never been stored.
            this.audioOn.isOn = HOGSettings.GetBool("settings_music_on", true);
            this.audioOn.onValueChanged.AddListener(this.OnAudioChanged);
        }

        /// <summary>
        /// Removes the listeners.
        /// </summary>
        public override void RemoveListeners()
        {
            base.RemoveListeners();

            Signals.Get<LoginFailedSignal>().RemoveListener(this.OnLoginFailed);
            Signals.Get<LoginSuccessfulSignal>().RemoveListener(this.OnLoginSuccessful);

            this.mobileData.onValueChanged.RemoveListener(this.MobileDataChanged);
            this.audioOn.onValueChanged.RemoveListener(this.OnAudioChanged);
        }

        #endregion

        /// <summary>
        /// Handles the mobile data change.
        /// </summary>
        /// <param name="on"> On/Off</param>
        private void MobileDataChanged(bool on)
        {
            // The choice is stored under "settings_3g_download" and also applied straight to the
            // loader, so it takes effect without a restart.
            HOGSettings.SetBool("settings_3g_download", on);
            AssetBundleLoader.IsAllowedToDownloadUnderMobileData = on;
        }

        /// <summary>
        /// Handles the Audio data change.
        /// </summary>
        /// <param name="on"> On/Off</param>
        private void OnAudioChanged(bool on)
        {
            HOGSettings.SetBool("settings_music_on", on);
            // Mute takes the opposite of the toggle: toggle on means not muted.
            global::Zenlevel.HOG.Audio.HOGAudioManager.Instance.Mute(!on);
        }

        #region Login callbacks

        /// <summary>
        /// Called when the login is successful.
        /// </summary>
        /// <param name="provider">
        /// The provider used for login.
        /// </param>
        private void OnLoginSuccessful(AuthenticationProvider provider)
        {
            this.Fill();
        }

        /// <summary>
        /// Called when the login is unsuccessful.
        /// </summary>
        /// <param name="provider">
        /// The provider used for login.
        /// </param>
        private void OnLoginFailed(AuthenticationProvider provider)
        {
            this.Fill();
        }

        #endregion

        #region UI callbacks

        /// <summary>
        /// Called on changing the guest id, it sets up the new guestId.
        /// </summary>
        /// <param name="value"> New guestID. </param>
        public void OnGuestIdChange(string value)
        {
            // The value is read from the input field rather than from the parameter.
            ModelManager.Instance.Player.GuestId = this.guestId.text;
        }

        /// <summary>
        /// Called when the sync interval is changed. It changes the sync intervals and restarts the transaction manager.
        /// </summary>
        /// <param name="value">
        /// New sync interval.
        /// </param>
        public void OnSyncIntervalChange(string value)
        {
            // float.Parse throws on empty or non-numeric text, and it uses the current culture, so
            // a comma decimal separator may be needed on some devices.
            ModelManager.Instance.Player.SyncInterval = float.Parse(this.syncInterval.text);

            // The transaction manager is initialized again so that the new interval is used.
            TransactionManager.Instance.Initialize();
        }

        /// <summary>
        /// Called when the sync batch size is changed it changes the sync batch size and restarts the transaction manager.
        /// </summary>
        /// <param name="value">
        /// New sync batch size.
        /// </param>
        public void OnSyncBatchSizeChange(string value)
        {
            // int.Parse throws on empty, non-numeric or out-of-range text, and in that case the
            // transaction manager is not re-initialized.
            ModelManager.Instance.Player.SyncBatchSize = int.Parse(this.syncBatchSize.text);

            TransactionManager.Instance.Initialize();
        }

        #endregion

        /// <summary>
        /// Fills the dialog with the current player and connection state.
        /// </summary>
        public void Fill()
        {
            // SETUP LOGIN BUTTON
            this.loginButton.gameObject.SetActive(
                ModelManager.Instance.Player.AuthenticationProvider != AuthenticationProvider.Facebook);
            // Fill always re-enables the buttons; the callers that want a button disabled set
            // interactable to false after calling Fill.
            this.loginButton.interactable = true;

            // SETUP LOGOUT BUTTON
            this.logoutButton.gameObject.SetActive(
                ModelManager.Instance.Player.AuthenticationProvider == AuthenticationProvider.Facebook);
            this.logoutButton.interactable = true;

            // SETUP GUEST BUTTON
            this.guestLogin.gameObject.SetActive(
                ModelManager.Instance.Player.AuthenticationProvider != AuthenticationProvider.Facebook);
            this.guestLogin.interactable = true;

            // SETUP PAIGE SPRITE
            if (NetworkLayerManager.Instance.IsSocketConnected())
            {
                // The bat sprite marks an open socket and the paige sprite marks a closed one.
                this.paige.sprite = this.batSprite;
            }
            else
            {
                this.paige.sprite = this.paigeSprite;
            }

            this.guestId.text = ModelManager.Instance.Player.GuestId;
            this.syncBatchSize.text = ModelManager.Instance.Player.SyncBatchSize.ToString();
            // The interval is shown with two decimals, so 1.5 appears as "1.50".
            this.syncInterval.text = ModelManager.Instance.Player.SyncInterval.ToString("0.00");
        }

        /// <summary>
        /// Called when the guest button is pressed.
        /// </summary>
        public void GuestLogin()
        {
            NetworkLayerManager.Instance.Authenticate(AuthenticationProvider.Guest);

            // Both login buttons stay disabled until a login signal triggers Fill.
            this.guestLogin.interactable = false;
            this.loginButton.interactable = false;
        }

        /// <summary>
        /// Called when the logout button is pressed.
        /// </summary>
        public void LogoutFacebook()
        {
            FacebookManager.Instance.Logout();
            // The refresh comes first; disabling afterwards keeps the logout button inactive until
            // the next Fill.
            this.Fill();
            this.logoutButton.interactable = false;
        }

        /// <summary>
        /// Called when the login button is pressed.
        /// </summary>
        public void ConnectWithFacebook()
        {
            NetworkLayerManager.Instance.Authenticate(AuthenticationProvider.Facebook);
            // Fill runs before disabling, because Fill itself would make the login button
            // interactable again.
            this.Fill();
            this.loginButton.interactable = false;
        }

        /// <summary>
        /// Opens the settings dialog.
        /// </summary>
        public static void OpenSettingsDialog()
        {
            // The dialog opens as a popup that is forced to the foreground.
            DialogProperties properties = new DialogProperties(false);
            properties.IsPopup = true;
            properties.DialogPriority = DialogPriority.ForceForeground;
            UIManager.Instance.OpenDialog("SettingsDialogOld", properties);
        }
    }
}
